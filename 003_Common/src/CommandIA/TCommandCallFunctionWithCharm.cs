/*
 * Command step that runs a stored action on the context's charm when one is present and does
 * nothing otherwise. The parameterless constructor leaves m_Action null until it is assigned.
 */
using Common.Unit;
using Common.Generic;
namespace Common.CommandIA
{
  public class TCommandCallFunctionWithCharm : Common.CommandBase.TCommandAtomic
  {
    public System.Action<Common.Unit.TCharm> m_Action;
    public TCommandCallFunctionWithCharm()//for builders only
      : base()
    { }
    public TCommandCallFunctionWithCharm(System.Action<Common.Unit.TCharm> action)
      : base()
    {
      m_Action = action;
    }
    public override void ExecuteAtomic(Common.World.IContextGetter contextGetter)
    {
      Common.Unit.TCharm wCharm = contextGetter.Charm;
      if (wCharm != null)
      {
        m_Action.Invoke(wCharm);
      }
    }
  }
}
