/*
 * Fakes a projectile arc. InitUserData records the unit's position at start. Each timer call in
 * the geometry rendering phase measures progress between that start and the target of the unit's
 * first order, then lifts and scales the mobile so it is highest and at ScaleAtTop half-way. The
 * run never kills itself, and its duration is unknown.
 */
using Common.Geom;
using Common.Helper;

using Common.Avatar;
using Common.CommandBase;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.World;

namespace Client.CommandRendering {
	public class TCommandScaleForBellTrajectory_State : TKillable {

		public TVector2D StartPosition;
		}

	[ODXDoc(
		Name = "Bell trajectory",
		Tip = "Follow a Bell trajectory (only available on projectile movements)."
	)]
	public class TCommandScaleForBellTrajectory : TCommandWithTimer<TCommandScaleForBellTrajectory_State> {

		[ODX][ODXConstraintIsDoubleStrictlyPositive (Tip = "Scale of projectile when it is half-way to target.")]
		public double ScaleAtTop;

		[ODX][ODXConstraintIsDoubleBorne (Tip = "Percent vertical offset projectile when it is half-way to target.", Min = 0, Max = 100)]
		public double PercentOffsetAtTop;

		public TCommandScaleForBellTrajectory() {
			}

		public override TSchedulerPhase SchedulerPhase (IContextGetter contextGetter) {
			return contextGetter.World.Scheduler.PhaseRenderingGeom;
			}

		public override TTimeInterval GetScheduleData () {
			return TTimeInterval.CreateUnknown ( );
		}

		public override double OnTimerReturnWaitingTime (bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandScaleForBellTrajectory_State> runtimeCmdWithTimer) {
			if (contextGetter.Unit != null) {
				//targetPosition
				TVector2D targetPosition;
				if (contextGetter.Unit.FirstOrder is TOrderWithUnit) {
					if ((contextGetter.Unit.FirstOrder as TOrderWithUnit).UnitValue != null) {
						targetPosition = (contextGetter.Unit.FirstOrder as TOrderWithUnit).UnitValue.Position2D;
						}
					else {
						targetPosition = (contextGetter.Unit.FirstOrder as TOrderWithUnit).UnitPositionIfKilled;
						}
					}
				else if (contextGetter.Unit.FirstOrder is TOrderWithDestination) {
					targetPosition = (contextGetter.Unit.FirstOrder as TOrderWithDestination).Destination;
					}
				else {
					// Neither order kind applies, so the start position stands in as the target
					// and progress is measured on a path back to the start.
					targetPosition = runtimeCmdWithTimer.UserData.StartPosition;
					}

				//distance
				double distanceStartToCurrent = THelperGeom.Distance2D (runtimeCmdWithTimer.UserData.StartPosition, contextGetter.Unit.Position2D);
				double distanceCurrentToTarget = THelperGeom.Distance2D (targetPosition, contextGetter.Unit.Position2D);
				// Half of the travelled distance plus the remaining distance, which is the
				// mid-point of the current path length.
				double distanceStartToTarget = 0.5*(distanceStartToCurrent + distanceCurrentToTarget);
				// This is zero when the unit sits on both start and target; skipping avoids a
				// division by zero and leaves the matrix unchanged.
				if (distanceStartToTarget > 0) {
					// The parabola 1 - ((d1 - h) / h)^2 is 0 at start and target and 1 half-way:
					// with 30 travelled and 70 left, h is 50 and the result is 1 - 0.16 = 0.84, so
					// ScaleAtTop 1.5 gives scale 1.42.
					double top = (distanceStartToTarget*distanceStartToTarget - (distanceStartToCurrent-distanceStartToTarget) * (distanceStartToCurrent-distanceStartToTarget));
					double bottom = distanceStartToTarget*distanceStartToTarget;
					double percentFromTop=(top / bottom);

					//scale at current
					double toAdd = ( ScaleAtTop - 1 ) * percentFromTop;
					double scale = 1 + toAdd; 

					//offset
					double maxHeightInWorld = (distanceStartToCurrent+distanceCurrentToTarget) * PercentOffsetAtTop * 0.01 * percentFromTop;
					double percentOffsetAtStart = 4*PercentOffsetAtTop*0.01 - 8 * PercentOffsetAtTop*0.01 * distanceStartToCurrent / (distanceCurrentToTarget + distanceStartToCurrent);

					double angleInRadians = new TVector2D (1.0, percentOffsetAtStart).Angle ( );

					//add local shift
					TMatrix2D matrixLocalToWorld = contextGetter.Mobile.MatrixLocalToWorld;
					// Only rotation and scale are inverted, so the upward shift, given in world
					// space as negative Y, is expressed in the mobile's own frame.
					TMatrix2D matrixWorldToMobile = matrixLocalToWorld.ExtractRotateAndScale ( ).Inverse ( );

					TVector2D shiftInWorld = new TVector2D (0, -maxHeightInWorld);
					TVector2D shiftInMobile = matrixWorldToMobile.Multiply (shiftInWorld);

					// Replaces the whole local-to-parent matrix with a translation plus a uniform
					// scale.
					contextGetter.Mobile.MatrixLocalToParent = TMatrix2D.CreateTranslateScale (shiftInMobile, scale);
					}
				}

			// Unlike the other timed commands, there is no end time to cap the slow 0.1 to 0.2
			// second poll, and a missing unit also takes the slow path.
			if (contextGetter.Unit != null && contextGetter.Unit.UnitClientData.IsVisibleForPlayer (true)) {
				return 0.0001;
				}
			else {
				return 0.1 + RandomDoubleBetweenZeroAndOne ( ) * 0.1;
				}
			}

		public override TCommandScaleForBellTrajectory_State InitUserData (IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandScaleForBellTrajectory_State> runtimeCmdWithTimer) {
			TCommandScaleForBellTrajectory_State userData = new TCommandScaleForBellTrajectory_State ( );
			if (contextGetter.Unit != null) {
				userData.StartPosition = contextGetter.Unit.Position2D;
				}
			return userData;
			}
		}
	}
