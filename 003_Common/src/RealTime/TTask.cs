namespace Common.RealTime
{    
	/// <summary>
	/// A super task can be a task.
	/// We had to say in which phase the task had to be launch (AI pĥase, Animation Phase, RenderObject Phase)
	/// Phase are made in order to allow .NET Multi Core Parallel calculation. (SuperParallele)
	/// </summary>
	public class TTask : TSuperTask
	{
		private TSchedulerPhase m_SchedulerPhase;

		public TSchedulerPhase SchedulerPhase { get { return m_SchedulerPhase; } }

		/// ////////////////////////////////////////////////////////////////////
		public TTask(TSchedulerPhase schedulerPhase)
		{
			m_SchedulerPhase = schedulerPhase;
		}

		/// ////////////////////////////////////////////////////////////////////
		protected void WaitZero()
		{
			// Queued to run in the current pass of the phase, with no delay.
			m_SchedulerPhase.AddTaskNow(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		protected void Wait(double nbSeconds)
		{
			// An absolute time, for example 10.0 plus 0.5 gives 10.5.
			m_NextRunTime = m_SchedulerPhase.Scheduler.GameTimeInSeconds + nbSeconds;
			m_SchedulerPhase.AddTaskLater(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		public virtual string GetDebugInfo()
		{
			return GetType().Name;
		}

		/// ////////////////////////////////////////////////////////////////////
		/// Be calle to be run as soon as possible.
		/// So will be called in the next Scheduler Iteration.
		/// or right here if we are in the good phase already
		public void WakeUp()
		{
			WakeUp(m_SchedulerPhase.Scheduler.GameTimeInSeconds);
			// A task already in the run queue is left alone, so it is not added twice.
			if (!IsInRunQueue)
				m_SchedulerPhase.AddTaskToWakeUp(this);
		}
		
	}
}
