/*
 * The scheduled task behind TRuntimeCmdWithTimer. Each run calls the command's
 * OnTimerReturnWaitingTime, timed with TPerf under the command's type name, then reschedules
 * itself by the seconds returned through TTask.Wait, unless it was killed or the value reached
 * WAIT_INFINITE.
 */
using System;

using Common.RealTime;
using Common.World;
using Common.Geom;
using Common.Unit;

namespace Common.CommandBase
{
	internal class TTaskTimer<T> : TTask where T : TKillable
	{
		private TCommandWithTimer<T> m_CommandWithTimer;
		private bool m_IsFirstTimerDone = false;
		private IContextGetter m_ContextGetter;
		private TRuntimeCmdWithTimer<T> m_RuntimeCmdWithTimer;

		/// ////////////////////////////////////////////////////////////////////
		internal TTaskTimer(TSchedulerPhase schedulerPhase, TCommandWithTimer<T> commandWithTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<T> runtimeCmd)
			: base(schedulerPhase)
		{
			// Debug builds check that the context is alive when the timer is created.
			System.Diagnostics.Debug.Assert(!contextGetter.Killed);
			m_CommandWithTimer = commandWithTimer;
			m_IsFirstTimerDone = false;
			m_ContextGetter = contextGetter;
			m_RuntimeCmdWithTimer = runtimeCmd;
		}

		/// ////////////////////////////////////////////////////////////////////
		protected override void OnRun(double currentGameTimeInSeconds)
		{
			// base.OnRun sets the flag that TSuperTask uses to confirm that OnRun reached the
			// base.
			base.OnRun(currentGameTimeInSeconds);

			TPerf.Start(m_CommandWithTimer.GetType().Name);
			double p_TimeInGameSecondsOrInfinityIfFinished = m_CommandWithTimer.OnTimerReturnWaitingTime(!m_IsFirstTimerDone, m_ContextGetter, m_RuntimeCmdWithTimer);
			TPerf.Stop(m_CommandWithTimer.GetType().Name);
			// Only the first call gets isFirstTimer true; every later call passes false.
			m_IsFirstTimerDone = true;

			// If the callback killed the runtime command, that command's OnKilled killed this
			// timer, so Killed stops the reschedule. A return of 0.5 at game time 10 reschedules
			// the timer at 10.5.
			if (!Killed && p_TimeInGameSecondsOrInfinityIfFinished < TCommandWithTimer<T>.WAIT_INFINITE)
			{
				Wait(p_TimeInGameSecondsOrInfinityIfFinished);
			}
		}

		/// ////////////////////////////////////////////////////////////////////
		public override string GetDebugInfo()
		{
			// Debug text lists the task type, the command type and the context's own debug info,
			// one per line.
			string log = base.GetDebugInfo();
			log += Environment.NewLine + m_CommandWithTimer.GetType().Name;
			log += Environment.NewLine + Helper.THelperContextGetter.GetDebugInfo(m_ContextGetter);

			return log;
		}
	}
}
