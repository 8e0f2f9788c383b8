/*
 * Keeps a timed, non-atomic command alive for DurationInSeconds of game time during the geometry
 * rendering phase, then kills it. It changes no geometry and keeps no per-run state, so
 * InitUserData returns null. While it runs, it is re-polled almost every tick when its unit is
 * visible or there is no unit, and every 0.1 to 0.2 seconds otherwise.
 */
using System;

using Common.Geom;
using Common.Helper;

using Common.Avatar;
using Common.CommandBase;
using Common.ODX;
using Common.RealTime;
using Common.World;

namespace Client.CommandRendering {
	[ODXDoc(
		Name = "Text Countdown",
		Tip = "Display a countdown."
	)]
	public class TCommandPlayTextCountdown : TCommandWithTimer<TKillable> {
		[ODX][ODXConstraintIsIntStrictlyPositive (Tip = "Start value.")]
		public int StartValueInSeconds;
		[ODX][ODXConstraintIsDoubleStrictlyPositive (Tip = "Total time.")]
		public double DurationInSeconds;

		public TCommandPlayTextCountdown ( ) {
			}

		public override bool IsAtomic {
			get {
				return false;
				}
			}

		public override double OnTimerReturnWaitingTime (bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer) {
			// Remaining game time: a run started at 10 with a duration of 3 has 1 second left at
			// game time 12.
			double timeNeeded = runtimeCmdWithTimer.StartGameTimeInSeconds + DurationInSeconds - contextGetter.World.Scheduler.GameTimeInSeconds;
			if (timeNeeded <= 0) {
				runtimeCmdWithTimer.Kill ();
				return WAIT_INFINITE;
				}

			if (contextGetter.Unit == null || contextGetter.Unit.UnitClientData.IsVisibleForPlayer (true)) {
				return 0.0001;
				}
			else {
				return Math.Min (0.1 + RandomDoubleBetweenZeroAndOne ( ) * 0.1, timeNeeded);
				}
			}

		public override TKillable InitUserData (IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer) {
			return null;
			}

		public override TSchedulerPhase SchedulerPhase (IContextGetter contextGetter) {
			return contextGetter.World.Scheduler.PhaseRenderingGeom;
			}

		public override TTimeInterval GetScheduleData () {
			return TTimeInterval.CreateInterval (DurationInSeconds, DurationInSeconds);
		}

		}
	}
