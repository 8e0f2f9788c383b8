/*
 * Runtime side of the faction detector. Run caches the tag position, a bounding box built from the
 * radius around it, and the faction, then starts a timer in the AI phase. Each OnTimer call scans
 * the units in that box. It kills this command as soon as one qualifies; otherwise it asks to be
 * called again after one second. OnKilled stops the timer.
 */
using Common.CommandBase;
using Common.Geom;
using Common.RealTime;
using Common.Unit;
using Common.World;


namespace UnitTemplate.CommandScript
{
  public class TRuntimeCmdWaitFactionReachALocation : TRuntimeCmd, IOnTimer
  {
    TVector2D m_Location;
    TBoundingBox2D m_BoundingBox;
    TPeople m_People;

    TTaskTimer m_TaskTimer;
    
    TWorld m_World;
    
    public TRuntimeCmdWaitFactionReachALocation(TCommand command):base(command)
    {
    }
        
    public override void Run(IContextGetter contextGetter)
    {
      m_World = contextGetter.World;
      
      TCommandWaitFactionReachALocation cmd = (TCommandWaitFactionReachALocation)Command;
      
      m_Location = contextGetter.World.UnitDico[cmd.Location].Position2D;
      // The box is fixed at Run, so later moves of the tag do not shift it.
      m_BoundingBox = new TBoundingBox2D(m_Location, cmd.Radius);
      m_People = contextGetter.World.GetPeopleFromId(cmd.Faction);
      
      m_TaskTimer = new TTaskTimer(m_World.Scheduler.PhaseAI, this);
      m_TaskTimer.Run(m_World.Scheduler.GameTimeInSeconds);
    }
    
    public void OnTimer(bool isFirstTimer, out double waitingTime)
    {
      foreach (TUnit unit in m_World.UnitGrid.Select(m_BoundingBox))
      {
        // A unit counts only when it is alive, shootable, started, of the faction, has a speed
        // above zero and overlaps the box. A standing building of the faction therefore never ends
        // the wait.
        if ((unit.Killed == false) && (unit.UnitType.IsShootable) && (unit.Started == true)
          && (unit.People == m_People) && (unit.UnitType.RetrieveSpeed(unit) > 0)
          && (m_BoundingBox.Intersect(unit.BoundingBox())))
        {
          // The command is ending; OnKilled stops the timer, so this long wait does not come into
          // play.
          waitingTime = 10000.0;
          Kill();
          return;
        }
      }
      
      // No unit matched, so check again in one second.
      waitingTime = 1.0;
    }

    protected override void OnKilled()
    {
      base.OnKilled();
      if (m_TaskTimer != null) m_TaskTimer.Kill();
    }
  }
}
