/*
 * Moves the current mobile's local-to-parent translation from StartTranslate to EndTranslate over
 * TimeLengthInSeconds, in the geometry rendering phase. A zero duration makes the command atomic,
 * and it sets EndTranslate once. Otherwise each timer call interpolates, and when time is up it
 * snaps to EndTranslate and kills the run.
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
		Name = "Translate",
		Tip = "Translate current Hook from it's parent."
	)]
	public class TCommandTranslate : TCommandWithTimer<TKillable> {
		[ODX][ODXConstraintIsVector2D (Tip = "Translate at start.")]
		public TVector2D StartTranslate;
		[ODX][ODXConstraintIsVector2D (Tip = "Translate at end.")]
		public TVector2D EndTranslate;
		[ODX][ODXConstraintIsDoublePositiveOrZero (Tip = "Time in seconds to translate.")]
		public double TimeLengthInSeconds;

		public TCommandTranslate () {
			}

		/// <summary>
		/// Start equals end and the duration stays 0, so the command is atomic and just sets this
		/// offset.
		/// </summary>
		public TCommandTranslate (TVector2D translate) {
			StartTranslate = translate;
			EndTranslate = translate;
			}

		public override bool IsAtomic {
			get {
				return TimeLengthInSeconds == 0;
				}
			}

		public override void ExecuteAtomic (IContextGetter contextGetter) {
			contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetTranslate (EndTranslate);
			}

		public override double OnTimerReturnWaitingTime (bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer) {
			double timeNeeded = runtimeCmdWithTimer.StartGameTimeInSeconds + TimeLengthInSeconds - contextGetter.World.Scheduler.GameTimeInSeconds;
			if (timeNeeded <= 0) {//inferior or equal to 0
				contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetTranslate (EndTranslate);
				runtimeCmdWithTimer.Kill ();
				return WAIT_INFINITE;
				}

			TVector2D currentTranslate;
			// Start (0,0), end (10,-20), length 2 and 0.5 seconds left give a factor of 0.25 and
			// the offset (7.5, -15).
			currentTranslate.X = EndTranslate.X + (StartTranslate.X - EndTranslate.X) * (timeNeeded / TimeLengthInSeconds);
			currentTranslate.Y = EndTranslate.Y + (StartTranslate.Y - EndTranslate.Y) * (timeNeeded / TimeLengthInSeconds);
			contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetTranslate (currentTranslate);

			// Re-runs almost every tick when the unit is visible or there is no unit; otherwise it
			// waits 0.1 to 0.2 seconds, capped at the remaining time so the end is not overshot.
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
			return TTimeInterval.CreateInterval (TimeLengthInSeconds, TimeLengthInSeconds);
		}

		}
	}
