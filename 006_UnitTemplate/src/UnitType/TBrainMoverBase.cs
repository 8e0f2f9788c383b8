/*
 * Shared helpers for mover brains that turn a goal into a state type plus parameter. Each helper
 * returns the rooted state with a null parameter whenever the unit is rooted. Derived brains call
 * KillMoveOrder_IFN first to drop reached move orders, use CalculateAlarmDistance to size alarm
 * point searches, and finish with one of the LaunchThink helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Unit;
using Common.Geom;
using Common.Helper;

namespace UnitTemplate.UnitType
{
  /// <summary>
  /// Base for the brain of a attacker.
  /// </summary>
  public abstract class TBrainMoverBase : TBrain
  {
    #region Public Methods
    /// <summary>
    /// Default Constructor
    /// </summary>
    public TBrainMoverBase()
    {
    }
    #endregion
    #region Protected Methods
    /// <summary>
    /// Kill the move order if the unit is within retrieveRadius from his goal.
    /// </summary>
    protected void KillMoveOrder_IFN(TUnit unit)
    {
      if (unit.FirstOrder != null)
      {
        // Only the two move-with-destination order types are checked; other orders are never
        // killed here.
        if (unit.FirstOrder.OrderType == TAIConst.OrderMoveAndAttackWithDestination
          || unit.FirstOrder.OrderType == TAIConst.OrderMoveWithDestination)
        {
          double distance = THelperGeom.Distance2D((unit.FirstOrder as TOrderWithDestination).Destination, unit.Position2D);

          // With RetrieveRadius 1.5 and Scale 2 the radius is 3.0, so a unit 2.9 from its
          // destination has its order killed.
          if (distance < unit.UnitType.RetrieveRadius() * unit.Scale)
          {
            unit.FirstOrder.Kill();
          }
        }
      }
    }

    /// <summary>
    /// Launch state to do nothing
    /// </summary>
    protected TStateType LaunchThinkNothing(TUnit unit, TStateType stateDoNothing, TStateType stateTypeRooted, out TStateParam stateParam)
    {
      stateParam = null;
      if (THelperRootMez.IsRooted(unit))
      {
        return stateTypeRooted;
      }
      return stateDoNothing;
    }
    /// <summary>
    /// Launch state go to and do something.
    /// </summary>
    protected TStateType LaunchThinkGoTo(TUnit unit, TVector2D destination,
      TStateType stateTypeMove, TStateType stateTypeRooted,
      out TStateParam stateParam)
    {
      if (THelperRootMez.IsRooted(unit))
      {
        stateParam = null;
        return stateTypeRooted;
      }

      stateParam = new TStateParamPosition(destination);
      return stateTypeMove;
    }
    /// <summary>
    /// Launch state go to and do something.
    /// </summary>
    protected TStateType LaunchThinkGoTo(TUnit unit, TUnit target,
      TStateType stateTypeMove, TStateType stateTypeRooted,
      out TStateParam stateParam)
    {
      if (THelperRootMez.IsRooted(unit))
      {
        stateParam = null;
        return stateTypeRooted;
      }

      stateParam = new TStateParamUnit(target);
      return stateTypeMove;
    }
    /// <summary>
    /// Launch State Flee from the target
    /// </summary>
    protected TStateType LaunchThinkFleeFrom(TUnit unit, TUnit target,
      TStateType stateTypeMove, TStateType stateTypeRooted,
      out TStateParam stateParam)
    {
      if (THelperRootMez.IsRooted(unit))
      {
        stateParam = null;
        return stateTypeRooted;
      }

      // The destination is 2 units straight away from the target, then clamped into the world
      // bounding box. If both units share a position, the direction comes from
      // NormalizeOrSetToDefault's fallback.
      TVector2D diffrence = (unit.Position2D.Remove(target.Position2D));
      TVector2D direction = diffrence.NormalizeOrSetToDefault();
      TVector2D destination = unit.Position2D.Add(direction.Multiply(2.0));
      destination = unit.World.GetBoundingBox().SetInside(destination);
      stateParam = new TStateParamPosition(destination);
      return stateTypeMove;
    }
    /// <summary>
    /// Launch State Follow target_IFN
    /// </summary>
    protected TStateType LaunchThinkNothingOrFollowUnit(TUnit unit, TUnit targetToFollowOrNull,
      TStateType stateDoNothing, TStateType stateTypeMove, TStateType stateTypeRooted,
      out TStateParam stateParam)
    {
      stateParam = null;
      if (THelperRootMez.IsRooted(unit))
      {
        return stateTypeRooted;
      }

      // With no unit to follow, or within 2.0 of it, the unit idles; being rooted was already
      // handled above.
      if (targetToFollowOrNull == null || 2.0 > THelperGeom.Distance2D(unit.Position2D, targetToFollowOrNull.Position2D))
      {
        return LaunchThinkNothing(unit, stateDoNothing, stateTypeRooted, out stateParam);
      }

      return LaunchThinkGoTo(unit, targetToFollowOrNull, stateTypeMove, stateTypeRooted, out stateParam);
    }

    /// <summary>
    /// Calculate the distance to get an POI.
    /// </summary>
    /// <returns>The distance to check In TAlarmPointLayer or
    /// TDangerZoneLayer</returns>
    protected double CalculateAlarmDistance(TUnit unit, double reactionRadius)
    {
      double value = unit.World.Tuning.AlarmDistance;
      // Outside a marked danger zone, the search stays within both the tuned alarm distance and
      // the reaction radius. Inside one it widens to at least reactionRadius + 5, or at least
      // twice the radius when the unit is hurt. For example, AlarmDistance 8 and radius 10 give 8
      // when unmarked, 15 when marked at full PV, and 20 when marked and injured.
      if (! unit.People.DangerZoneGIS.IsMarked(unit.Position2D,
        unit.World.Scheduler.GameTimeInSeconds))
      {
        value = Math.Min(unit.World.Tuning.AlarmDistance, reactionRadius);
      }
      else if (THelperPV.GetPV(unit) < THelperPV.GetPVMax(unit))
      {
        value = Math.Max(unit.World.Tuning.AlarmDistance,
          Math.Max(2.0 * reactionRadius, reactionRadius + 5.0));
      }
      else
      {
        value = Math.Max(unit.World.Tuning.AlarmDistance,
          reactionRadius + 5.0);
      }

      return value;
    }
    #endregion
  }
}
