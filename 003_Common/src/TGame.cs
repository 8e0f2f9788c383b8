/*
 * Holds the lobby state of one game before and while it is played: creator, other players,
 * scenario, map, slot list and the world it runs in. The scenario, map, slot and player setters
 * act only on a real change. Each of them then resets HasValidatedGame for the players, writes a
 * debug line built by Log, and, when World.PrepareLog is set, appends a matching command to
 * World.ActionLog. The constructor registers the game with World.GameManager, and player-list
 * changes keep GameManager.DicoUserToGame pointing each user at this game. Seats are recomputed by
 * AdjustGameSlotList_IFN whenever players or slots change, and TSaveGame carries the state out
 * through Save and back in through Load.
 */
using System;
using Common;
using Common.CommandProtocol;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.World;
namespace Common . Game
{
    public class TGame : TKillable , IUniqueId , IOnKillableElementKilled
    {
        #region Members

        private TWorld m_World ;
        private int m_Id ;
        /// <summary>
        /// Creator reference owned by this game. Code here treats a null Get() as a dead creator:
        /// Log reports it, OnKilled skips it, and OnKillableElementKilled kills the whole game in
        /// that case.
        /// </summary>
        private TKillableRefWithEvent<TUser> m_CreatorUserRef ;
        private TScenarioType m_ScenarioType ;
        private DateTime m_DateCreateUTC ;
        private int m_IdMapVer ;
        private int m_IdImageVer ;
        private string m_NameAsString ;
        private int m_NameI18NKey ;
        private int m_DescriptionI18NKey ;
        /// <summary>
        /// One entry per slot, in slot order. A PLAYER slot with UserId 0 is empty, and a slot's
        /// position in this list is what GetPeopleIndiceFromUserId returns.
        /// </summary>
        private TList<TGameSlot> m_GameSlotList ;
        /// <summary>
        /// Players besides the creator. UserList puts the creator first and then these, which fixes
        /// the order used for colour lookups and for filling empty slots.
        /// </summary>
        private TKillableListWithEvent<TUser> m_OtherPlayerList ;
        /// <summary>
        /// Id of the world the game is played in; it is set through PlayingWorldId, which logs it
        /// as a start-game command.
        /// </summary>
        private int m_PlayingWorldId ;
        #endregion
        
        #region Properties

