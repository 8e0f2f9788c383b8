/*
 * The runtime of TCommandWait. It schedules one TTaskWait for the wait's duration in the command's
 * phase and ends when that task ends, which it learns through a ref created with itself as
 * listener.
 */
using Common.RealTime;
using Common.World;

namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdWait : TRuntimeCmd, IOnKillableElementKilled
	{
		private TKillableRefWithEvent<TTaskWait> m_TaskRef;
		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdWait(TCommand command)
			: base(command)
		{
			m_TaskRef = new TKillableRefWithEvent<TTaskWait>(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		public override void Run(IContextGetter contextGetter)
		{
			TCommandWait commandWait = Command as TCommandWait;

			// The factor defaults to 1. When a multiplier exists, it is called with the running
			// unit. For example, NbSeconds 2 with a returned 1.5 gives a 3-second task.
			double nbSecconds = 1;

			if (commandWait.FuncMultiplicatorFromUnit != null)
				nbSecconds = commandWait.FuncMultiplicatorFromUnit(contextGetter.Unit);


			// The ref is set before task.Run so the task is watched from the start, and the task
			// runs at the current game time.
			TTaskWait task = new TTaskWait(commandWait.SchedulerPhase(contextGetter), commandWait.NbSeconds * nbSecconds);
			m_TaskRef.Set(task);
			task.Run(contextGetter.World.Scheduler.GameTimeInSeconds);
		}

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		#region IOnKillableElementKilled Members
		/// ////////////////////////////////////////////////////////////////////
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			// The end of the task ends this command, unless it was already killed.
			if (!Killed)
			{
				Kill();
			}
		}
		#endregion
	}
}
