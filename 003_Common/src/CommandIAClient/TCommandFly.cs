/*
 * Runs a flying move on the CDT scheduler phase. On the first tick it builds a Delaunay curve from
 * the unit's position to its destination, wraps the curve in a trajectory, sends that trajectory
 * out with SendAIRequest, and stores it on the unit. Each later tick samples the trajectory at the
 * current game time and moves the unit. For units that are visible and not slave-only, the
 * per-frame jump is capped. At the end of the trajectory the command requests a master-position
 * update and kills its own runtime. The interval between ticks depends on the unit's visibility
 * and on whether the game is multiplayer.
 */
using System;
using System.Collections.Generic;
using Common.Base;
using Common.Base;
using Common.CommandBase;
using Common.Delaunay;
using Common.Geom;
using Common.RealTime;
using Common.World;
using Common.ODX;
using Common.Helper;
using Common.Unit;
using Common.Generic;
using Common.CommandProtocol;

namespace Common.CommandIAClient
{
	public class TCommandFly : TCommandWithTimer<TKillable>
	{
		/// <summary>
		/// Only read when Target is null. If set, the destination comes from a TStateParamPosition,
		/// when the unit's state has one.
		/// </summary>
		public bool UseStateParamPosition;
		/// <summary>
		/// Created lazily on the first non-null assignment. Assigning null before that leaves it
		/// null, so Target then reads as null.
		/// </summary>
		private TKillableRef<TUnit> m_TargetRef;

		public TUnit Target {
			get {
				if (m_TargetRef == null) {
					return null;
				}
				return m_TargetRef.Get();
			}
			set {
				if (value != null && m_TargetRef == null) {
					m_TargetRef = new TKillableRef<TUnit>();
				}
				if (m_TargetRef != null) {
					m_TargetRef.Set(value);
				}
			}
		}
		
		/// <summary>
		/// With a target, the destination is the approach point that THelperImpact computes.
		/// Otherwise it is the state position, or the unit's own position, which makes a
		/// zero-length flight.
		/// </summary>
		private TVector2D DestinationOrTargetDestination(TUnit unit)
		{
			if (Target == null) {
				if (UseStateParamPosition) {
					if ((unit.State != null) && (unit.State.StateParam is TStateParamPosition)) {
						return ((unit.State.StateParam) as TStateParamPosition).Position;
					}
					else {
						return unit.Position2D;
					}
				}
				else {
					return unit.Position2D;
				}
			}
			return THelperImpact.GetApproachPoint(unit, Target);
		}
		
		public TCommandFly()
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

		/// <summary>
		/// Unknown means a minimum of 0 with an unbounded maximum, because the flight's length is
		/// not known in advance.
		/// </summary>
		public override TTimeInterval GetScheduleData()
		{
			return TTimeInterval.CreateUnknown();
		}

		/// <summary>
		/// For units that are visible and not slave-only, caps the move to maximumDistance =
		/// GameSpeed × mean frame duration × speed × 1.5. With speed 1, frame 0.02 and unit speed
		/// 10, that gives 0.3. If the trajectory's remaining length would need an average speed
		/// above 1.5 × unit speed, the cap is raised to match. For example, remaining 20, time 2
		/// and distance 20 give an average of 20, so the cap becomes 0.4.
		/// </summary>
		private void SetPositionAndOrientation(TUnit unit, TVector2D position2D, TVector2D orientation2D)
		{
			if (! unit.IsSlaveOnly && unit.UnitClientData.IsVisibleForPlayer(true)) {
				double unitSpeed = unit.UnitType.RetrieveSpeed(unit);
				double maximumDistance = unit.World.Scheduler.GameSpeed * unit.World.Scheduler.MeanCalculatorFrameDurationInSeconds.Mean() * unitSpeed * 1.5;
				double distance = THelperGeom.Distance2D(unit.Position2D, position2D);
				if (unit.Trajectory != null && unitSpeed > 0) {
					double remainingLength = unit.Trajectory.RemainingLength(unit.World.Scheduler.GameTimeInSeconds);
					double time = remainingLength / unitSpeed;
					double averageSpeed;
					if (time > 0) {
						averageSpeed = (remainingLength + distance) / time;
						if (averageSpeed > 1.5 * unitSpeed) {
							maximumDistance = unit.World.Scheduler.GameSpeed * unit.World.Scheduler.MeanCalculatorFrameDurationInSeconds.Mean() * averageSpeed;
						}
					}
				}
				if (distance >= maximumDistance) {
					TVector2D vector = position2D.Remove(unit.Position2D);
					vector = vector.Normalize();
					// The facing snaps to the travel direction only when the dot product of the
					// two is above 0.7, which is roughly within 45 degrees. Otherwise the sampled
					// orientation is kept.
					if (orientation2D.Multiply(vector) > 0.7) {
						orientation2D = vector;
					}
					vector = vector.Multiply(maximumDistance);
					position2D = unit.Position2D.Add(vector);
				}
			}
			unit.SetPositionOrientation(position2D, orientation2D);
		}
		
		public override TKillable InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			return new TKillable();
		}
		
