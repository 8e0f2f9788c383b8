/*
 * Unit filter that keeps only units whose type is shootable, and titles each unit with its own log
 * text.
 */
using Common.Filter;
using Common.Unit;


namespace UnitTemplate.CommandScript
{
  public class TUnitFilterShootable : TUnitFilterBase
  {
    #region Public Methods
    public TUnitFilterShootable()
    {
    }

    public override bool KeepUnit(TUnit unit)
    {
      return unit.UnitType.IsShootable;
    }
    
    public override string UnitTitle(TUnit unit)
    {
      return unit.Log();
    }
    #endregion
  }
}
