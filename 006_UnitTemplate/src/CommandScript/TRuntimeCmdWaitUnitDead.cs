/*
 * Runtime side of the dead-unit detector. Run records the game time and starts an AI-phase timer;
 * each tick rebuilds the group from the command's selecter. The wait ends when the group is empty.
 * With DoItImmediately that can happen on any tick; otherwise only after the first tick and once
 * more than two seconds of game time have passed. Otherwise it polls every second.
 */
using Common.CommandBase;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.World;


namespace UnitTemplate.CommandScript
{
  public class TRuntimeCmdWaitUnitDead : TRuntimeCmd, IOnTimer
  {
    TTaskTimer m_TaskTimer;
    
    TWorld m_World;

    /// <summary>
    /// Delays the empty-group test. A start at 100.0 lets an empty group end the wait only once
    /// game time passes 102.0.
    /// </summary>
    double m_StartGameTime;
    
    public TRuntimeCmdWaitUnitDead(TCommand command):base(command)
    {
    }
        
    public override void Run(IContextGetter contextGetter)
    {
      m_World = contextGetter.World;
      m_StartGameTime = contextGetter.World.Scheduler.GameTimeInSeconds;
      m_TaskTimer = new TTaskTimer(m_World.Scheduler.PhaseAI, this);
      m_TaskTimer.Run(contextGetter.World.Scheduler.GameTimeInSeconds);
    }
    
    public void OnTimer(bool isFirstTimer, out double waitingTime)
    {
      TCommandWaitUnitDead cmd = (TCommandWaitUnitDead)Command;
      
      // The group is fetched on every tick, so units that die or leave it are noticed.
      TGroup group = cmd.UnitListSelecter.GetGroup(m_World);
      if (cmd.DoItImmediately && group.UnitList.Count == 0)
      {
        waitingTime = 10000.0;
        Kill();
        return;
      }
      else if (isFirstTimer == false && m_StartGameTime + 2.0 < m_World.Scheduler.GameTimeInSeconds && group.UnitList.Count == 0)
      {
        waitingTime = 10000.0;
        Kill();
        return;
      }
      
      waitingTime = 1.0;
    }

    protected override void OnKilled()
    {
      base.OnKilled();
      if (m_TaskTimer != null) m_TaskTimer.Kill();
    }
  }
}
