/*
 * Snapshot of a TGame in fields tagged ODX. Fill copies the game's state, storing the other
 * players as an id string and the slot list through CloneList. Load rebuilds the game by
 * constructing a TGame, which registers and logs it, and then calling TGame.Load for the players,
 * map and slots.
 */
using System;
using Common;
using Common.Generic;
using Common.Game;
using Common.Helper;
using Common.ODX;
using Common.World;
namespace Common . Game
{
    public class TSaveGame : TSuper
    {
        #region Members

        [ODX]
        public int Id ;
        [ODX]
        public int UserId ;
        [ODX]
        public TScenarioType ScenarioType ;
        [ODX]
        public DateTime DateCreateUTC ;
        /// <summary>
        /// Player ids as produced by THelperUniqueIdList.GetIdListAsString and read back by
        /// THelperIntList.ConvertToIntList in TGame.Load.
        /// </summary>
        [ODX]
        public string OtherPlayerListAsString ;
        [ODX]
        public TList<TGameSlot> GameSlotList ;
        [ODX]
        public int IdMapVer ;
        [ODX]
        public int IdImageVer ;
        [ODX]
        public string NameAsString ;
        [ODX]
        public int NameI18NKey ;
        [ODX]
        public int DescriptionI18NKey ;
        #endregion
        
        #region Internal

        internal void Fill(TGame game)
        {
            Id = game.Id ;
            UserId = game.CreatorUser.Id ;
            ScenarioType = game.ScenarioType ;
            DateCreateUTC = game.DateCreateUTC ;
            OtherPlayerListAsString = THelperUniqueIdList.GetIdListAsString(game.OtherPlayerList) ;
            IdMapVer = game.IdMapVer ;
            IdImageVer = game.IdImageVer ;
            NameAsString = game.NameAsString ;
            NameI18NKey = game.NameI18NKey ;
            DescriptionI18NKey = game.DescriptionI18NKey ;
            GameSlotList = TODX.GetSingleton().CloneList(game.GameSlotList) ;
        }
        #endregion
        
        #region Internal

        /// <summary>
        /// Looks up the creator directly in UserDico, whereas TGame.Load skips other players whose
        /// ids are absent from it.
        /// </summary>
        internal TGame Load(TGameManager gameManager)
        {
            TUser user = gameManager.UserDico[UserId] ;
            TGame game = new TGame(ScenarioType, gameManager.World, Id, user, DateCreateUTC) ;
            game.Load(this, gameManager) ;
            return game ;
        }
        #endregion
    }
}