        public TWorld World
        {
            get
            {
                return m_World ;
            }
        }
        public int Id
        {
            get
            {
                return m_Id ;
            }
        }
        public TUser CreatorUser
        {
            get
            {
                return m_CreatorUserRef.Get() ;
            }
        }
        public TScenarioType ScenarioType
        {
            get
            {
                return m_ScenarioType ;
            }
            set
            {
                // Compared as object references so an overloaded equality operator on the scenario
                // type cannot hide or invent a change; assigning the same instance again does
                // nothing.
                if ((object) m_ScenarioType != (object) value)
                {
                    m_ScenarioType = value ;
                    if (m_ScenarioType == null)
                    {
                        m_World.Log(eLogLevel . eDebug, () => Log() + " has ScenarioType NULL") ;
                    }
                    else
                    {
                        m_World.Log(eLogLevel . eDebug, () => Log() + " has ScenarioType=" + m_ScenarioType.ODXName() + " (" + m_ScenarioType.GetType().Name + ")") ;
                    }
                    // Any scenario change voids earlier agreement, so the creator and every other
                    // player must validate again before IsReadyToBeStarted can return true.
                    CreatorUser.HasValidatedGame = false ;
                    foreach (TUser user in m_OtherPlayerList)
                    {
                        user.HasValidatedGame = false ;
                    }
                    // The command is built after the field is updated, so it carries the new
                    // value.
                    if (World.PrepareLog)
                    {
                        TCommandSetScenarioType command = new TCommandSetScenarioType() ;
                        command.ScenarioType = m_ScenarioType ;
                        command.GameId = Id ;
                        World.ActionLog.AddCommand(command) ;
                    }
                }
            }
        }
        /// <summary>
        /// Counts only PLAYER slots; CLOSED slots hold no one. Example: slots PLAYER, CLOSED,
        /// PLAYER give 2.
        /// </summary>
        public int NbPlayerSlot()
        {
            int res = 0 ;
            foreach (TGameSlot gameSlot in m_GameSlotList)
            {
                if (gameSlot.SlotType == TGameSlot.PLAYER)
                {
                    res ++ ;
                }
            }
            return res ;
        }
        /// <summary>
        /// The creator always counts as one player. Example: 4 player slots and 3 other players
        /// give 1 + 3 &gt;= 4, so the game is full. With no player slots at all the game is always
        /// full.
        /// </summary>
        public bool IsFull()
        {
            return 1 + m_OtherPlayerList.Count >= NbPlayerSlot() ;
        }
        public DateTime DateCreateUTC
        {
            get
            {
                return m_DateCreateUTC ;
            }
        }
        public bool IsMaster
        {
            get
            {
                return m_World.IsMaster ;
            }
        }
        public int IdMapVer
        {
            get
            {
                return m_IdMapVer ;
            }
        }
        public int IdImageVer
        {
            get
            {
                return m_IdImageVer ;
            }
        }
        public string NameAsString
        {
            get
            {
                return m_NameAsString ;
            }
        }
        public int NameI18NKey
        {
            get
            {
                return m_NameI18NKey ;
            }
        }
        public int DescriptionI18NKey
        {
            get
            {
                return m_DescriptionI18NKey ;
            }
        }
        /// <summary>
        /// Acts only when at least one of the five values differs. It then stores all five, resets
        /// validation, logs a map command and, for a positive map id, lets the game manager react
        /// through OnMapSelected. A map id of 0 or less skips OnMapSelected and also keeps
        /// IsReadyToBeStarted false.
        /// </summary>
        public void SetMap(int idMapVer, int idImageVer, string nameAsString, int nameI18NKey, int descriptionI18NKey)
        {
            if (m_IdMapVer != idMapVer || m_IdImageVer != idImageVer || m_NameAsString != nameAsString || m_NameI18NKey != nameI18NKey || m_DescriptionI18NKey != descriptionI18NKey)
            {
                m_IdMapVer = idMapVer ;
                m_IdImageVer = idImageVer ;
                m_NameAsString = nameAsString ;
                m_NameI18NKey = nameI18NKey ;
                m_DescriptionI18NKey = descriptionI18NKey ;
                m_World.Log(eLogLevel . eDebug, () => Log() + " has IdMapVer=" + m_IdMapVer + " and IdImageVer=" + m_IdImageVer) ;
                CreatorUser.HasValidatedGame = false ;
                foreach (TUser user in m_OtherPlayerList)
                {
                    user.HasValidatedGame = false ;
                }
                if (World.PrepareLog)
                {
                    TCommandSetGameMap command = new TCommandSetGameMap() ;
                    command.IdMapVer = m_IdMapVer ;
                    command.IdImageVer = m_IdImageVer ;
                    command.GameId = Id ;
                    command.NameAsString = NameAsString ;
                    command.NameI18NKey = NameI18NKey ;
                    command.DescriptionI18NKey = DescriptionI18NKey ;
                    World.ActionLog.AddCommand(command) ;
                }
                if (m_IdMapVer > 0)
                {
                    World.GameManager.OnMapSelected(m_IdMapVer, this) ;
                }
            }
        }
        public TList<TGameSlot> GameSlotList
        {
            get
            {
                return m_GameSlotList ;
            }
            set
            {
                // Lists that AreCloneList reports as clones count as unchanged, so re-assigning an
                // equivalent list neither resets validation nor logs a command.
                if (! TODX.GetSingleton().AreCloneList(m_GameSlotList, value))
                {
                    TList<int> userIdList = new TList<int>() ;
                    foreach (TUser user in UserList())
                    {
                        user.HasValidatedGame = false ;
                        userIdList.Add(user.Id) ;
                    }
                    // The value is passed through AdjustGameSlotList_IFN before it is stored, so
                    // ids of non-members, ids on closed slots and repeated ids are cleared, and
                    // empty player slots are filled.
                    m_GameSlotList = AdjustGameSlotList_IFN(value) ;
                    m_World.Log(eLogLevel . eDebug, () => Log() + " has a new GameSlot list " + TODX.GetSingleton().SerializeObjectListToString(m_GameSlotList, new TODXEncoderAsStringOneLine())) ;
                    if (World.PrepareLog)
                    {
                        TCommandSetGameSlotList command = new TCommandSetGameSlotList() ;
                        command.GameSlotList = m_GameSlotList ;
                        command.GameId = Id ;
                        World.ActionLog.AddCommand(command) ;
                    }
                }
            }
        }
        public TKillableListWithEvent<TUser> OtherPlayerList
        {
            get
            {
                return m_OtherPlayerList ;
            }
            set
            {
                // Nothing happens when AreListEqual reports the two lists equal.
                if (! THelperUniqueIdList.AreListEqual(m_OtherPlayerList, value, true, false, null))
                {
                    // Every current player is first unlinked from this game in DicoUserToGame. The
                    // next loop re-links those who stay, so only dropped players end up pointing
                    // at no game.
                    foreach (TUser user in m_OtherPlayerList)
                    {
                        m_World.GameManager.DicoUserToGame[user].Set(null) ;
                    }
                    // Players present in both lists keep their colour and team but must validate
                    // again.
                    foreach (TUser user in value)
                    {
                        if (m_OtherPlayerList.Contains(user))
                        {
                            m_World.GameManager.DicoUserToGame[user].Set(this) ;
                            user.HasValidatedGame = false ;
                        }
                    }
                    TList<TUser> newUserList = new TList<TUser>() ;
                    foreach (TUser user in value)
                    {
                        if (! m_OtherPlayerList.Contains(user))
                        {
                            // New users get the first free colour and no team. This runs before
                            // m_OtherPlayerList is replaced, so the new users coloured so far are
                            // passed beside UserList.
                            user.PeopleColorIndice = FirstFreePeopleColorIndice(newUserList) ;
                            // The joiner is added before the next call so that two joiners never
                            // receive the same colour. Example: the creator holds 0 and an old
                            // player holds 1; the first joiner gets 2, and with it in newUserList
                            // the second joiner gets 3.
                            newUserList.Add(user) ;
                            user.Team = 0 ;
                            m_World.GameManager.DicoUserToGame[user].Set(this) ;
                            user.HasValidatedGame = false ;
                        }
                    }
                    // The field is replaced only after the loops above, because they test
                    // membership against the old list.
                    m_OtherPlayerList = value ;
                    m_World.Log(eLogLevel . eDebug, () => Log() + " has a new player list: " + THelperUniqueIdList.GetIdListAsString(m_OtherPlayerList)) ;
                    // Re-running seat assignment through the setter frees the slots of departed
                    // players and seats joiners in empty PLAYER slots. A slot command is logged
                    // only if that changes the list.
                    GameSlotList = AdjustGameSlotList_IFN(GameSlotList) ;
                    if (World.PrepareLog)
                    {
                        TCommandSetGamePlayerList command = new TCommandSetGamePlayerList() ;
                        command.PlayerList = THelperUniqueIdList.GetIdListAsString(m_OtherPlayerList) ;
                        command.GameId = Id ;
                        World.ActionLog.AddCommand(command) ;
                    }
                }
            }
        }
        public int PlayingWorldId
        {
            get
            {
                return m_PlayingWorldId ;
            }
            set
            {
                // Only a change is logged, as a start-game command carrying the world id.
                if (m_PlayingWorldId != value)
                {
                    m_PlayingWorldId = value ;
                    m_World.Log(eLogLevel . eDebug, () => Log() + " is played in world " + m_PlayingWorldId) ;
                    if (World.PrepareLog)
                    {
                        TCommandStartGame command = new TCommandStartGame() ;
                        command.PlayingWorldId = m_PlayingWorldId ;
                        command.GameId = Id ;
                        World.ActionLog.AddCommand(command) ;
                    }
                }
            }
        }
        #endregion
        
