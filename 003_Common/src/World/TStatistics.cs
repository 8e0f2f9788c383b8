/*
 * Counts the units created and killed for each people, stored in serializable lists nested three
 * levels deep: statistics, then per-people entries keyed by people id, then per-unit-type
 * counters. Lists are created on the first add, so a fresh object has null lists. Each add finds
 * the matching entry by linear search and increments it, or appends a new entry with a count of 1.
 */
using Common.Base;
using Common.Unit;
using Common.Generic;
using Common.ODX;

namespace Common.World
{
    /// <summary>
    /// a list of for each people, set of created or killed unit.
    /// </summary>
    public class TStatistics : TSuper
    {
        #region Members
        [ODX.ODX]
        public TList<TStatisticsPeople> PeopleList;
        #endregion

        #region Constructor
        public TStatistics()
        {}
        #endregion

        #region methods
        /// <summary>
        /// Matches the people by id rather than by reference, so two people objects with the same
        /// id share one entry; the first call for people 3 creates an entry with PeopleId 3 and one
        /// created counter.
        /// </summary>
        public void AddCreatedUnit(TPeople people, int idUnitTypeVer)
        {
            if (this.PeopleList == null)
            {
                this.PeopleList = new TList<TStatisticsPeople>();
            }

            foreach (TStatisticsPeople statisticsPeople in this.PeopleList)
            {
                if (statisticsPeople.PeopleId == people.Id)
                {
                    statisticsPeople.AddCreatedUnit(idUnitTypeVer);
                    return;
                }
            }

            TStatisticsPeople newStatisticsPeople = new TStatisticsPeople();
            newStatisticsPeople.PeopleId = people.Id;
            newStatisticsPeople.AddCreatedUnit(idUnitTypeVer);
            this.PeopleList.Add(newStatisticsPeople);
        }

        /// <summary>
        /// Uses the same lookup as AddCreatedUnit; the kill is recorded under the given people and
        /// keyed by the unit type object rather than by an id.
        /// </summary>
        public void AddKilledUnit(TPeople people, TUnitType unitType)
        {
            if (this.PeopleList == null)
            {
                this.PeopleList = new TList<TStatisticsPeople>();
            }

            foreach (TStatisticsPeople statisticsPeople in this.PeopleList)
            {
                if (statisticsPeople.PeopleId == people.Id)
                {
                    statisticsPeople.AddKilledUnit(unitType);
                    return;
                }
            }

            TStatisticsPeople newStatisticsPeople = new TStatisticsPeople();
            newStatisticsPeople.PeopleId = people.Id;
            newStatisticsPeople.AddKilledUnit(unitType);
            this.PeopleList.Add(newStatisticsPeople);
        }
        #endregion
    }
    /// <summary>
    /// a list of for each unit type, the Quantity created or killed.
    /// </summary>
    public class TStatisticsPeople : TSuper
    {
        #region Members
        [ODX.ODX]
        public TList<TStatisticsUnitTypeCreated> UnitTypeListCreated;
        [ODX.ODX]
        public TList<TStatisticsUnitTypeKilled> UnitTypeListKilled;

        [ODX.ODX]
        public int PeopleId;
        #endregion

        #region methods
        public void AddCreatedUnit(int idUnitTypeVer)
        {
            if (this.UnitTypeListCreated == null)
            {
                this.UnitTypeListCreated = new TList<TStatisticsUnitTypeCreated>();
            }

            // Created units are keyed by the integer type-version id; a second call with the same
            // id raises Quantity from 1 to 2 instead of adding an entry.
            foreach (TStatisticsUnitTypeCreated unitTypeStatistics in this.UnitTypeListCreated)
            {
                if (unitTypeStatistics.IdUnitTypeVer == idUnitTypeVer)
                {
                    unitTypeStatistics.Quantity ++;
                    return;
                }
            }

            TStatisticsUnitTypeCreated newUnitTypeStatistics = new TStatisticsUnitTypeCreated();
            newUnitTypeStatistics.IdUnitTypeVer = idUnitTypeVer;
            newUnitTypeStatistics.Quantity = 1;
            this.UnitTypeListCreated.Add(newUnitTypeStatistics);
        }

        public void AddKilledUnit(TUnitType unitType)
        {
            if (this.UnitTypeListKilled == null)
            {
                this.UnitTypeListKilled = new TList<TStatisticsUnitTypeKilled>();
            }

            foreach (TStatisticsUnitTypeKilled unitTypeStatistics in this.UnitTypeListKilled)
            {
                // Killed units are matched with ==, so two distinct unit type objects count
                // separately unless TUnitType overloads that operator.
                if (unitTypeStatistics.UnitType == unitType)
                {
                    unitTypeStatistics.Quantity++;
                    return;
                }
            }

            TStatisticsUnitTypeKilled newUnitTypeStatistics = new TStatisticsUnitTypeKilled();
            newUnitTypeStatistics.UnitType = unitType;
            newUnitTypeStatistics.Quantity = 1;
            this.UnitTypeListKilled.Add(newUnitTypeStatistics);
        }
        #endregion

    }

    public class TStatisticsUnitTypeCreated : TSuper
    {
	#region Members
        [ODX.ODX]
        public int IdUnitTypeVer;

        [ODX.ODX]
        public int Quantity;
        #endregion
    }

    public class TStatisticsUnitTypeKilled : TSuper
    {
	#region Members
        /// <summary>
        /// Stores the unit type object itself, whereas the created counter stores an integer id.
        /// </summary>
        [ODX.ODX]
        public TUnitType UnitType;

        [ODX.ODX]
        public int Quantity;
        #endregion
    }
}
