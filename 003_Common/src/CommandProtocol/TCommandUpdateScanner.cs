/*
 * Builds a command from a unit's scan result: nine write-only properties turn the enemy, friend
 * and neutral lists (seen, shootable direct, shootable not direct) into binary id lists. When the
 * command runs, ExecuteAtomic finds the unit, turns each id list back into units through the
 * world's unit dictionary, and hands them to UpdateScanner in one call. The flags and the target
 * position are copied through as they are.
 */
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    /// <summary>
    /// Carries the result of a unit's scan (what it sees and can shoot) and applies it with
    /// TUnit.UpdateScanner. The unit lists travel as binary id lists; a list left unset stays
    /// null, as the scanner takes null for empty.
    /// </summary>
    public class TCommandUpdateScanner : TCommandAtomicOnUnit
    {
        /// <summary>
        /// Only these marked fields are the command's payload. The TList properties below have no
        /// getter and keep no list of their own.
        /// </summary>
        [ODX]
        public byte[] EnemyUnitListISeeAsBinary;
        [ODX]
        public byte[] EnemyUnitListICanShootDirectAsBinary;
        [ODX]
        public byte[] EnemyUnitListICanShootNotDirectAsBinary;
        [ODX]
        public byte[] FriendUnitListISeeAsBinary;
        [ODX]
        public byte[] FriendUnitListICanShootDirectAsBinary;
        [ODX]
        public byte[] FriendUnitListICanShootNotDirectAsBinary;
        [ODX]
        public byte[] NeutralUnitListISeeAsBinary;
        [ODX]
        public byte[] NeutralUnitListICanShootDirectAsBinary;
        [ODX]
        public byte[] NeutralUnitListICanShootNotDirectAsBinary;
        /// <summary>
        /// Plain values that UpdateScanner receives unchanged, next to the decoded lists.
        /// </summary>
        [ODX]
        public bool AmISeenByEnemy;
        [ODX]
        public bool TargetPositionIsShootDirect;
        [ODX]
        public bool TargetPositionIsShootNotDirect;
        [ODX]
        public TVector2D TargetPosition;

        public TCommandUpdateScanner()
            : base()
        {
        }

        /// <summary>
        /// Each setter encodes the list into ids at once. Changing the TList after setting it
        /// leaves the command as it was, so set each list only once it is final.
        /// </summary>
        public TList<TUnit> EnemyUnitListISee
        {
            set { EnemyUnitListISeeAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public TList<TUnit> EnemyUnitListICanShootDirect
        {
            set { EnemyUnitListICanShootDirectAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public TList<TUnit> EnemyUnitListICanShootNotDirect
        {
            set { EnemyUnitListICanShootNotDirectAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public TList<TUnit> FriendUnitListISee
        {
            set { FriendUnitListISeeAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public TList<TUnit> FriendUnitListICanShootDirect
        {
            set { FriendUnitListICanShootDirectAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public TList<TUnit> FriendUnitListICanShootNotDirect
        {
            set { FriendUnitListICanShootNotDirectAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public TList<TUnit> NeutralUnitListISee
        {
            set { NeutralUnitListISeeAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public TList<TUnit> NeutralUnitListICanShootDirect
        {
            set { NeutralUnitListICanShootDirectAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public TList<TUnit> NeutralUnitListICanShootNotDirect
        {
            set { NeutralUnitListICanShootNotDirectAsBinary = THelperUnitList.GetIdListAsBinary(value); }
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            // If the unit is not found, the whole scan result is dropped and nothing changes.
            TUnit unit = GetUnit_IFP(contextGetter);
            if (unit != null)
            {
                // Ids are resolved against the dictionary of the world running the command, so the
                // lists hold that world's own TUnit objects.
                TDictionary<int, TUnit> unitDico = contextGetter.World.UnitDico;
                // The arguments are positional: AmISeenByEnemy sits between the enemy and friend
                // lists, and the target flags and position come last. Any change to
                // UpdateScanner's parameter order must be matched here, or values will land in the
                // wrong parameters.
                unit.UpdateScanner(
                    THelperUnitList.GetUnitListFromBinary(EnemyUnitListISeeAsBinary, unitDico),
                    THelperUnitList.GetUnitListFromBinary(EnemyUnitListICanShootDirectAsBinary, unitDico),
                    THelperUnitList.GetUnitListFromBinary(EnemyUnitListICanShootNotDirectAsBinary, unitDico),
                    AmISeenByEnemy,
                    THelperUnitList.GetUnitListFromBinary(FriendUnitListISeeAsBinary, unitDico),
                    THelperUnitList.GetUnitListFromBinary(FriendUnitListICanShootDirectAsBinary, unitDico),
                    THelperUnitList.GetUnitListFromBinary(FriendUnitListICanShootNotDirectAsBinary, unitDico),
                    THelperUnitList.GetUnitListFromBinary(NeutralUnitListISeeAsBinary, unitDico),
                    THelperUnitList.GetUnitListFromBinary(NeutralUnitListICanShootDirectAsBinary, unitDico),
                    THelperUnitList.GetUnitListFromBinary(NeutralUnitListICanShootNotDirectAsBinary, unitDico),
                    TargetPositionIsShootDirect, TargetPositionIsShootNotDirect, TargetPosition);
            }
        }
    }
}