        #region Internal

        /// <summary>
        /// Works on the list returned by CloneList. The first pass keeps a user id only on the
        /// first PLAYER slot naming a game member, and clears ids on CLOSED slots, on unknown users
        /// and on repeats. The second pass seats the remaining members, in UserList order, in empty
        /// PLAYER slots from the top. Example: members 5 (creator), 7 and 9 with slots [PLAYER 7,
        /// CLOSED 9, PLAYER 0, PLAYER 3] become [PLAYER 7, CLOSED 0, PLAYER 5, PLAYER 9].
        /// </summary>
        private TList<TGameSlot> AdjustGameSlotList_IFN(TList<TGameSlot> gameSlotList)
        {
            gameSlotList = TODX.GetSingleton().CloneList(gameSlotList) ;
            TList<int> freeUserIdList = new TList<int>() ;
            foreach (TUser user in UserList())
            {
                freeUserIdList.Add(user.Id) ;
            }
            foreach (TGameSlot gameSlot in gameSlotList)
            {
                if (gameSlot.UserId != 0)
                {
                    if (! freeUserIdList.Contains(gameSlot.UserId))
                    {
                        gameSlot.UserId = 0 ;
                    }
                    else if (gameSlot.SlotType == TGameSlot.PLAYER)
                    {
                        freeUserIdList.Remove(gameSlot.UserId) ;
                    }
                    else
                    {
                        gameSlot.UserId = 0 ;
                    }
                }
            }
            foreach (TGameSlot gameSlot in gameSlotList)
            {
                // Members left over once no empty PLAYER slot remains stay unseated;
                // NbMissingPlayer is negative in that case.
                if (freeUserIdList.Count > 0 && gameSlot.UserId == 0 && gameSlot.SlotType == TGameSlot.PLAYER)
                {
                    gameSlot.UserId = freeUserIdList[0] ;
                    freeUserIdList.RemoveAt(0) ;
                }
            }
            return gameSlotList ;
        }
        /// <summary>
        /// Builds a log prefix: M: on the master world and S: otherwise, then the current
        /// action-log item id when an action log exists, then the scenario class name, the game id
        /// and the creator id. Example with no scenario: "M:12:  Id=3 owned by user 5", with two
        /// spaces because both pieces add one.
        /// </summary>
        public string Log()
        {
            string res = "S:" ;
            if (IsMaster)
            {
                res = "M:" ;
            }
            if (World.ActionLog != null)
            {
                res = res + World.ActionLog.CurrentActionLogItem.Id + ": " ;
            }
            if (m_ScenarioType != null)
            {
                if (CreatorUser != null)
                {
                    return res + m_ScenarioType.GetType().Name + " Id=" + m_Id + " owned by user " + CreatorUser.Id ;
                }
                return res + m_ScenarioType.GetType().Name + " Id=" + m_Id + " owned by a dead user" ;
            }
            if (CreatorUser != null)
            {
                return res + " Id=" + m_Id + " owned by user " + CreatorUser.Id ;
            }
            return res + " Id=" + m_Id + " owned by a dead user" ;
        }
        /// <summary>
        /// Registers the game with the game manager by id, in GameList and as the creator's current
        /// game, then logs a create command. The scenario is stored directly, so the ScenarioType
        /// setter's validation reset and command do not run here.
        /// </summary>
        public TGame(TScenarioType scenarioType, TWorld world, int id, TUser user, DateTime dateCreateUTC)
        {
            m_ScenarioType = scenarioType ;
            m_World = world ;
            m_Id = id ;
            m_CreatorUserRef = new TKillableRefWithEvent<TUser>(this) ;
            m_CreatorUserRef.Set(user) ;
            m_DateCreateUTC = dateCreateUTC ;
            m_OtherPlayerList = new TKillableListWithEvent<TUser>(this) ;
            m_GameSlotList = new TList<TGameSlot>() ;
            m_World.Log(eLogLevel . eDebug, () => Log() + " created") ;
            m_World.GameManager.GameDico[m_Id] = this ;
            m_World.GameManager.GameList.Add(this) ;
            m_World.GameManager.DicoUserToGame[CreatorUser].Set(this) ;
            if (World.PrepareLog)
            {
                TCommandCreateGame command = new TCommandCreateGame() ;
                command.ScenarioType = m_ScenarioType ;
                command.UserId = CreatorUser.Id ;
                command.GameId = m_Id ;
                command.DateCreateUTC = m_DateCreateUTC ;
                World.ActionLog.AddCommand(command) ;
            }
        }
        /// <summary>
        /// Builds a new list on each call, creator first, so callers may add to it as
        /// FirstFreePeopleColorIndice does without changing the game.
        /// </summary>
        public TList<TUser> UserList()
        {
            TList<TUser> userList = new TList<TUser>() ;
            userList.Add(CreatorUser) ;
            userList.AddRange(OtherPlayerList) ;
            return userList ;
        }
        /// <summary>
        /// True only with a scenario, a full game, a positive map id and validation from the
        /// creator and every other player. Any setter that resets validation makes it false again.
        /// </summary>
        public bool IsReadyToBeStarted()
        {
            if (m_ScenarioType != null && IsFull() && IdMapVer > 0 && CreatorUser.HasValidatedGame)
            {
                foreach (TUser user in m_OtherPlayerList)
                {
                    if (! user.HasValidatedGame)
                    {
                        return false ;
                    }
                }
                return true ;
            }
            return false ;
        }
        /// <summary>
        /// Returns the slot's position in the whole slot list, closed slots included, so it follows
        /// slot order rather than a count of players.
        /// </summary>
        public int GetPeopleIndiceFromUserId(int userId)
        {
            TGameSlot gameSlot = GetGameSlotFromUserId_IFP(userId) ;
            return m_GameSlotList.IndexOf(gameSlot) ;
        }
        /// <summary>
        /// Notifies the world about every player, then logs the kill command, then hands over to
        /// the base class. The creator is skipped when it is already null.
        /// </summary>
        protected override void OnKilled()
        {
            m_World.Log(eLogLevel . eDebug, () => Log() + " killed") ;
            foreach (TUser user in m_OtherPlayerList)
            {
                World.OnUserUpdated(user) ;
            }
            if (CreatorUser != null)
            {
                World.OnUserUpdated(CreatorUser) ;
            }
            if (World.PrepareLog)
            {
                TCommandKillGame command = new TCommandKillGame() ;
                command.GameId = m_Id ;
                m_World.ActionLog.AddCommand(command) ;
            }
            base.OnKilled() ;
        }
        public TSaveGame Save()
        {
            TSaveGame res = new TSaveGame() ;
            res.Fill(this) ;
            return res ;
        }
        /// <summary>
        /// Already-killed games ignore the call. A null creator means the creator died, so the
        /// whole game is killed. Otherwise the killed element is treated as a user: the slots
        /// holding its id are cleared in a cloned list, and that list is assigned through
        /// GameSlotList so the change is logged and validation is reset.
        /// </summary>
        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            if (! Killed)
            {
                if (CreatorUser == null)
                {
                    Kill() ;
                }
                else
                {
                    TUser user = killable as TUser ;
                    TList<TGameSlot> newGameSlotList = TODX.GetSingleton().CloneList(m_GameSlotList) ;
                    foreach (TGameSlot gameSlot in newGameSlotList)
                    {
                        if (gameSlot.UserId == user.Id)
                        {
                            gameSlot.UserId = 0 ;
                        }
                    }
                    // Going through the setter also re-runs AdjustGameSlotList_IFN, which may seat
                    // a remaining unseated member in the freed slot.
                    GameSlotList = newGameSlotList ;
                    World.OnGameUpdated(this) ;
                }
            }
        }
        /// <summary>
        /// Returns the lowest colour index that no user of UserList or of otherUserListOrNull
        /// holds, or -1 when all are taken. A user's index must lie inside the colour count.
        /// </summary>
        public int FirstFreePeopleColorIndice(TList<TUser> otherUserListOrNull = null)
        {
            TUser[] users = new TUser[TColor.GetNbDistinctColor()] ;
            for (int i = 0 ; i < users.Length; i++)
            {
                users[i] = null ;
            }
            TList<TUser> userList = UserList() ;
            if (otherUserListOrNull != null)
            {
                userList.AddRange(otherUserListOrNull) ;
            }
            foreach (TUser user in userList)
            {
                // When two users share an index the later one overwrites the earlier one; only
                // whether the index is taken matters.
                users[user.PeopleColorIndice] = user ;
            }
            int res = -1 ;
            // Example: 8 colours with indices 0, 1 and 3 taken gives 2.
            for (int i = 0 ; i < users.Length; i++)
            {
                if (users[i] == null)
                {
                    res = i ;
                    break ;
                }
            }
            return res ;
        }
        /// <summary>
        /// Returns the first user in UserList order holding that colour, or null when none does.
        /// </summary>
        public TUser GetUserFromPeopleColorIndice_IFP(int peopleColorIndice)
        {
            foreach (TUser user in UserList())
            {
                if (user.PeopleColorIndice == peopleColorIndice)
                {
                    return user ;
                }
            }
            return null ;
        }
        /// <summary>
        /// Player slots minus seated players, creator included. The result is negative when there
        /// are more players than player slots. Example: 4 slots with the creator plus 2 others
        /// gives 1.
        /// </summary>
        public int NbMissingPlayer()
        {
            return NbPlayerSlot() - (1 + OtherPlayerList.Count) ;
        }
        /// <summary>
        /// Each user with team 0 counts as a team of its own, and each nonzero team counts once.
        /// Example: teams 0, 0, 2, 2, 3 give 2 + 2 = 4.
        /// </summary>
        public int NbTeam()
        {
            TSet<int> teamSet = new TSet<int>() ;
            int res = 0 ;
            foreach (TUser user in UserList())
            {
                if (user.Team == 0)
                {
                    res ++ ;
                }
                else
                {
                    teamSet.Add(user.Team) ;
                }
            }
            return res + teamSet.Count ;
        }
        public TUser GetUserFromId(int userId)
        {
            foreach (TUser user in UserList())
            {
                if (user.Id == userId)
                {
                    return user ;
                }
            }
            return null ;
        }
        /// <summary>
        /// Restores players and slots from a save without going through their setters, so no
        /// colours, teams, DicoUserToGame links or validation resets are applied here. Saved player
        /// ids missing from UserDico are dropped. The player and slot commands are logged by hand
        /// afterwards, because the setters that would log them were bypassed.
        /// </summary>
        internal void Load(TSaveGame saveGame, TGameManager gameManager)
        {
            TKillableListWithEvent<TUser> otherPlayerList = new TKillableListWithEvent<TUser>(this) ;
            foreach (int userId in THelperIntList.ConvertToIntList(saveGame.OtherPlayerListAsString))
            {
                if (gameManager.UserDico.ContainsKey(userId))
                {
                    TUser user = gameManager.UserDico[userId] ;
                    otherPlayerList.Add(user) ;
                }
            }
            m_OtherPlayerList = otherPlayerList ;
            // SetMap runs its normal path. A saved map that differs from the current values
            // therefore resets validation, logs a map command and, for a positive map id, calls
            // OnMapSelected.
            SetMap(saveGame.IdMapVer, saveGame.IdImageVer, saveGame.NameAsString, saveGame.NameI18NKey, saveGame.DescriptionI18NKey) ;
            // Set after SetMap and without AdjustGameSlotList_IFN, so the saved seats are kept
            // exactly as they were.
            m_GameSlotList = TODX.GetSingleton().CloneList(saveGame.GameSlotList) ;
            if (World.PrepareLog)
            {
                TCommandSetGamePlayerList playerListCommand = new TCommandSetGamePlayerList() ;
                playerListCommand.PlayerList = THelperUniqueIdList.GetIdListAsString(m_OtherPlayerList) ;
                playerListCommand.GameId = Id ;
                World.ActionLog.AddCommand(playerListCommand) ;
                TCommandSetGameSlotList gameSlotListCommand = new TCommandSetGameSlotList() ;
                gameSlotListCommand.GameSlotList = m_GameSlotList ;
                gameSlotListCommand.GameId = Id ;
                World.ActionLog.AddCommand(gameSlotListCommand) ;
            }
        }
        public TGameSlot GetGameSlotFromUser_IFP(TUser user)
        {
            return GetGameSlotFromUserId_IFP(user.Id) ;
        }
        /// <summary>
        /// Returns the first slot whose UserId matches, or null. Passing 0 returns the first slot
        /// with no user, closed or not.
        /// </summary>
        public TGameSlot GetGameSlotFromUserId_IFP(int userId)
        {
            foreach (TGameSlot gameSlot in m_GameSlotList)
            {
                if (gameSlot.UserId == userId)
                {
                    return gameSlot ;
                }
            }
            return null ;
        }
        #endregion
    }
}
