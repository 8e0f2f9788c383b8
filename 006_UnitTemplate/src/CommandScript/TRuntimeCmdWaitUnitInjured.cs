/*
 * Runtime side of the injured-unit detector. Run starts an AI-phase timer. From the second tick
 * on, OnTimer averages the life percentage over the group's units that have life points. The wait
 * ends when that average drops below LimitLifePercent, when the group is empty, or when no unit
 * has life points; otherwise it polls again after 0.2 seconds.
 */
using Common.CommandBase;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.Helper;
using Common.World;


namespace UnitTemplate.CommandScript
{
  public class TRuntimeCmdWaitUnitInjured : TRuntimeCmd, IOnTimer
  {
    TTaskTimer m_TaskTimer;
    
    TWorld m_World;
    
    public TRuntimeCmdWaitUnitInjured(TCommand command):base(command)
    {
    }
        
    public override void Run(IContextGetter contextGetter)
    {
      m_World = contextGetter.World;
      m_TaskTimer = new TTaskTimer(m_World.Scheduler.PhaseAI, this);
      m_TaskTimer.Run(contextGetter.World.Scheduler.GameTimeInSeconds);
    }
    
    public void OnTimer(bool isFirstTimer, out double waitingTime)
    {
      TCommandWaitUnitInjured cmd = (TCommandWaitUnitInjured)Command;
      
      TGroup group = cmd.UnitListSelecter.GetGroup(m_World);
      // The first tick only schedules the next one, so checks begin on the second call.
      if (isFirstTimer == false)
      {
        if(group.UnitList.Count == 0)
        {
          waitingTime = 10000.0;
          Kill();
          return;
        }
        
        double sum = 0.0;
        int n = 0;
        // Units without life points are left out of both the sum and the count. Two units at 50 of
        // 100 and 10 of 100 give (50 + 10) / 2 = 30, which ends the wait when the limit is 40.
        foreach (TUnit unit in group.UnitList)
        {
          if (THelperPV.HasPV(unit) == true)
          {
            sum = sum + 100.0 * THelperPV.GetPV(unit) / THelperPV.GetPVMax(unit);
            n ++;
          }
        }
        
        if (n > 0)
        {
          double average = sum / n;
          if (average < cmd.LimitLifePercent)
          {
            waitingTime = 10000.0;
            Kill();
            return;
          }
        }
        else
        {
          // A group with no measurable unit also ends the wait.
          waitingTime = 10000.0;
          Kill();
          return;
        }
      }
      
      // Not done yet; check again in 0.2 seconds.
      waitingTime = 0.2;
    }

    protected override void OnKilled()
    {
      base.OnKilled();
      if (m_TaskTimer != null) m_TaskTimer.Kill();
    }
  }
}
