/*
 * Kills the command's unit, either as a natural death credited to a killer people or as a plain
 * Kill. An unresolved unit is ignored.
 */
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandKillUnit : TCommandAtomicOnUnit
    {
        [ODX]
        public bool IsNaturalDeath;
        [ODX]
        public int KillerPeopleIdOrZero;

        public TCommandKillUnit()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TUnit unit_IFP = GetUnit_IFP(contextGetter);
            if (unit_IFP != null)
            {
                // Non-master units are flagged with RegularKill before the kill call, so the flag
                // is already set when the kill runs.
                if (!unit_IFP.IsMaster)
                {
                    unit_IFP.UnitClientData.RegularKill = true;
                }

                if (IsNaturalDeath == true)
                {
                    TPeople killerPeopleInfoOrNull = null;
                    // Zero or less means no killer, and KillNaturalDeath then receives null.
                    if (KillerPeopleIdOrZero > 0)
                    {
                        killerPeopleInfoOrNull = contextGetter.World.GetPeopleFromId(KillerPeopleIdOrZero);
                    }

                    unit_IFP.KillNaturalDeath(killerPeopleInfoOrNull);
                }
                else
                {
                    unit_IFP.Kill();
                }
            }
        }
    }
}
