/*
 * Unit filter that keeps only tag units, those whose type is TUnitTemplateBalise. Each tag is
 * titled by a string property followed by its position.
 */
using Common.Filter;
using UnitTemplate.UnitType;


namespace UnitTemplate.CommandScript
{
  public class TUnitFilterTag : TUnitFilterBase
  {
    public TUnitFilterTag()
    {
    }

    public override bool KeepUnit(global::Common.Unit.TUnit unit)
    {
      return unit.UnitType is TUnitTemplateBalise;
    }
    
    public override string UnitTitle(global::Common.Unit.TUnit unit)
    {
      if (unit.UnitType is TUnitTemplateBalise)
      {
        // The name comes from the first property declared on the tag type, read as a string
        // property.
        global::Common.Unit.TPropertyString propertyString = unit.FindProperty(((TUnitTemplateBalise)unit.UnitType).PropertyList[0]) as global::Common.Unit.TPropertyString;
        return propertyString.StringValue + " (" + unit.Position2D.ToDisplayableString() + ")";
      }
      else
      {
        // A unit that is not a tag gets a title naming its actual type.
        return "ERROR (" + unit.Position2D.ToDisplayableString() + ") should be a tag but is a " + unit.UnitType.GetType().Name;
      }
    }
  }
}