		/// <summary>
		/// Samples the trajectory at the current game time. When the end is reached, it sends the
		/// final position as the master position, kills the runtime and returns WAIT_INFINITE, so
		/// no further ticks run.
		/// </summary>
		private double OnTimerReturnWaitingTime_SlaveMaster_CommonMoving(TUnit unit, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			if (unit.Trajectory != null) {
				TVector2D position2D, orientation2D;
				bool endOfTrajectory;
				unit.Trajectory.CalculatePosition(unit.World.Scheduler.GameTimeInSeconds, true, out position2D, out orientation2D, out endOfTrajectory);
				SetPositionAndOrientation(unit, position2D, orientation2D);
				if (endOfTrajectory) {
					TCommandSetMatrix cmdSetMatrix = new TCommandSetMatrix();
					cmdSetMatrix.UnitId = unit.Id;
					cmdSetMatrix.Position2D = unit.Position2D;
					cmdSetMatrix.SetMasterPosition2D = true;
					unit.UnitClientData.SendAIRequest(cmdSetMatrix);
					runtimeCmdWithTimer.Kill();
					return WAIT_INFINITE;
				}
			}
			return GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer);
		}
		
		public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			TUnit unit = contextGetter.Unit;
			if (isFirstTimer) {
				// The radius is scaled by the unit's Scale both for the curve and for the
				// trajectory. The trajectory is sent out before it is stored locally.
				TDelaunayCurve delaunayCurve = new TDelaunayCurve(unit.Position2D, DestinationOrTargetDestination(unit), unit.UnitType.RetrieveRadius() * unit.Scale);
				TTrajectory trajectory = new TTrajectory(delaunayCurve.End);
				trajectory.Init(delaunayCurve, unit.World.Scheduler.GameTimeInSeconds, unit.UnitType.RetrieveSpeed(unit), unit.Orientation2D, unit.UnitType.IsLightUnit(), unit.UnitType.RetrieveRadius() * unit.Scale);
				TCommandSetTrajectory cmdSetTrajectory = new TCommandSetTrajectory();
				cmdSetTrajectory.SetTrajectory = true;
				cmdSetTrajectory.UnitId = unit.Id;
				cmdSetTrajectory.Trajectory = trajectory.Save();
				unit.UnitClientData.SendAIRequest(cmdSetTrajectory);
				unit.Trajectory = trajectory;
			}
			return OnTimerReturnWaitingTime_SlaveMaster_CommonMoving(unit, runtimeCmdWithTimer);
		}
		
		/// <summary>
		/// A unit visible to the player ticks every frame. An invisible slave-master ticks every
		/// 0.1 to 0.15 in multiplayer and every frame otherwise. Any other unit ticks every 0.25 to
		/// 0.35, with random jitter so that units do not all tick together.
		/// </summary>
		private double GetWaitingTimeDependingOnVisibility(TUnit unit, TRuntimeCmdWithTimer<TKillable> runtimeCmdWithTimer)
		{
			double rez;
			if (unit.UnitClientData.IsVisibleForPlayer(true)) {
				rez = WAIT_ONE_FRAME;
			}
			else if (unit.IsSlaveMaster) {
				if (unit.World.IsMultiPlayer) {
					rez = 0.1 + RandomDoubleBetweenZeroAndOne() * 0.05;
				}
				else {
					rez = WAIT_ONE_FRAME;
				}
			}
			else {
				rez = 0.25 + RandomDoubleBetweenZeroAndOne() * 0.1;
			}
			return rez;
		}
		
		/// <summary>
		/// Clears the trajectory locally, then sends a single bundled request that clears it
		/// remotely, sets the master position to the current position, and kills the unit's first
		/// order when there is one.
		/// </summary>
		private void SendKillCurrentOrder(TUnit unit)
		{
			TCommandWithLocalVariable cmdWithLocalVariable = new TCommandWithLocalVariable();
			cmdWithLocalVariable.List = new TList<TCommandAtomic>();
			unit.Trajectory = null;
			TCommandSetTrajectory cmdSetTrajectory = new TCommandSetTrajectory();
			cmdSetTrajectory.SetTrajectory = true;
			cmdSetTrajectory.UnitId = unit.Id;
			cmdSetTrajectory.Trajectory = null;
			cmdWithLocalVariable.List.Add(cmdSetTrajectory);
			TCommandSetMatrix cmdSetMatrix = new TCommandSetMatrix();
			cmdSetMatrix.UnitId = unit.Id;
			cmdSetMatrix.Position2D = unit.Position2D;
			cmdSetMatrix.SetMasterPosition2D = true;
			cmdWithLocalVariable.List.Add(cmdSetMatrix);
			if (unit.FirstOrder != null) {
				TCommandKillOrder cmdKillOrder = new TCommandKillOrder();
				cmdKillOrder.UnitId = unit.Id;
				cmdKillOrder.OrderId = unit.FirstOrder.Id;
				cmdWithLocalVariable.List.Add(cmdKillOrder);
			}
			unit.UnitClientData.SendAIRequest(cmdWithLocalVariable);
		}
	}
}
