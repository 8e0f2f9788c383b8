using Common.Filter;
using Common.Unit;


namespace UnitTemplate.CommandScript
{
  /// <summary>
  /// Keeps soldier or building selection units and every unit that does not belong to the neutral
  /// people.
  /// </summary>
  public class TUnitFilterNotScenery : TUnitFilterBase
  {
    #region Public Methods
    public TUnitFilterNotScenery()
    {
    }

    public override bool KeepUnit(TUnit unit)
    {
      // A neutral unit passes only when its category is UnitSoldier or UnitBuilding.
      return (unit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier) || (unit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitBuilding) || (unit.People.IsNeutral() == false);
    }
    
    public override string UnitTitle(TUnit unit)
    {
      return unit.Log();
    }
    #endregion
  }
}
