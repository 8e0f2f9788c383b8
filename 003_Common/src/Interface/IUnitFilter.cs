/*
 * Extends the per-unit KeepUnit test with filtering of TList and TKillableList, plus a display
 * title for each unit.
 */
using Common.Generic;
using Common.Unit;
using Common.World;

namespace Common.Interface
{
    public interface IUnitFilter : IUnitFilterBase
    {        
        TList<TUnit> FilterList(TList<TUnit> unitList);

        TKillableList<TUnit> FilterList(TKillableList<TUnit> unitList);

        string UnitTitle(TUnit unit);
    }
}
