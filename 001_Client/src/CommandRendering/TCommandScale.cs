/*
 * Scales the current mobile's local-to-parent matrix from a start X/Y scale to an end scale over
 * TimeLengthInSeconds, in the geometry rendering phase. A zero duration makes the command atomic,
 * and the end scale is applied once. Otherwise each timer call interpolates, and when time runs
 * out it snaps to the end scale and kills the run. The end scale comes from m_FuncGetEndScale when
 * that is set, otherwise from EndScaleX and EndScaleY.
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
		Name = "Scale",
		Tip = "Scale current Hook from it's parent."
	)]
	public class TCommandScale : TCommandWithTimer<TKillable> {
		[ODX][ODXConstraintIsDoubleStrictlyPositive (Tip = "Scale X at start.")]
		public double StartScaleX;
		[ODX][ODXConstraintIsDoubleStrictlyPositive (Tip = "Scale X at end.")]
		public double EndScaleX;
		[ODX][ODXConstraintIsDoubleStrictlyPositive (Tip = "Scale Y at start.")]
		public double StartScaleY;
		[ODX][ODXConstraintIsDoubleStrictlyPositive (Tip = "Scale Y at end.")]
		public double EndScaleY;
		[ODX][ODXConstraintIsDoublePositiveOrZero (Tip = "Time in seconds to change scale.")]
		public double TimeLengthInSeconds;

		/// <summary>
		/// When set, this replaces EndScaleX/EndScaleY in both paths and is called on every
		/// execution, so the end scale can change during a run.
		/// </summary>
		private Func<TVector2D> m_FuncGetEndScale;

		public TCommandScale () {
			}

		/// <summary>
		/// Start equals end and TimeLengthInSeconds stays 0, so the command is atomic and just sets
		/// this uniform scale.
		/// </summary>
		public TCommandScale (double scale) {
			StartScaleX = scale;
			EndScaleX = scale;
			StartScaleY = scale;
			EndScaleY = scale;
			}

		/// <summary>
		/// The start scales and the duration stay 0, so only the atomic path runs, using the
		/// delegate's result.
		/// </summary>
		public TCommandScale (Func<TVector2D> funcGetEndScale) {
			m_FuncGetEndScale = funcGetEndScale;
			}

		public override bool IsAtomic {
			get {
				return TimeLengthInSeconds == 0;
				}
			}

		public override void ExecuteAtomic (IContextGetter contextGetter) {
			TVector2D endScale;
			if (m_FuncGetEndScale != null) {
				endScale = m_FuncGetEndScale ();
				}
			else {
				endScale = new TVector2D (EndScaleX, EndScaleY);
				}

			contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetScale (endScale);
			}

		public override double OnTimerReturnWaitingTime (bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer) {
			TVector2D endScale;
			if (m_FuncGetEndScale != null) {
				endScale = m_FuncGetEndScale ();
				}
			else {
				endScale = new TVector2D (EndScaleX, EndScaleY);
				}

			double timeNeeded = runtimeCmdWithTimer.StartGameTimeInSeconds + TimeLengthInSeconds - contextGetter.World.Scheduler.GameTimeInSeconds;
			if (timeNeeded <= 0) {//inferior or equal to 0
				contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetScale (endScale);
				runtimeCmdWithTimer.Kill ();
				return WAIT_INFINITE;
				}

			// Start 1, end 2, length 1 and 0.25 seconds left give 2 + (1 - 2) * 0.25 = 1.75.
			double currentScaleX = endScale.X + (StartScaleX-endScale.X) * (timeNeeded / TimeLengthInSeconds);
			double currentScaleY = endScale.Y + (StartScaleY-endScale.Y) * (timeNeeded / TimeLengthInSeconds);
			contextGetter.Mobile.MatrixLocalToParent = contextGetter.Mobile.MatrixLocalToParent.SetScale (new TVector2D (currentScaleX, currentScaleY));
		
			// Polls every tick when the unit is visible or there is no unit; otherwise it waits
			// 0.1 to 0.2 seconds, never past the end time.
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
