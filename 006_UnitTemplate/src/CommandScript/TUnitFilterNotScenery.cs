using Common.Filter;
using Common.Unit;


namespace UnitTemplate.CommandScript
{
  /// <summary>
  /// Keeps kill or shield selection units and every unit that does not belong to the neutral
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
      // A neutral unit passes only when its category is Kill or Shield.
      return (unit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.Kill) || (unit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.Shield) || (unit.People.IsNeutral() == false);
    }
    
    public override string UnitTitle(TUnit unit)
    {
      return unit.Log();
    }
    #endregion
  }
}
