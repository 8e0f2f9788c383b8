/*
 * A command that, when run, schedules a zero-second TTaskWait in the AI phase and finishes when
 * that task ends, so its caller resumes from a task run rather than inside the same call.
 * TCommandWaitPhaseAI supplies the phase and its schedule data. TRuntimeCmdWaitPhaseAI holds the
 * task through a ref created with itself as listener, and kills itself from that callback.
 */
using Common.RealTime;
using Common.Interface;
using Common.World;

namespace Common.CommandBase
{
	public class TCommandWaitPhaseAI : TCommand
	{

		/// ////////////////////////////////////////////////////////////////////
		public TCommandWaitPhaseAI()
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TRuntimeCmd CreateRuntimeCmd()
		{
			return new TRuntimeCmdWaitPhaseAI(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return contextGetter.World.Scheduler.PhaseAI;
		}

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		public override bool IsAtomic
		{
			// Never atomic, so sequences and parallels always create the runtime command rather
			// than running it inline.
			get { return false; }
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TTimeInterval GetScheduleData()
		{
			// Reported as a zero-length interval, matching the 0 seconds given to the task.
			return TTimeInterval.CreateInterval(0, 0);
		}

		/// ////////////////////////////////////////////////////////////////////

	}

	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdWaitPhaseAI : TRuntimeCmd, IOnKillableElementKilled
	{
		private TKillableRefWithEvent<TTaskWait> m_TaskRef;

		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdWaitPhaseAI(TCommand command)
			: base(command)
		{
			m_TaskRef = new TKillableRefWithEvent<TTaskWait>(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		public override void Run(IContextGetter contextGetter)
		{

			// The phase comes from the command, so the task lands in the AI phase. The ref is set
			// before task.Run, so the task is already watched when it is scheduled.
			TTaskWait task = new TTaskWait((Command as TCommandWaitPhaseAI).SchedulerPhase(contextGetter), 0);
			m_TaskRef.Set(task);
			task.Run(contextGetter.World.Scheduler.GameTimeInSeconds);
		}

		#region IOnKillableElementKilled Members

		/// ////////////////////////////////////////////////////////////////////
		public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
		{
			// The Killed check avoids a second Kill if a parent already ended this command.
			if (!Killed)
			{
				Kill();
			}
		}
		#endregion
	}
}
