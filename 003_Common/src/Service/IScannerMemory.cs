using Common.Filter;
using Common.Generic;
using Common.Unit;

namespace Common.Service
{
    /// <summary>
    /// Filters and a list of seen enemies kept for a scanning unit.
    /// </summary>
    public interface IScannerMemory
    {
        TUnitFilterBase UnitFilterNeutral { get; }
        TUnitFilterBase UnitFilterFriend { get; }
        TUnitFilterBase UnitFilterEnemy { get; }
        TUnitFilterBase UnitFilterEnemySeenByMyPeople { get; }
        TKillableList<TUnit> EnemyUnitISeeList { get; }
    }
}
