/*
 * Base for scenario types: an id, name and tip set by Init, abstract rules each scenario supplies
 * (player limits, validation, start points, game slots, objectives), and shared helpers. Scenario
 * types are looked up in the ODX database by a path built from the id. The people helpers filter
 * the world's peoples and sort them by id, with the scenario itself as the comparer.
 */
using System;
using System.Collections.Generic;
using Common.Base;
using Common. ODX ;
using Common. Unit ;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Game;

namespace Common.World
{
    public  abstract class TScenarioType : TSuper, IComparer<TPeople>
    {
        #region members
        int m_Id;
        string m_Name;
        string m_Tip;
        #endregion

        #region properties
        public int Id { get { return m_Id; }}
        public string Name { get { return m_Name; }}
        public string Tip { get { return m_Tip; }}
        #endregion

        #region constructor
        public TScenarioType()
        {
        }

        public TScenarioType(string name)
        {
            m_Name = name;
        }
        #endregion

        #region virtual methods
        public abstract int NbPlayerMax();
        public abstract int NbTeamMin();
        public abstract bool Validate(TWorld world, out TList<string> errorList);
        public abstract bool NeedsUnit(TWorld world);
        public abstract TVector2D RetrieveStartingPoint(TWorld world, TPeople people);
        public abstract TList<TGameSlot> CreateGameSlotList(TSaveWorld saveWorld);
        public abstract TVector2D RetrieveUniqueTag(TWorld world, TPeople people, string tag);
        public abstract TCommand CreateCommandOnServer(TWorld world, IGetUnitTypeById getUnitTypeById);
        public abstract Type RootMapConfigurationType();
        public abstract string MainObjective();
        public abstract bool DisplayClock();
        public abstract string GetInstructions(TMapConfiguration mapConfigurationOrNull);
        public abstract int Icon();

        #endregion

        #region methods
        /// <summary>
        /// Before one timeout period has elapsed, the deadline is twice the timeout; after that, it
        /// is one timeout past the later of the last active unit kill and the timeout. With a
        /// timeout of 100: at time 40 remaining is 160; at time 150 with the last kill at 120,
        /// remaining is 70. The game counts as timed out once remaining goes negative.
        /// </summary>
        public static bool IsTimeoutMulti(TWorld world, out double remainingTimeInSeconds)
        {
            if (world.Scheduler.GameTimeInSeconds < TAIConst.MULTIPLAYER_TIMEOUT)
            {
                remainingTimeInSeconds = 2 * TAIConst.MULTIPLAYER_TIMEOUT - world.Scheduler.GameTimeInSeconds;
            }
            else
            {
                remainingTimeInSeconds = Math.Max(world.GameTimeLastActiveUnitKilled, TAIConst.MULTIPLAYER_TIMEOUT) + TAIConst.MULTIPLAYER_TIMEOUT - world.Scheduler.GameTimeInSeconds;
            }
            return remainingTimeInSeconds < 0;
        }
        /// <summary>
        /// Must match the path used by RetrieveScenarioTypeFromId, which builds the same prefix
        /// from the id.
        /// </summary>
        public string DatabaseName()
        {
            return "/ScenarioType/" + m_Id;
        }

        /// <summary>
        /// Returns whatever the database holds at that path; nothing here checks that the id
        /// exists.
        /// </summary>
        public static TScenarioType RetrieveScenarioTypeFromId(int id)
        {
            TODX odx = TODX.GetSingleton();
            return odx.ODXDatabase.GetObject<TScenarioType>("/ScenarioType/" + id);
        }

        /// <summary>
        /// Sets the fields the properties expose; the name-only constructor leaves id 0 and tip
        /// null until this is called.
        /// </summary>
        public void Init(int id, string name, string tip)
        {
            m_Id = id;
            m_Name = name;
            m_Tip = tip;
        }

        public TList<TPeople> RetrievePlayerPeopleList(TWorld world)
        {
            TList<TPeople> playerPeopleList = new TList<TPeople>();
            for (int i = 0; i < world.PeopleList.Count; i++)
            {
                TPeople people = world.PeopleList[i];
                if (people.IsPlayer)
                {
                    playerPeopleList.Add(people);
                }
            }
            playerPeopleList.Sort(this);
            return playerPeopleList;
        }

        public TList<TPeople> RetrieveComputerAndNotNeutralPeopleList(TWorld world)
        {
            TList<TPeople> playerPeopleList = new TList<TPeople>();
            for (int i = 0; i < world.PeopleList.Count; i++)
            {
                TPeople people = world.PeopleList[i];
                // Keeps the peoples that are neither players nor neutral, sorted by id like the
                // player list.
                if ((!people.IsNeutral()) && (!people.IsPlayer))
                {
                    playerPeopleList.Add(people);
                }
            }
            playerPeopleList.Sort(this);
            return playerPeopleList;
        }

        /// <summary>
        /// Orders peoples by ascending id; both retrieval helpers sort with it.
        /// </summary>
        public int Compare(TPeople x, TPeople y)
        {
            return x.Id.CompareTo(y.Id);
        }
        #endregion

        #region overriden methods
        /// <summary>
        /// The default does nothing, so a scenario needs no client start step unless it overrides
        /// this.
        /// </summary>
        public virtual void OnStartOnClient( TWorld m_WorldSlave, TPeople playerPeople, IGetFXById ressourceLoader)
        {}
        #endregion
    }
}
