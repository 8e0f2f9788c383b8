/*
 * Holds the registries shared by every game in a world: games by list and by id, users by list and
 * by id, and each user's current game. TGame writes into these registries when it is created or
 * when its players change. This manager owns the game and user lists and removes a killed element
 * from the matching id dictionary. Creation rules, per-user stats and reactions to kills and to
 * map choice are left to subclasses through abstract methods.
 */
using System;
using Common;
using Common.CommandProtocol;
using Common.Game;
using Common.Generic;
using Common.Helper;
using Common.ODX;
using Common.World;
namespace Common . Game
{
    public abstract class TGameManager : TSuper , IOnKillableElementKilled
    {
        #region Members

        private TWorld m_World ;
        /// <summary>
        /// Created with this manager as owner, like m_UserList.
        /// </summary>
        private TKillableListWithEvent<TGame> m_GameList ;
        private TDictionary<int, TGame> m_GameDico ;
        /// <summary>
        /// Maps each user to a reference to the game they are in. WhereIsUser reads it, and TGame
        /// sets and clears the references.
        /// </summary>
        private TKillableDico<TUser, TKillableRef<TGame>> m_DicoUserToGame ;
        private TKillableListWithEvent<TUser> m_UserList ;
        private TDictionary<int, TUser> m_UserDico ;
        private IOnGameToStart m_OnGameToStart ;
        #endregion
        
        #region Properties

        public TWorld World
        {
            get
            {
                return m_World ;
            }
        }
        public TKillableListWithEvent<TGame> GameList
        {
            get
            {
                return m_GameList ;
            }
        }
        public TDictionary<int, TGame> GameDico
        {
            get
            {
                return m_GameDico ;
            }
        }
        public TKillableDico<TUser, TKillableRef<TGame>> DicoUserToGame
        {
            get
            {
                return m_DicoUserToGame ;
            }
        }
        public TKillableListWithEvent<TUser> UserList
        {
            get
            {
                return m_UserList ;
            }
        }
        public TDictionary<int, TUser> UserDico
        {
            get
            {
                return m_UserDico ;
            }
        }
        public IOnGameToStart OnGameToStart
        {
            get
            {
                return m_OnGameToStart ;
            }
        }
        #endregion
        
        #region Init

        public TGameManager(TWorld world, IOnGameToStart onGameToStart)
        {
            m_World = world ;
            m_GameList = new TKillableListWithEvent<TGame>(this) ;
            m_GameDico = new TDictionary<int, TGame>() ;
            m_DicoUserToGame = new TKillableDico<TUser, TKillableRef<TGame>>() ;
            m_UserList = new TKillableListWithEvent<TUser>(this) ;
            m_UserDico = new TDictionary<int, TUser>() ;
            m_OnGameToStart = onGameToStart ;
        }
        #endregion
        
        #region IOnKillableElementKilled implementation

        /// <summary>
        /// Any killed element that is not a TGame is handled as a TUser. The id dictionary entry is
        /// removed before the subclass hook runs, so the hook can no longer find the element by id.
        /// </summary>
        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            if (killable is TGame)
            {
                TGame game = killable as TGame ;
                m_GameDico.Remove(game.Id) ;
                // OnGameKilled receives the game's Id, whatever its parameter is named.
                OnGameKilled(game.Id) ;
            }
            else
            {
                TUser user = killable as TUser ;
                m_UserDico.Remove(user.Id) ;
                OnUserKilled(user.Id) ;
            }
        }

        #endregion
        
        #region Authentiate

        /// <summary>
        /// Returns null both for an unknown user id and for a known user without a DicoUserToGame
        /// entry.
        /// </summary>
        public TGame WhereIsUser(int userId)
        {
            if (m_UserDico.ContainsKey(userId))
            {
                TUser user = m_UserDico[userId] ;
                if (m_DicoUserToGame.ContainsKey(user))
                {
                    return m_DicoUserToGame[user].Get() ;
                }
                return null ;
            }
            return null ;
        }
        #endregion
        
        #region Event

        /// <summary>
        /// The subclass decides whether the user may create a game and, on success, supplies the
        /// new game's id and creation time.
        /// </summary>
        public abstract bool CanCreateGame(int userId, TScenarioType scenarioType, out int gameId, out DateTime dateCreateUTC) ;
        public abstract bool CanCreateUser(int userId) ;
        protected abstract void OnUserKilled(int userId) ;
        protected abstract void OnGameKilled(int userId) ;
        #endregion
        
        #region Subclass specialization

        public abstract void InitUserStats(TUser user) ;
        public abstract void OnMapSelected(int idMapVer, TGame game) ;
        #endregion
    }
}
