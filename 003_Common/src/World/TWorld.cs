/*
 * Holds one game world's state: people, units, groups, scheduler, command manager and spatial unit
 * grid. When logging is prepared, each change to people, difficulty, world data, end of game and
 * last-kill time is recorded as a command in the action log. The master flag chooses the lock's
 * constructor argument, whether server data is built, and which units die when a people's game
 * ends. LoadSavedWorld rebuilds the world from a save in a fixed order: clear, people, game time,
 * kill or create units, two load passes, then start. Listener fields receive unit, game, user,
 * message and map-start events when they are set.
 */
using Common.Base;
using Common.Game;
using Common.Generic;
using Common.Geom;
using Common.RealTime;
using Common.CommandBase;
using System;
using System.Threading;
using Common.Protocol;
using Common.Unit;
using Common.ODX;
using Common.CommandProtocol;
using Common.Interface;
using Common.Avatar;
using System.Collections.Generic;
using Common.Delaunay;
using Common.Helper;

namespace Common.World
{
    /// <summary>
    /// A world is created on each client and on the server.
    /// On the server, it's the masterWorld and contains all the delta changes of all clients.
    /// </summary>
    public class TWorld : TKillable, IContextGetter, ILog,
        IOnUnitUpdated, IOnGameUpdated, IOnUserUpdated, IOnMessageReceived, IOnMapStarted, IComparer<TSaveUnit>
    {
        #region PUBLIC METHODS

        public readonly TAchievementEngine AchievementEngine;
        public readonly int IdCampaign;

        /// <summary>
        /// True only for campaign ids above 1: IdCampaign 2 gives true, while 0 and 1 give false.
        /// </summary>
        public bool IsArcadeMode
        {
            get
            {
                return (IdCampaign > 1);
            }
        }
        readonly public TConstTuning Tuning;

        public readonly TWorldServerData WorldServerData;

        public TReaderWriterLock WorldReaderWriterLock
        {
            get { return m_WorldReaderWriterLock; }
        }
        /// <summary>
        /// Created once in the constructor; a master world passes -1, a slave world passes the id
        /// of the constructing thread.
        /// </summary>
        TReaderWriterLock m_WorldReaderWriterLock;

        /// <summary>
        /// Per-unit bags of objects stored by string key, filled lazily by
        /// GetOrCreateUnitFreeObjectSynchronized; the outer dictionary is also the lock object.
        /// </summary>
        readonly TKillableDico<TUnit, TDictionary<TString, object>> DicoUnitToDicoFree;
        /// <summary>
        /// Under a lock on the outer dictionary, creates the unit's inner dictionary on first use,
        /// then looks the key up. On a missing key it calls the factory when one is given, stores
        /// the result and returns it. A null factory returns null and stores nothing. The factory
        /// runs while the lock is held.
        /// </summary>
        public T GetOrCreateUnitFreeObjectSynchronized<T>(TUnit unit, string key, Func<T> createFuncOrNull) where T : class
        {
            TDictionary<TString, object> dico;
            lock (DicoUnitToDicoFree)
            {
                if (!DicoUnitToDicoFree.TryGetValue(unit, out dico))
                {
                    dico = new TDictionary<TString, object>();
                    DicoUnitToDicoFree[unit] = dico;
                }

                T result = null;
                object o;
                if (!dico.TryGetValue((TString)key, out o))
                {
                    if (createFuncOrNull != null)
                    {
                        result = createFuncOrNull();
                        o = result;
                        dico[(TString)key] = result;
                    }
                }
                else
                {
                    // The "as" cast turns an entry of another type into null instead of throwing,
                    // and leaves the stored entry unchanged.
                    result = (o as T);
                }
                return result;
            }

        }


        /// <summary>
        /// Server data is built only for a master world. The action log exists only when prepareLog
        /// is true, which is why every later ActionLog use is guarded by PrepareLog.
        /// </summary>
        public TWorld(string name, bool isMaster, bool prepareLog, int id, int idCampaign, TAchievementEngine achievementEngine, TConstTuning constTuning)
        {
            IdCampaign = idCampaign;
            AchievementEngine = achievementEngine;
            Tuning = constTuning;
            if (isMaster)
            {
                m_WorldReaderWriterLock = new TReaderWriterLock(-1);
            }
            else
            {
                m_WorldReaderWriterLock = new TReaderWriterLock(Thread.CurrentThread.ManagedThreadId);
            }

            if (isMaster)
            {
                WorldServerData = new TWorldServerData(this);
            }

            DicoUnitToDicoFree = new TKillableDico<TUnit, TDictionary<TString, object>>();

            // Init
            m_Name = name;
            m_Id = id;
            
            Logger = null;

            // All three counters start at 1, so these generators never hand out 0.
            m_NextUnitId = 1;
            m_NextOrderId = 1;
            m_NextGroupId = 1;

            m_IsMaster = isMaster;
            m_PrepareLog = prepareLog;


            m_PeopleList = new TList<TPeople>();
            m_EndedGamePeopleList = new TList<TPeople>();

            m_UnitList = new TKillableList<TUnit>();
            m_UnitDico = new TDictionary<int, TUnit>();
            GroupDico = new TDictionary<int, TGroup>();
            ForkedRuntimeCmdList = new TKillableList<TRuntimeCmd>();

            m_UnitGrid = new TBoundingBox2DTree<TUnit>(1.0);

            m_Scheduler = new TScheduler(this);

            m_WorldData = new TWorldData();

            // Relies on m_PrepareLog having been assigned a few lines above.
            if (PrepareLog)
            {
                m_ActionLog = new TActionLog(this);
            }

            m_CommandManager = new TCommandManager();

        }

        public void InitGameManager(TGameManager gameManager)
        {
            m_GameManager = gameManager;
        }

        /// <summary>
        /// Probes upward from 1 and returns the smallest id no people uses. For example, with ids
        /// 1, 2 and 4 it returns 3. Each probe rescans the people list.
        /// </summary>
        internal int GetNewPeopleId()
        {
            int id = 1;
            while (GetPeopleFromId(id) != null)
            {
                id++;
            }
            return id;
        }

        /// <summary>
        /// Hands out the counter and advances it, skipping ids already in UnitDico. Example: with
        /// next 5 and UnitDico holding 5 and 6, it tries 5 then 6 and returns 7, leaving the
        /// counter at 8.
        /// </summary>
        internal int GetNewUnitId()
        {
            int res = m_NextUnitId;
            m_NextUnitId++;
            while (UnitDico.ContainsKey(res))
            {
                res = m_NextUnitId;
                m_NextUnitId++;
            }
            return res;
        }

        /// <summary>
        /// Does no collision check; IncreaseOrderId_IFN keeps the counter ahead of order ids that
        /// arrive from elsewhere.
        /// </summary>
        internal int GetNewOrderId()
        {
            int res = m_NextOrderId;
            m_NextOrderId++;
            return res;
        }

        /// <summary>
        /// The group is registered under the current counter before the counter advances. An
        /// existing entry with the same id would be replaced.
        /// </summary>
        public TGroup CreateNewEmptyGroup(string nameOrNull)
        {
            TGroup res = new TGroup(this, m_NextGroupId, nameOrNull);
            GroupDico[res.Id] = res;
            m_NextGroupId++;
            return res;
        }

        /// <summary>
        /// Only ever raises the counter. With next 3, order id 7 makes it 8, while order id 2
        /// leaves it at 3.
        /// </summary>
        internal void IncreaseOrderId_IFN(int orderId)
        {
            if (m_NextOrderId <= orderId)
            {
                m_NextOrderId = orderId + 1;
            }
        }

        /// <summary>
        /// Stops at the first avatar unit found.
        /// </summary>
        public bool ContainsAvatar()
        {
            bool result = false;
            foreach (TUnit unit in m_UnitList)
            {
                if (unit.UnitType.IsAvatar())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public TPeople GetPeopleFromId(int id)
        {
            for (int i = 0; i < m_PeopleList.Count; i++)
            {
                TPeople people = m_PeopleList[i];
                if (people.Id == id)
                {
                    return people;
                }
            }
            return null;
        }

        /// <summary>
        /// The index counts only player people, in list order: with [AI, P1, P2], index 1 returns
        /// P2. When no player matches, including an out-of-range index, it falls back to the first
        /// people even if that is not a player. It returns null only for an empty list.
        /// </summary>
        public TPeople GetPlayerPeople(int playerPeopleIndice)
        {
            int cptPlayerPeople = 0;
            for (int i = 0; i < m_PeopleList.Count; i++)
            {
                TPeople people = m_PeopleList[i];
                if (people.IsPlayer)
                {
                    if (cptPlayerPeople == playerPeopleIndice)
                    {
                        return people;
                    }
                    cptPlayerPeople++;
                }
            }

            // Special multi-people as enemy, one player but IA --> returns first people
            if (m_PeopleList.Count > 0)
            {
                return m_PeopleList[0];
            }
            return null;
        }

        /// <summary>
        /// Snapshot built by TSaveWorld.Fill from this world.
        /// </summary>
        public TSaveWorld Save()
        {
            TSaveWorld saveWorld = new TSaveWorld();
            saveWorld.Fill(this);
            return saveWorld;
        }

        /// <summary>
        /// Called by master or slave, for login/logout events.
        /// </summary>
        /// <param name="people"></param>
        public void KillPeople(TPeople people)
        {
            // The multiplayer flag is recalculated after every add, remove or update of people,
            // because it depends on the player count.
            m_PeopleList.Remove(people);
            RecalculateIsMultiPlayer();
            if (PrepareLog)
            {
                TCommandKillPeople command = new TCommandKillPeople();
                command.PeopleId = people.Id;

                ActionLog.AddCommand(command);
            }
            Log(1, () => LogPrefix() + " People " + people.Id + " killed");
        }

        /// <summary>
        /// Called by master or slave, for login/logout events.
        /// </summary>
        /// <param name="people"></param>
        public void UpdatePeople(TPeople people, byte R, byte G, byte B, bool isPlayer, int team, string login)
        {
            people.ColorR = R;
            people.ColorG = G;
            people.ColorB = B;
            people.IsPlayer = isPlayer;
            people.Team = team;
            people.Login = login;
            RecalculateIsMultiPlayer();
            if (PrepareLog)
            {
                TCommandUpdatePeople command = new TCommandUpdatePeople();
                command.PeopleId = people.Id;
                command.ColorR = R;
                command.ColorG = G;
                command.ColorB = B;
                command.IsPlayer = isPlayer;
                command.Team = team;

                ActionLog.AddCommand(command);
            }
            Log(1, () => LogPrefix() + " People " + people.Id + " updated");
        }

        /// <summary>
        /// Called by master or slave, for login/logout events.
        /// </summary>
        /// <param name="people"></param>
        public TPeople CreateNewPeople(int id, byte R, byte G, byte B, bool isPlayer)
        {
            TPeople people = new TPeople(id, R, G, B, this, isPlayer);
            m_PeopleList.Add(people);
            RecalculateIsMultiPlayer();
            if (PrepareLog)
            {
                TCommandCreatePeople command = new TCommandCreatePeople();
                command.PeopleId = people.Id;
                command.ColorR = people.ColorR;
                command.ColorG = people.ColorG;
                command.ColorB = people.ColorB;
                command.IsPlayer = people.IsPlayer;

                ActionLog.AddCommand(command);
            }

            Log(1, () => LogPrefix() + " People " + people.Id + " created");
            return people;
        }

        public void EndPeopleGame(TPeople people, bool isPeopleNotEvenStarted, bool isAbandon)
        {
            // Units are gathered first and killed in a second loop, so people.UnitList is not
            // being enumerated while kills run. A master kills every unit that has PV.
            if (IsMaster)
            {
                TList<TUnit> listUnitHasPV = new TList<TUnit>();

                foreach (TUnit unit in people.UnitList)
                {
                    if (THelperPV.HasPV(unit))
                    {
                        listUnitHasPV.Add(unit);
                    }
                }

                foreach (TUnit unit in listUnitHasPV)
                {
                    unit.KillNaturalDeath(null);
                }

            }
            else
            {
                // A slave kills only units that have PV and are slave-only.
                TList<TUnit> listUnitHasPV = new TList<TUnit>();

                foreach (TUnit unit in people.UnitList)
                {
                    if (THelperPV.HasPV(unit))
                    {
                        if (unit.IsSlaveOnly)
                        {
                            listUnitHasPV.Add(unit);
                        }
                    }
                }

                foreach (TUnit unit in listUnitHasPV)
                {
                    unit.KillNaturalDeath(null);
                }
            }
            m_EndedGamePeopleList.Add(people);
            people.IsNotEvenStarted = isPeopleNotEvenStarted;
            people.IsAbandon = isAbandon;

            if (PrepareLog)
            {
                TCommandEndOfGame command = new TCommandEndOfGame();
                command.EndedGamePeopleId = people.Id;
                command.IsPeopleNotEvenStarted = isPeopleNotEvenStarted;
                command.IsAbandon = isAbandon;
                // The statistics are cloned, so later changes to Statistics do not alter the
                // logged command.
                command.Statistics = ODX.TODX.GetSingleton().Clone<TStatistics>(Statistics);

                ActionLog.AddCommand(command);
            }

            Log(1, () => LogPrefix() + " Player People " + people.Id + " Ended Game");
        }

        /// <summary>
        /// Called in editor.
        /// </summary>
        /// <param name="saveWorld"></param>
        public void LoadSavedWorld(TSaveWorld saveWorld)
        {
            if (m_GameManager != null)
            {
                m_GameManager.GameList.KillAllElements();
                m_GameManager.UserList.KillAllElements();
            }
            foreach (TUnit unit in m_UnitList)
            {
                if (unit.UnitClientData != null)
                {
                    unit.UnitClientData.RegularKill = true;
                }
            }
            // Unit commands and units are torn down before the save's size, data and people are
            // applied.
            m_UnitList.KillAllElements();
            m_CommandManager.KillCommands();

            if (saveWorld.SaveUnitList != null)
            {
                // Sorting with this world's Compare orders save units by their type's LoadOrder,
                // so missing units are created in that order below.
                saveWorld.SaveUnitList.Sort(this);
            }

            Size = saveWorld.Size;
            WorldData = saveWorld.WorldData;
            // Values other than 0, 1 and 2 leave the current difficulty as it is. The setter logs
            // only when the value actually changes.
            switch (saveWorld.MapDifficulty)
            {
                case 0:
                    {
                        MapDifficulty = EMapDifficulty.Easy;
                        break;
                    }
                case 1:
                    {
                        MapDifficulty = EMapDifficulty.Normal;
                        break;
                    }
                case 2:
                    {
                        MapDifficulty = EMapDifficulty.Hard;
                        break;
                    }
            }


          // Removes people from the end of the list; each KillPeople call also logs its own
          // command.
          while (m_PeopleList.Count > 0)
            {
                KillPeople(m_PeopleList[m_PeopleList.Count - 1]);
            }
            m_EndedGamePeopleList.Clear();

            // Pending tasks, statistics and end-of-game info are cleared before anything from the
            // save is loaded.
            Scheduler.KillAllTask();
            Statistics = null;
            EndOfGameInfo = null;

            if (saveWorld.SaveUserList != null)
            {
                foreach (TSaveUser saveUser in saveWorld.SaveUserList)
                {
                    saveUser.Load(m_GameManager);
                }
            }

            if (saveWorld.SaveGameList != null)
            {
                foreach (TSaveGame saveGame in saveWorld.SaveGameList)
                {
                    saveGame.Load(m_GameManager);
                }
            }

            // People are recreated with their saved ids so that the unit lookups by PeopleId below
            // find them; people whose game had ended go back into the ended list.
            if (saveWorld.SavePeopleList != null)
            {
                foreach (TSavePeople savePeople in saveWorld.SavePeopleList)
                {
                    TPeople people = CreateNewPeople(savePeople.Id, Convert.ToByte(savePeople.ColorR), Convert.ToByte(savePeople.ColorG), Convert.ToByte(savePeople.ColorB), savePeople.IsPlayer);
                    people.Load(savePeople);
                    if (savePeople.IsGameEnded)
                    {
                        m_EndedGamePeopleList.Add(people);
                    }
                }
            }

            // GameTimeInSeconds must be loaded before units are created, in order to have scheduled the units operation at correct time.
            Scheduler.SetGameTimeInSeconds(saveWorld.GameTimeInSeconds);

            // Maps each saved unit id to its save entry; when ids are duplicated, the last entry
            // wins.
            TDictionary<int, TSaveUnit> dicoId = new TDictionary<int, TSaveUnit>();
            if (saveWorld.SaveUnitList != null)
            {
                foreach (TSaveUnit saveUnit in saveWorld.SaveUnitList)
                {
                    dicoId[saveUnit.Id] = saveUnit;
                }
            }

            //Kill unit not in file
            foreach (TUnit unit in UnitList.CopyOfList())
            {
                if (!dicoId.ContainsKey(unit.Id))
                {
                    unit.Kill();
                }
                else
                {
                    // A surviving unit is stopped before reloading and re-registered in UnitDico
                    // under its id.
                    unit.Stop();
                    UnitDico[unit.Id] = unit;
                }
            }

            //Create the unit in save not present in world
            if (saveWorld.SaveUnitList != null)
            {
                foreach (TSaveUnit saveUnit in saveWorld.SaveUnitList)
                {
                    if (!UnitDico.ContainsKey(saveUnit.Id))
                    {
                        TPeople people = GetPeopleFromId(saveUnit.PeopleId);
                        TUnit unit = saveUnit.UnitType.LoadUnit(this, people, saveUnit.Id);
                        // The listener hears about each newly loaded unit before it is registered
                        // in UnitDico.
                        OnUnitUpdated(unit);
                        UnitDico[unit.Id] = unit;
                    }
                }
            }

            //Save Load pass1
            foreach (TUnit unit in UnitList)
            {
                // Every unit in UnitList must have a save entry by now, or the indexer throws.
                // Both passes run only after all units exist and receive UnitDico, so references
                // between units can be resolved.
                unit.Load(dicoId[unit.Id], UnitDico);
            }

            //Save Load pass2
            foreach (TUnit unit in UnitList)
            {
                unit.Load2(dicoId[unit.Id], UnitDico);
            }

            foreach (TUnit unit in UnitList)
            {
                // Units are started only after both load passes, and only those saved as started.
                if (dicoId[unit.Id].Started)
                {
                    unit.Start();
                }
            }

            // Goes through the setters, so each value is logged when logging is prepared and it
            // differs from the current one.
            GameTimeLastActiveUnitKilled = saveWorld.GameTimeLastActiveUnitKilled;

            Statistics = saveWorld.Statistics;
        }

        /// <summary>
        /// Called for Undo
        /// </summary>
        /// <param name="saveUnit"></param>
        public void CreateOneUnitFromSave(TSaveUnit saveUnit)
        {
            // Builds one unit through CreateUnit with its saved position, orientation, scale and
            // id.
            TPeople people = GetPeopleFromId(saveUnit.PeopleId);
            TUnit unit = saveUnit.UnitType.CreateUnit(this, people, saveUnit.Position2D, saveUnit.Orientation2D, saveUnit.Scale, saveUnit.Id);
            if (saveUnit.PropertyList != null)
            {
                // The loop is bounded by the unit's property count and indexes the saved list by
                // the same position. The save must therefore hold at least as many properties, in
                // the same order.
                for (int propertyI = 0; propertyI < unit.PropertyList.Count; propertyI++)
                {
                    TSaveProperty saveProperty = saveUnit.PropertyList[propertyI];
                    unit.PropertyList[propertyI].Load(saveProperty, UnitDico);
                }
            }
            if (saveUnit.Started)
            {
                unit.Start();
            }
        }

        #endregion

        #region PUBLIC ATTRIBUTES
        
        public readonly TDictionary<int, TGroup> GroupDico;

        /// <summary>
        /// CommandForked must not be in m_CommandLineManager because it should be done on first frame, so time would not be correcly calculated inside.
        /// </summary>
        public readonly TKillableList<TRuntimeCmd> ForkedRuntimeCmdList;

        #endregion

        #region IContextGetter

        /// <summary>
        /// The world acts as its own context; the unit-level members below return null.
        /// </summary>
        public TWorld World 
        {
            get
            {
                return this;
            }
        }

        public TUnit Unit
        {
            get
            {
                return null;
            }
        }


        public TLocalVariable LocalVariable
        {
            get
            {
                return null;
            }
        }

        public TCharm Charm
        {
            get { return null; }
        }

        public TMobile Mobile
        {
            get { return null; }
        }

        #endregion

        #region ILog

        /// <summary>
        /// "M:" for a master world, "S:" otherwise.
        /// </summary>
        public string LogPrefix()
        {
            string logServer = "S:";
            if (IsMaster)
            {
                logServer = "M:";
            }
            return logServer;
        }

        /// <summary>
        /// The message is built lazily and not at all without a Logger. It gets a frame and
        /// game-time prefix with three decimals, for example "(Frame 12, GameTime=3.500) ".
        /// </summary>
        public void Log(int logLevel, Func<string> messageFunc)
        {
            if (Logger != null)
            {
                Logger.Log(logLevel, () => "(Frame " + Scheduler.Frame + ", GameTime=" + Scheduler.GameTimeInSeconds.ToString("F3") + ") " + messageFunc());
            }
        }

        /// <summary>
        /// -1 signals that no logger is attached.
        /// </summary>
        public int Level
        {
            get
            {
                if (Logger != null)
                {
                    return Logger.Level;
                }
                return -1;
            }
        }

        public void LogException(Exception e, Func<string> messageFunc)
        {
            if (Logger != null)
            {
                Logger.LogException(e, messageFunc);
            }
        }

        public void AddOnExceptionLogged(OnExceptionLogged onExceptionLogged)
        {
        }
        #endregion

        #region IOnUnitUpdated
        /// <summary>
        /// Each event forwarder does nothing when its listener is unset.
        /// </summary>
        public void OnUnitUpdated(TUnit unit)
        {
            if (m_OnUnitUpdated != null)
            {
                m_OnUnitUpdated.OnUnitUpdated(unit);
            }
        }
        #endregion


        #region IOnGameUpdated
        public void OnGameUpdated(TGame game)
        {
            if (m_OnGameUpdated != null)
            {
                m_OnGameUpdated.OnGameUpdated(game);
            }
        }
        #endregion

        #region IOnUserUpdated
        public void OnUserUpdated(TUser user)
        {
            if (m_OnUserUpdated != null)
            {
                m_OnUserUpdated.OnUserUpdated(user);
            }
        }
        #endregion

        #region IOnMessageReceived
        public void OnMessageReceived(TMessage message)
        {
            if (m_OnMessageReceived != null)
            {
                m_OnMessageReceived.OnMessageReceived(message);
            }
        }
        #endregion

        #region IOnMapStarted
        public void OnMapStarted()
        {
            if (m_OnMapStarted != null)
            {
                m_OnMapStarted.OnMapStarted();
            }
        }
        #endregion

        /// <summary>
        /// A null Logger disables Log and LogException.
        /// </summary>
        public Interface.ILog Logger;
        public IOnUnitUpdated m_OnUnitUpdated;
        public IOnGameUpdated m_OnGameUpdated;
        public IOnUserUpdated m_OnUserUpdated;
        public IOnMessageReceived m_OnMessageReceived;
        public IOnMapStarted m_OnMapStarted;

        // For editor only
        public bool IsEditMode;

        private int m_NextUnitId;
        private int m_NextOrderId;
        private int m_NextGroupId;

        private bool m_IsMaster;
        private bool m_PrepareLog;

        private TScheduler m_Scheduler;
        TList<TPeople> m_PeopleList;
        TKillableList<TUnit> m_UnitList;
        TDictionary<int, TUnit> m_UnitDico;
        /// <summary>
        /// Cached result kept current by RecalculateIsMultiPlayer.
        /// </summary>
        bool m_IsMultiPlayer;
        IGIS<TUnit> m_UnitGrid;
        TActionLog m_ActionLog;

        EMapDifficulty m_MapDifficulty;

        TWorldData m_WorldData;
        TVector2D m_Size;
        TWorldClientData m_WorldClientData;

        string m_Name;
        int m_Id;

        TGameManager m_GameManager;
        TCommandManager m_CommandManager;
        /// <summary>
        /// Created on the first assignment to WorldCommandRuntime_Free.
        /// </summary>
        TKillableRef<TRuntimeCmd> m_RuntimeCmdRef;

        public TStatistics Statistics;

        TEndOfGameInfo m_EndOfGameInfo;

        /// <summary>
        /// All the people of the current game in its final state (Computed by the server when game is ended)
        /// </summary>
        private TList<TPeople> m_EndedGamePeopleList;

        double m_GameTimeLastActiveUnitKilled;

        /// <summary>
        /// Static and not readonly, so one change applies to every world.
        /// </summary>
        public static int NB_LIMIT_ACTIVE_UNITS = 200;
        public static int NB_LIMIT_ACTIVE_UNITS_PAR_PLAYER = 40;

        #region PROPERTIES
        public string Name
        {
            get { return m_Name; }
        }
        
        public int Id
        {
            get
            {
                return m_Id;
            }
        }

        public bool IsMaster
        {
            get { return m_IsMaster; }
        }

        public bool PrepareLog
        {
            get { return m_PrepareLog; }
        }

        public TScheduler Scheduler
        {
            get { return m_Scheduler; }
        }

        /// <summary>
        /// List of the people in this game.
        /// </summary>
        public TList<TPeople> PeopleList
        {
            get { return m_PeopleList; }
        }

        /// <summary>
        /// If true, at least two player people are in this game.
        /// </summary>
        public bool IsMultiPlayer
        {
            get
            {
                return m_IsMultiPlayer;
            }
        }

        /// <summary>
        /// List of all the units in this game.
        /// </summary>
        public TKillableList<TUnit> UnitList
        {
            get { return m_UnitList; }
        }

        /// <summary>
        /// Dico of all the units in this game.
        /// </summary>
        public TDictionary<int, TUnit> UnitDico
        {
            get { return m_UnitDico; }
        }

        /// <summary>
        /// Allow to retrieve units inside a boundingbox
        /// </summary>
        public IGIS<TUnit> UnitGrid
        {
            get { return m_UnitGrid; }
        }

        public TActionLog ActionLog
        {
            get { return m_ActionLog; }
        }

        public EMapDifficulty MapDifficulty
        {
            get { return m_MapDifficulty; }
            // Logs a command only when the difficulty really changes.
            set
            {
                if (m_MapDifficulty != value)
                {
                    m_MapDifficulty = value;
                    if (PrepareLog)
                    {
                        TCommandSetMapDifficulty command = new TCommandSetMapDifficulty(m_MapDifficulty);
                        ActionLog.AddCommand(command);
                    }
                }
            }
        }

        public TWorldData WorldData 
        {
            get
            {
                return m_WorldData;
            }
            // Logs on every assignment, even when the same data is assigned again.
            set
            {
                m_WorldData = value;
                if (PrepareLog)
                {
                    TCommandSetWorldData command = new TCommandSetWorldData();
                    command.WorldData = m_WorldData;
                    ActionLog.AddCommand(command);
                }
            }
        }

        public TVector2D Size 
        {
            get
            {
                return m_Size;
            }
            set
            {
                // Only a slave world with client data is notified, and only when the size actually
                // differs; every other case just stores the value.
                if (!this.IsMaster && (m_WorldClientData != null) && (!m_Size.IsEqual(value)))
                {
                    m_Size = value;
                    
                    m_WorldClientData.OnSizeChange();
                }
                else
                {
                    m_Size = value;
                }
            }
        }

        public TWorldClientData WorldClientData
        {
            get { return m_WorldClientData; }
            set { m_WorldClientData = value; }
        }


        public TGameManager GameManager
        {
            get { return m_GameManager; }
        }

        public TCommandManager CommandManager
        {
            get
            {
                return m_CommandManager;
            }
        }

        /// <summary>
        /// Returns null before the first assignment.
        /// </summary>
        public TRuntimeCmd WorldCommandRuntime_Free
        {
            get 
            {
                if (m_RuntimeCmdRef != null)
                {
                    return m_RuntimeCmdRef.Get();
                }
                return null;
            }
            set 
            {
                if (m_RuntimeCmdRef == null)
                {
                    m_RuntimeCmdRef = new TKillableRef<TRuntimeCmd>();
                }
                m_RuntimeCmdRef.Set(value);
            }
        }

        public TEndOfGameInfo EndOfGameInfo 
        {
            get
            {
                return m_EndOfGameInfo;
            }
            // Logs only on change, with a cloned copy of the current statistics.
            set
            {
                if (m_EndOfGameInfo != value)
                {
                    m_EndOfGameInfo = value;
                    if (PrepareLog)
                    {
                        TCommandEndOfGame command = new TCommandEndOfGame(m_EndOfGameInfo);
                        command.Statistics = ODX.TODX.GetSingleton().Clone<TStatistics>(Statistics);
                        ActionLog.AddCommand(command);
                    }
                }
            }
        }

        public TList<TPeople> EndedGamePeopleList 
        {
            get
            {
                return m_EndedGamePeopleList;
            }
        }

        public double GameTimeLastActiveUnitKilled
        {
            get
            {
                return m_GameTimeLastActiveUnitKilled;
            }
            // Logs only when the time differs from the stored value.
            set
            {
                if (value != m_GameTimeLastActiveUnitKilled)
                {
                    m_GameTimeLastActiveUnitKilled = value;
                    if (PrepareLog)
                    {
                        TCommandUpdateWorld command = new TCommandUpdateWorld();
                        command.GameTimeLastActiveUnitKilled = GameTimeLastActiveUnitKilled;
                        ActionLog.AddCommand(command);
                    }
                }
            }
        }
        #endregion


        protected override void OnKilled()
        {
            // Commands are killed first, then units, then groups. Groups are copied to a list
            // first, so GroupDico is not enumerated while groups are killed.
            base.OnKilled();
            m_CommandManager.KillCommands();
            m_UnitList.KillAllElements();
            TList<TGroup> groups = new TList<TGroup>();
            groups.AddRange(GroupDico.Values);
            foreach (TGroup group in groups)
            {
                group.Kill();
            }
        }

        /// <summary>
        /// Counts player people only; one player plus AI people gives false, while two players give
        /// true.
        /// </summary>
        internal void RecalculateIsMultiPlayer()
        {
            int nbPlayerPeople = 0;
            for (int i = 0; i < m_PeopleList.Count; i++)
            {
                TPeople people = m_PeopleList[i];
                if (people.IsPlayer)
                {
                    nbPlayerPeople++;
                }
            }
            m_IsMultiPlayer = (nbPlayerPeople >= 2);
        }

        /// <summary>
        /// Scans every unit on each call and counts those whose type is active.
        /// </summary>
        public int RetrieveNbActiveUnits()
        {
            int nbActiveUnit = 0;
            foreach (TUnit unit in this.UnitList)
            {
                if (unit.UnitType.IsActive())
                {
                    nbActiveUnit++;
                }
            }
            return nbActiveUnit;

        }

        /// <summary>
        /// Spans from the origin to Size.
        /// </summary>
        public TBoundingBox2D GetBoundingBox()
        {
            return new TBoundingBox2D(TVector2D.Zero, this.Size);
        }

        /// <summary>
        /// An exception from the action is logged, not rethrown, and the writer lock is released in
        /// finally either way.
        /// </summary>
        public void ExecuteWithinWriterLock(Action action)
        {
            try
            {
                this.WorldReaderWriterLock.AcquireWriterLock();

                action();
            }
            catch (Exception e)
            {
                LogException(e, () => "TWorld.ExecuteWithinWriterLock");
            }
            finally 
            {
                this.WorldReaderWriterLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Both bounds are inclusive. With Size (100, 50), the point (100, 0) is inside and (-0.1,
        /// 0) is not.
        /// </summary>
        public bool IsInside(TVector2D wantedPosition)
        {
            return (wantedPosition.X >= 0 && wantedPosition.X <= this.Size.X && wantedPosition.Y >= 0 && wantedPosition.Y <= this.Size.Y);
        }

        /// <summary>
        /// Always returns true with a null error. It resets game time to 0, lets each people
        /// correct itself, and resets the last-kill time through its logging setter and the
        /// statistics.
        /// </summary>
        public bool CheckAndCorrectBeforeSaveInEditor(out string error)
        {
            error = null;
            Scheduler.SetGameTimeInSeconds(0);
            for (int peopleI = 0; peopleI < m_PeopleList.Count; peopleI++)
            {
                TPeople people = m_PeopleList[peopleI];
                people.CorrectBeforeSaveInEditor();
            }
            GameTimeLastActiveUnitKilled = 0;
            Statistics = null;
            return true;
        }

        /// <summary>
        /// Used to order the unit. Avatar first then campsite... then peasant... then decoration
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(TSaveUnit x, TSaveUnit y)
        {
            // Ascending by LoadOrder; LoadSavedWorld uses it to sort save units.
            return x.UnitType.LoadOrder().CompareTo(y.UnitType.LoadOrder());
        }
    }
}
