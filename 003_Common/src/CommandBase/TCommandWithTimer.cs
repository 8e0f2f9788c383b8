/*
 * Base for commands that act repeatedly on a timer. Subclasses implement InitUserData and
 * OnTimerReturnWaitingTime. CreateRuntimeCmd is sealed, so every run goes through
 * TRuntimeCmdWithTimer, whose Run records the start time, creates the user data and then starts a
 * TTaskTimer. The timer calls OnTimerReturnWaitingTime on each run and reschedules by the seconds
 * returned. Killing the runtime command kills the timer, calls OnBeforeKill and then kills the
 * user data.
 */
using Common.RealTime;
using Common.World;


namespace Common.CommandBase
{
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public abstract class TCommandWithTimer<T> : TCommand where T : TKillable
	{
		/// <summary>
		/// A tiny positive delay: returning it reschedules the callback 0.0001 game seconds later.
		/// </summary>
		public const double WAIT_ONE_FRAME = 0.0001;
		/// <summary>
		/// Any returned value at or above this stops rescheduling, so the timer stays idle unless
		/// woken or killed.
		/// </summary>
		public static double WAIT_INFINITE = 100000000;

		/// ////////////////////////////////////////////////////////////////////
		public TCommandWithTimer()
		{
		}

		/// ////////////////////////////////////////////////////////////////////
		public abstract T InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<T> runtimeCmdWithTimer);

		/// ////////////////////////////////////////////////////////////////////
		public abstract double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<T> runtimeCmdWithTimer);

		/// ////////////////////////////////////////////////////////////////////
		public sealed override TRuntimeCmd CreateRuntimeCmd()
		{
			// Sealed so that subclasses cannot bypass the timer runtime.
			return new TRuntimeCmdWithTimer<T>(this);
		}

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		public override bool IsAtomic
		{
			// Never atomic, so containers always launch it through a runtime command.
			get { return false; }
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TTimeInterval GetScheduleData()
		{
			// How long it runs depends on what OnTimerReturnWaitingTime returns, so the interval
			// is unknown.
			return TTimeInterval.CreateUnknown(); // Can be Wait, can be not
		}

		/// ////////////////////////////////////////////////////////////////////
		public virtual void OnBeforeKill(TRuntimeCmdWithTimer<T> runtimeCmdWithTimer)
		{
		}

	}

	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	/// ********************************************************************
	public class TRuntimeCmdWithTimer<T> : TRuntimeCmd where T : TKillable
	{
		private TTaskTimer<T> m_TTaskTimer;
		/// <summary>
		/// The object returned by InitUserData, which may be null. It is killed together with this
		/// runtime command.
		/// </summary>
		private T m_UserData;
		/// <summary>
		/// Game time captured in Run, and also the time passed to the timer's first run.
		/// </summary>
		private double m_StartGameTimeInSeconds;

		public T UserData
		{
			get { return m_UserData; }
		}

		public double StartGameTimeInSeconds
		{
			get { return m_StartGameTimeInSeconds; }
		}

		/// ////////////////////////////////////////////////////////////////////
		public TRuntimeCmdWithTimer(TCommandWithTimer<T> command)
			: base(command)
		{
			m_UserData = null;
		}

		///** ////////////////////////////////////////////////////////////////////
		public override void Run(IContextGetter contextGetter)
		{
			TWorld world = contextGetter.World;
			// Read once, so the stored start time and the first timer run use the same value.
			m_StartGameTimeInSeconds = contextGetter.World.Scheduler.GameTimeInSeconds;

			// User data is created before the timer, so it already exists when
			// OnTimerReturnWaitingTime is first called.
			m_UserData = (Command as TCommandWithTimer<T>).InitUserData(contextGetter, this);
			m_TTaskTimer = new TTaskTimer<T>((Command as TCommandWithTimer<T>).SchedulerPhase(contextGetter), Command as TCommandWithTimer<T>, contextGetter, this);
			// TSuperTask.Run calls OnRun at once, so the first OnTimerReturnWaitingTime call, with
			// isFirstTimer true, happens inside this call, before Run returns.
			m_TTaskTimer.Run(m_StartGameTimeInSeconds);
		}

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		#region protected methods
		/// ////////////////////////////////////////////////////////////////////
		protected override void OnKilled()
		{
			// The timer is killed first so it cannot call back into the command during teardown.
			// The subclass hook then runs while the user data still exists, and base.OnKilled runs
			// last.
			if (!m_TTaskTimer.Killed)
			{
				m_TTaskTimer.Kill();
			}

			(Command as TCommandWithTimer<T>).OnBeforeKill(this);
			// Null when InitUserData returned nothing.
			if (m_UserData != null)
				m_UserData.Kill();

			base.OnKilled();
		}

		/// ////////////////////////////////////////////////////////////////////
		public override void WakeUp()
		{
			// Forwards to TTask.WakeUp, which sets the next run time to now and queues the timer
			// unless it is already in the run queue, so the callback runs early.
			m_TTaskTimer.WakeUp();

		}
		#endregion
	}
}
