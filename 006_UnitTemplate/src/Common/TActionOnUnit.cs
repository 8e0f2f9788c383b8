/*
 * Abstract base that subclasses complete with three parts: DoIt, which takes a shooter unit and a
 * target unit; GetDoc, which builds an interface description from an i18n getter; and IsUseless,
 * which tests a target.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;


namespace UnitTemplate.Common
{
  public abstract class TActionOnUnit : TSuper
  {
    public TActionOnUnit()
    {
    }

    public abstract bool DoIt(TUnit shooterUnit, TUnit targetUnit);

    public abstract TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue);

    public abstract bool IsUseless(TUnit targetUnit);
  }
}
