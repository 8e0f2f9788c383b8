/*
 * Script command for a wait that ends when a moving unit of a given faction enters an area around
 * a tag unit. It is not atomic: CreateRuntimeCmd builds a TRuntimeCmdWaitFactionReachALocation,
 * which reads Location, Faction and Radius and polls during the AI phase. IsValid checks that the
 * location is an existing tag and that the faction exists; the runtime command relies on both when
 * it looks them up directly.
 */
using Common.CommandBase;
using Common.CommandScript;
using Common.Interface;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.World;


namespace UnitTemplate.CommandScript
{
  #region TCommandWaitFactionReachALocation
  [ODXDoc(Name = "Faction detector", Tip = "Wait until a Faction reaches a location.")]
  public class TCommandWaitFactionReachALocation : TCommand, IScriptCommand
  {
    [ODX]
    [ODXConstraintIsUnitNotNull(UnitFilterType = typeof(TUnitFilterTag), Tip = "Location to wait for units.")]
    public int Location;

    [ODX]
    [ODXConstraintIsPeopleNotNull(Tip = "Faction to detect.")]
    public int Faction;

    [ODX]
    [ODXConstraintIsDoubleBorne(Min = 1.0, Max = 15.0, Tip = "Radius to detect units.")]
    public double Radius;
    
    public TCommandWaitFactionReachALocation()
    {
    }

    #region ITestCoherence
    public bool IsValid(TWorld world, out string error)
    {
      TUnit unit;
      if (world.UnitDico.TryGetValue(Location, out unit) == false)
      {
        error = "Unknown Location with Id=" + Location;
        return false;
      }
      
      if (unit.UnitType is UnitType.TUnitTemplateBalise == false)
      {
        error = "Location with Id=" + Location + " is not a Tag";
        return false;
      }
      
      if (world.GetPeopleFromId(Faction) == null)
      {
        error = "Unknown Faction with Id=" + Faction;
        return false;
      }
      
      error = null;
      return true;
    }
    #endregion ITestCoherence

    #region IScriptCommand
    /// <summary>
    /// Empty, because this command writes no log.
    /// </summary>
    public void SetLogScript(ILog logScriptOrNull)
    {
    }
    #endregion IScriptCommand

    #region TCommand
    public override TRuntimeCmd CreateRuntimeCmd()
    {
      return new TRuntimeCmdWaitFactionReachALocation(this);
    }
    
    /// <summary>
    /// Ties the command to the AI phase, the same phase the runtime command's timer runs in.
    /// </summary>
    public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
    {
      return contextGetter.World.Scheduler.PhaseAI;
    }

    /// <summary>
    /// False marks the command as long-running. It completes when its runtime command kills itself,
    /// not after one ExecuteAtomic call.
    /// </summary>
    public override bool IsAtomic
    {
      get { return false; }
    }

    /// <summary>
    /// The wait has no known duration.
    /// </summary>
    public override TTimeInterval GetScheduleData()
    {
      return TTimeInterval.CreateUnknown();
    }
    #endregion
  }
  #endregion TCommandWaitFactionReachALocation
}
