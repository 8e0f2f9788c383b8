/*
 * Moves a unit along the trajectory it already holds, on the CDT scheduler phase. Each tick
 * samples the position and orientation at the current game time and applies them as they are, with
 * no distance cap. Reaching the end of the trajectory does not stop the command, and with no
 * trajectory it only waits. No per-run state exists, since InitUserData returns null. A unit
 * visible to the player ticks every frame, and any other unit every 0.25 to 0.35.
 */
using Common.CommandBase;
using Common.Delaunay;
using Common.RealTime;
using Common.World;
using Common.ODX;
using Common.Helper;
using Common.Geom;
using Common.Unit;
using Common.Generic;

namespace Common.CommandIAClient
{
	public class TCommandFollowPath : TCommandWithTimer<TKillable>
	{
		public TCommandFollowPath()
		{
		}
		
		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return contextGetter.World.Scheduler.PhaseCDT;
		}

		public override bool IsAtomic {
			get {
				return false;
			}
		}

		public override TTimeInterval GetScheduleData()
		{
			return TTimeInterval.CreateUnknown();
		}

		private void SetPositionAndOrientation(TUnit unit, TVector2D position2D, TVector2D orientation2D)
		{
			unit.SetPositionOrientation(position2D, orientation2D);
		}
		
		public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			return null;
		}
		
		public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			TUnit unit = contextGetter.Unit;
			if (unit.Trajectory != null) {
				TVector2D position2D, orientation2D;
				bool endOfTrajectory;
				unit.Trajectory.CalculatePosition(unit.World.Scheduler.GameTimeInSeconds, true, out position2D, out orientation2D, out endOfTrajectory);
				SetPositionAndOrientation(unit, position2D, orientation2D);
			}
			return GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer);
		}
		
		private double GetWaitingTimeDependingOnVisibility(TUnit unit, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			double rez;
			if (unit.UnitClientData.IsVisibleForPlayer(true)) {
				rez = WAIT_ONE_FRAME;
			}
			else {
				rez = 0.25 + RandomDoubleBetweenZeroAndOne() * 0.1;
			}
			return rez;
		}
	}
}
