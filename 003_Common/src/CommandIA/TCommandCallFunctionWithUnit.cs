/*
 * Command step that runs a stored action on the context's unit when one is present and does
 * nothing otherwise. The parameterless constructor leaves m_Action null until it is assigned.
 */
using Common.Unit;
using Common.Generic;
namespace Common.CommandIA
{
  public class TCommandCallFunctionWithUnit : Common.CommandBase.TCommandAtomic
  {
    public System.Action<Common.Unit.TUnit> m_Action;
    public TCommandCallFunctionWithUnit()//for builders only
      : base()
    { }
    public TCommandCallFunctionWithUnit(System.Action<Common.Unit.TUnit> action)
      : base()
    {
      m_Action = action;
    }
    public override void ExecuteAtomic(Common.World.IContextGetter contextGetter)
    {
      Common.Unit.TUnit wUnit = contextGetter.Unit;
      if (wUnit != null)
      {
        m_Action.Invoke(wUnit);
      }
    }
  }
}
