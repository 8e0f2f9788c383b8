/*
 * Script command for a wait that ends when a selected group has no units left. CreateRuntimeCmd
 * builds a TRuntimeCmdWaitUnitDead, which rebuilds the group from UnitListSelecter on each
 * AI-phase tick. DoItImmediately lets an already empty group end the wait on the first tick
 * instead of after a short delay.
 */
using Common.CommandBase;
using Common.CommandScript;
using Common.Interface;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.World;
using UnitTemplate.Common;


namespace UnitTemplate.CommandScript
{
  #region TCommandWaitUnitDead
  [ODXDoc(Name = "Dead unit detector", Tip = "Wait until a unit group is totally destroyed.")]
  public class TCommandWaitUnitDead : TCommand, IScriptCommand
  {
    [ODX]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Units to detect.")]
    public TGroupSelecter UnitListSelecter;

    [ODX]
    [ODXConstraintIsBoolean(Tip = "If TRUE, detection is done immediately")]
    public bool DoItImmediately;
    
    public TCommandWaitUnitDead()
    {
    }

    #region ITestCoherence
    public bool IsValid(TWorld world, out string error)
    {
      error = null;
      // Valid only when a selecter is set and it validates itself; any error text comes from the
      // selecter. A null selecter returns false with a null error.
      return UnitListSelecter != null && UnitListSelecter.IsValid(world, out error);
    }
    #endregion ITestCoherence

    #region IScriptCommand
    public void SetLogScript(ILog logScriptOrNull)
    {
    }
    #endregion IScriptCommand

    #region TCommand
    public override TRuntimeCmd CreateRuntimeCmd()
    {
      return new TRuntimeCmdWaitUnitDead(this);
    }
    
    public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
    {
      return contextGetter.World.Scheduler.PhaseAI;
    }

    /// <summary>
    /// Non-atomic, so completion comes from the runtime command killing itself.
    /// </summary>
    public override bool IsAtomic
    {
      get { return false; }
    }

    public override TTimeInterval GetScheduleData()
    {
      return TTimeInterval.CreateUnknown();
    }
    #endregion
  }
  #endregion TCommandWaitUnitDead
}
