/*
 * Command step that passes the context's world to the action given at construction, with no null
 * check on the world.
 */
using Common.World;
namespace Common.CommandIA
{
  public class TCommandCallFunctionWithWorld : Common.CommandBase.TCommandAtomic
  {
    private System.Action<TWorld> m_Action;
    public TCommandCallFunctionWithWorld(System.Action<TWorld> action)
    {
      m_Action = action;
    }
    public override void ExecuteAtomic(Common.World.IContextGetter contextGetter)
    {
      m_Action.Invoke(contextGetter.World);
    }
  }
}
