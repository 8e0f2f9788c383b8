/*
 * Script command for a wait that ends when a selected group's average life falls below a
 * percentage. It also ends when the group is empty or none of its units has life points.
 * CreateRuntimeCmd builds a TRuntimeCmdWaitUnitInjured that polls during the AI phase.
 */
using Common.CommandBase;
using Common.CommandScript;
using Common.Interface;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using UnitTemplate.Common;
using Common.World;


namespace UnitTemplate.CommandScript
{
  #region TCommandWaitUnitInjured
  [ODXDoc(Name = "Injured unit detector", Tip = "Wait until a unit group is injured.")]
  public class TCommandWaitUnitInjured : TCommand, IScriptCommand
  {
    [ODX]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Units to detect.")]
    public TGroupSelecter UnitListSelecter;

    [ODX]
    [ODXConstraintIsIntBorne(Min = 1, Max = 99, Tip="Limit Life Percent")]
    public int LimitLifePercent;
    
    public TCommandWaitUnitInjured()
    {
    }

    #region ITestCoherence
    public bool IsValid(TWorld world, out string error)
    {
      error = null;
      // Valid only when a selecter is set and it validates itself. A null selecter returns false
      // with a null error.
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
      return new TRuntimeCmdWaitUnitInjured(this);
    }
    
    public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
    {
      return contextGetter.World.Scheduler.PhaseAI;
    }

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
  #endregion TCommandWaitUnitInjured
}
