/*
 * Rotates the current mobile's local-to-parent matrix from a start angle to an end angle over
 * TimeLengthInSeconds of game time, in the geometry rendering phase. With a zero duration the
 * command is atomic, and ExecuteAtomic sets EndAngleInDegrees at once. Otherwise InitUserData
 * picks a randomized end angle into a TCommandRotate_State once per run. Each timer call then
 * interpolates toward that angle, and when time is up it snaps to it and kills the run.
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
	/// <summary>
	/// Per-run state, so every timer call of one run aims at the same randomized end angle.
	/// </summary>
	public class TCommandRotate_State : TKillable {

		public double EndAngleInDegrees;
		}

	[ODXDoc(
		Name = "Rotate",
		Tip = "Rotate current Hook from it's parent."
	)]
	public class TCommandRotate : TCommandWithTimer<TCommandRotate_State> {
		[ODX][ODXConstraintIsDoubleBorne (Min = -1080, Max = 1080, Tip = "Angle in degrees at start (0 = transparent).")]
		public double StartAngleInDegrees;
		[ODX][ODXConstraintIsDoubleBorne (Min = -1080, Max = 1080, Tip = "Angle in degrees at end (0 = transparent).")]
		public double EndAngleInDegrees;
		[ODX][ODXConstraintIsDoubleBorne (Min = 0, Max = 1080, Tip = "Random on end angle in degrees.")]
		public double RandomEndAngleInDegrees;

		[ODX][ODXConstraintIsDoublePositiveOrZero (Tip = "Time to change Angle.")]
		public double TimeLengthInSeconds;

		public TCommandRotate () {
			}

		public override bool IsAtomic {
			get {
				return TimeLengthInSeconds == 0;
				}
			}

		public override void ExecuteAtomic (IContextGetter contextGetter) {
			contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetRotate (EndAngleInDegrees * Math.PI / 180);
			}

		public override double OnTimerReturnWaitingTime (bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandRotate_State> runtimeCmdWithTimer) {
			double timeNeeded = runtimeCmdWithTimer.StartGameTimeInSeconds + TimeLengthInSeconds - contextGetter.World.Scheduler.GameTimeInSeconds;
			if (timeNeeded <= 0) {//inferior or equal to 0
				contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetRotate (runtimeCmdWithTimer.UserData.EndAngleInDegrees * Math.PI / 180);
				runtimeCmdWithTimer.Kill ();
				return WAIT_INFINITE;
				}

			// A linear blend weighted by the remaining time: start 0, end 90, length 2 and 0.5
			// seconds left give 90 + (0 - 90) * 0.25 = 67.5 degrees, converted to radians below.
			double currentRotationInDegrees = runtimeCmdWithTimer.UserData.EndAngleInDegrees + (StartAngleInDegrees-runtimeCmdWithTimer.UserData.EndAngleInDegrees) * (timeNeeded / TimeLengthInSeconds);
			contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetRotate (currentRotationInDegrees * Math.PI / 180);

			if (contextGetter.Unit == null || contextGetter.Unit.UnitClientData.IsVisibleForPlayer (true)) {
				return 0.0001;
				}
			else {
				return Math.Min (0.1 + RandomDoubleBetweenZeroAndOne ( ) * 0.1, timeNeeded);
				}
			}

		public override TCommandRotate_State InitUserData (IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandRotate_State> runtimeCmdWithTimer) {
			// The configured end angle is shifted by RandomEndAngleInDegrees times the value from
			// RandomDoubleBetweenMinusOneAndOne, drawn once for the whole run.
			return new TCommandRotate_State ( ) {
				EndAngleInDegrees = EndAngleInDegrees + RandomDoubleBetweenMinusOneAndOne ( ) * RandomEndAngleInDegrees,
			};
			}

		public override TSchedulerPhase SchedulerPhase (IContextGetter contextGetter) {
			return contextGetter.World.Scheduler.PhaseRenderingGeom;
			}

		public override TTimeInterval GetScheduleData () {
			return TTimeInterval.CreateInterval (TimeLengthInSeconds, TimeLengthInSeconds);
		}

		}
	}
