/*
 * Polls a TCondition on each timer run, using the TCommandWithTimer machinery, and ends as soon as
 * the condition is true. TTaskTimer calls OnTimerReturnWaitingTime, and the value returned decides
 * when it runs again. Killing the runtime command is what ends the wait for the parent.
 */
using Common.World;
using Common.ODX;
using Common.CommandScript;
using Common.CommandBase;
using Common.RealTime;
using Common.Unit;

namespace Common.CommandBase
{
	[ODXDoc(Name = "Wait until Condition", Tip = "Stops when a condition is TRUE.")]
	public class TCommandWaitUntilCondition : TCommandWithTimer<TKillable>
	{
		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Stop condition")]
		public TCondition Condition;

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		#region constructor
		public TCommandWaitUntilCondition()
		{
		}
		#endregion

		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		/// ////////////////////////////////////////////////////////////////////
		#region Command Base
		/// ////////////////////////////////////////////////////////////////////
		public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			// No per-run object is needed, so UserData stays null and OnKilled has nothing extra
			// to kill.
			return null;
		}

		/// ////////////////////////////////////////////////////////////////////
		public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			// Evaluated on the first call as well, so a condition that is already true ends the
			// command on the timer's first run.
			bool conditionValue = Condition.IsTrue(contextGetter);

			// it's the end !
			if (conditionValue)
			{
				// Killing ends the command for its parent, and WAIT_INFINITE stops TTaskTimer from
				// rescheduling. Otherwise WAIT_ONE_FRAME reschedules the check 0.0001 game seconds
				// later.
				runtimeCmdWithTimer.Kill();
				return WAIT_INFINITE; // we don't have to be called anymore !
			}
			return WAIT_ONE_FRAME;
		}

		/// ////////////////////////////////////////////////////////////////////
		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			// Checks run in the rendering/animation phase, not the AI phase.
			return contextGetter.World.Scheduler.PhaseRenderingAnim;
		}
		#endregion
	}
}
