/*
 * Runs on the AI scheduler phase and slowly pulls a unit onto its MasterPosition when the two
 * drift apart. While the unit is in place, has a zero master position, or is listed as currently
 * moving, the timer only polls every 0.4 to 0.6 of game time and clears its start marker. Once a
 * mismatch appears, the start time is recorded, and after more than one second of game time the
 * unit steps 0.1 toward the master position each frame until it arrives.
 */
using System;
using System.Collections.Generic;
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
	public class TCommandAdjustPositionToMasterPosition_State : TKillable
	{
		/// <summary>
		/// Zero means no mismatch is being timed. Otherwise it holds the scheduler time at which
		/// the mismatch was first seen.
		/// </summary>
		public double GameTimeStartTrying;
	}
	public class TCommandAdjustPositionToMasterPosition : TCommandWithTimer<TCommandAdjustPositionToMasterPosition_State>
	{
		
		public TCommandAdjustPositionToMasterPosition()
		{
		}
		
		public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
		{
			return contextGetter.World.Scheduler.PhaseAI;
		}
		
		public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandAdjustPositionToMasterPosition_State> runtimeCmdWithTimer)
		{
			TUnit unit = contextGetter.Unit;
			// Being within 0.1 of the master position counts as in place. A zero MasterPosition
			// also stops any correction.
			if ((unit.UnitClientData.MasterPosition.IsZero()) || unit.Position2D.IsClose(unit.UnitClientData.MasterPosition, 0.1)) {
				runtimeCmdWithTimer.UserData.GameTimeStartTrying = 0;
				return 0.4 + RandomDoubleBetweenZeroAndOne() * 0.2;
			}
			else if (contextGetter.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico.ContainsKey(unit)) {
				runtimeCmdWithTimer.UserData.GameTimeStartTrying = 0;
				return 0.4 + RandomDoubleBetweenZeroAndOne() * 0.2;
			}
			else {
				// The first frame of a mismatch only records the time. Correction begins once more
				// than one second of game time has passed.
				if (runtimeCmdWithTimer.UserData.GameTimeStartTrying == 0) {
					runtimeCmdWithTimer.UserData.GameTimeStartTrying = unit.World.Scheduler.GameTimeInSeconds;
				}
				else if (runtimeCmdWithTimer.UserData.GameTimeStartTrying + 1 < unit.World.Scheduler.GameTimeInSeconds) {
					double distance = THelperGeom.Distance2D(unit.Position2D, unit.UnitClientData.MasterPosition);
					double step = 0.1;
					TVector2D orientation2D = (unit.UnitClientData.MasterPosition.Remove(unit.Position2D)).NormalizeOrSetToDefault();
					// For example, from a distance of 0.35 the unit steps to 0.25, then 0.15, then
					// 0.05, and snaps onto the master position on the next frame.
					if (distance <= step) {
						unit.SetPositionOrientation(unit.UnitClientData.MasterPosition, orientation2D);
					}
					else {
						TVector2D vector = (unit.UnitClientData.MasterPosition.Remove(unit.Position2D)).Normalize().Multiply(step);
						unit.SetPositionOrientation(unit.Position2D.Add(vector), orientation2D);
					}
				}
				// While a mismatch persists, the timer fires every frame so that each 0.1 step is
				// applied promptly.
				return WAIT_ONE_FRAME;
			}
		}
		
		public override TCommandAdjustPositionToMasterPosition_State InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandAdjustPositionToMasterPosition_State> runtimeCmdWithTimer)
		{
			return new TCommandAdjustPositionToMasterPosition_State();
		}
	}
}
