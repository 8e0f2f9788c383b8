/*
 * Describes one slot of a game lobby: whether it is a player slot or closed, which user sits in
 * it, its people id and its starting point. The static members list the slot types in order and
 * give each type's display name.
 */
using Common;
using Common.Generic;
using Common.Game;
using Common.Geom;
using Common.ODX;
namespace Common . Game
{
    public class TGameSlot : TSuper
    {
        #region Members

        /// <summary>
        /// Static field initializers run before this body, so PLAYER and CLOSED already hold 0 and
        /// 1 when they are used as keys here.
        /// </summary>
        static TGameSlot()
        {
            SlotTypeList = new TList<int>() ;
            SlotTypeList.Add(PLAYER) ;
            SlotTypeList.Add(CLOSED) ;
            DicoSlotTypeToName = new TDictionary<int, string>() ;
            DicoSlotTypeToName[PLAYER] = "Player" ;
            DicoSlotTypeToName[CLOSED] = "Closed" ;
        }
        public static int PLAYER = 0 ;
        public static int CLOSED = 1 ;
        public static readonly TList<int> SlotTypeList ;
        public static readonly TDictionary<int, string> DicoSlotTypeToName ;
        [ODX]
        public int SlotType ;
        /// <summary>
        /// 0 means no user; AdjustGameSlotList_IFN keeps a nonzero id only on a PLAYER slot whose
        /// user is a game member.
        /// </summary>
        [ODX]
        public int UserId ;
        [ODX]
        public int PeopleId ;
        [ODX]
        public TVector2D StartingPoint ;
        #endregion
    }
}
