namespace Common.RealTime
{
	/// <summary>
	/// A SuperTask is a next generation task.
	/// We are using TSuperTask, a light version.
	/// So a Task is an element of a list of TSuperTask
	/// The SuperTask is only containing a NextRunTime and IsKilled.
	/// A SuperTask is able to be in only one TaskList at a time. IsInTaskList
	/// The Scheduler make use of the information 'NextRunTime' in order to
	/// do task during the AI Phase, has Task.Run(p_CurrentGameTimeInSeconds)
	/// </summary>
	public class TSuperTask : TKillable
	{
		/// Used to be sure that OnRun has called TTask.Run
		private bool m_Called;

		/// <summary>
		/// Set by the scheduler; WakeUp uses it to avoid queueing twice.
		/// </summary>
		internal bool IsInRunQueue;
		protected double m_NextRunTime;
		internal TSuperTask Next;
		/// <summary>
		/// Absolute game time in seconds of the next run.
		/// </summary>
		public double NextRunTime { get { return m_NextRunTime; } }

		/// ////////////////////////////////////////////////////////////////////
		public TSuperTask()
		{
			Next = null;
			IsInRunQueue = false;
		}

		/// ////////////////////////////////////////////////////////////////////
		public void Run(double currentGameTimeInSeconds)
		{
			// Reset on each run so the base OnRun can mark that it was called.
			m_Called = false;
			OnRun(currentGameTimeInSeconds);
		}

		/// ////////////////////////////////////////////////////////////////////
		protected virtual void OnRun(double currentGameTimeInSeconds)
		{
			m_Called = true;
		}

		/// ////////////////////////////////////////////////////////////////////
		public void WakeUp(double currentGameTimeInSeconds)
		{
			// Only moves the run time; TTask.WakeUp handles queueing.
			m_NextRunTime = currentGameTimeInSeconds;
		}
	}
}
