/*
 * Moves a client-side unit along a path. A unit with IsSlaveMaster runs a state machine (Nothing,
 * Searching, Moving, MovingAndSearching, Paused) whose data lives in a per-run
 * TCommandSearchAndFollowPath_State. Other units only sample their current trajectory. Searches
 * are queued in the world's SearchPathManager, which is passed that state object; the Searching
 * handler then polls its IsDone and FoundCurve fields, and the master handler locks the object
 * while it works. Accepted curves become trajectories that are set locally and sent as AI
 * requests. Blocking leads to a pause, a local hexagonal patch or a fresh search, and every timer
 * call returns the delay before the next call.
 */
using Common.Generic;
using Common.Unit;
using Common.Geom;
using Common.World;
using Common.Helper;
namespace Common.CommandIAClient
{
  public class TCommandSearchAndFollowPath : Common.CommandBase.TCommandWithTimer<TCommandSearchAndFollowPath_State>
  {
    /// <summary>
    /// Stays null until a non-null Target is first assigned; after that, Target reads through
    /// Get().
    /// </summary>
    private TKillableRef<Common.Unit.TUnit> m_TargetRef;//May be null
    public Common.Unit.TUnit Target
    {
      get
      {
        if (m_TargetRef == null)
        {
          return null;
        }
        return m_TargetRef.Get();
      }
      // Assigning null before any target was set leaves m_TargetRef null; assigning null later
      // passes null to Set.
      set
      {
        if (value != null && m_TargetRef == null)
        {
          m_TargetRef = new TKillableRef<Common.Unit.TUnit>();
        }
        if (m_TargetRef != null)
        {
          m_TargetRef.Set(value);
        }
      }
    }

    /// <summary>
    /// Only used when there is no Target: the goal then comes from the unit's state parameter when
    /// that is a TStateParamPosition.
    /// </summary>
    public bool UseStateParamPosition = false;
    /// <summary>
    /// Base search radius; LaunchNewSearch adds two search steps to it.
    /// </summary>
    public double InitLimitRadius = 0.0;
    /// <summary>
    /// Goal resolution order: the approach point toward Target if there is one, else the
    /// state-parameter position if allowed and present, else the unit's own position, which makes
    /// the goal the spot the unit already occupies.
    /// </summary>
    private Common.Geom.TVector2D DestinationOrTargetDestination(Common.Unit.TUnit unit)
    {
      if (Target == null)
      {
        if (UseStateParamPosition)
        {
          if (unit.State != null && unit.State.StateParam is Common.Unit.TStateParamPosition)
          {
            return ((unit.State.StateParam as Common.Unit.TStateParamPosition).Position);
          }
          return unit.Position2D;
        }
        return unit.Position2D;
      }
      return Common.Helper.THelperImpact.GetApproachPoint(unit, Target);
    }


    /// <summary>
    /// Compared squared against squared distances in HasEnemyToShootAndCanShootAtIt; at 0 only an
    /// enemy at exactly the unit's position would qualify.
    /// </summary>
    public double ShootRadius = 0.0;

    public TCommandSearchAndFollowPath()
      : base()
    {
    }
    public override Common.RealTime.TSchedulerPhase SchedulerPhase(Common.World.IContextGetter contextGetter)
    {
      return ((contextGetter.World.Scheduler.PhaseCDT));
    }
    public override bool IsAtomic
    {
      get
      {
        return false;
      }
    }
    public override Common.CommandBase.TTimeInterval GetScheduleData()
    {
      return Common.CommandBase.TTimeInterval.CreateUnknown();
    }
    /// <summary>
    /// Seconds the Paused state keeps rechecking the pause point before it falls back to patching
    /// or a new search.
    /// </summary>
    private const double TIME_PAUSE_IF_COLLISION = 0.5;
    /// <summary>
    /// For a visible unit that is not slave-only, a jump longer than one frame's allowed travel is
    /// cut to that length along the jump direction. The cap is game speed × mean frame duration ×
    /// max speed × 1.5; e.g. speed 1, frame 0.02 s and Vmax 10 give 0.3.
    /// </summary>
    private void SetPositionAndOrientation(Common.Unit.TUnit unit, Common.Geom.TVector2D position2D, Common.Geom.TVector2D orientation2D)
    {
      if (!unit.IsSlaveOnly && unit.UnitClientData.IsVisibleForPlayer(true))
      {
        double wVmax = unit.UnitType.RetrieveSpeed(unit);
        double wFrameMaxDistanceNormale = unit.World.Scheduler.GameSpeed * unit.World.Scheduler.MeanCalculatorFrameDurationInSeconds.Mean() * wVmax * 1.5;
        double distance = Common.Helper.THelperGeom.Distance2D(unit.Position2D, position2D);
        if (unit.Trajectory != null && wVmax > 0.0)
        {
          double wRemainingDistance = unit.Trajectory.RemainingLength(unit.World.Scheduler.GameTimeInSeconds);
          double wTimeExpected = wRemainingDistance / wVmax;
          if (wTimeExpected > 0.0)
          {
            // If catching up plus finishing on schedule needs more than 1.5 × Vmax, the cap uses
            // that wanted speed instead. E.g. 10 remaining at Vmax 5 means 2 s; being 8 behind
            // wants 9, which exceeds 7.5, so the cap becomes speed × frame × 9.
            double wCurrentSpeedWanted = (wRemainingDistance + distance) / wTimeExpected;
            if (wCurrentSpeedWanted > 1.5 * wVmax)
            {
              wFrameMaxDistanceNormale = unit.World.Scheduler.GameSpeed * unit.World.Scheduler.MeanCalculatorFrameDurationInSeconds.Mean() * wCurrentSpeedWanted;
            }
          }
        }
        if (distance >= wFrameMaxDistanceNormale)
        {
          Common.Geom.TVector2D posToSee = position2D.Remove(unit.Position2D);
          posToSee = posToSee.Normalize();
          // When the requested orientation is within roughly 46 degrees of the travel direction
          // (dot product above 0.7 on unit vectors), the unit faces the travel direction instead.
          if (orientation2D.Multiply(posToSee) > 0.7)
          {
            orientation2D = posToSee;
          }
          posToSee = posToSee.Multiply(wFrameMaxDistanceNormale);
          position2D = unit.Position2D.Add(posToSee);
        }
      }
      // Hidden or slave-only units, and jumps under the cap, are placed exactly where requested.
      unit.SetPositionOrientation(position2D, orientation2D);
    }
    public override TCommandSearchAndFollowPath_State InitUserData(IContextGetter contextGetter, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      TCommandSearchAndFollowPath_State ret = new TCommandSearchAndFollowPath_State(contextGetter.Unit);
      return (ret);
    }
    /// <summary>
    /// Slave masters run the full search state machine; every other unit only follows its existing
    /// trajectory.
    /// </summary>
    public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      if (contextGetter.Unit.IsSlaveMaster)
      {
        return (OnTimerReturnWaitingTime_SlaveMaster(isFirstTimer, contextGetter.Unit, runtimeCmdWithTimer));
      }
      return (OnTimerReturnWaitingTime_Slave(isFirstTimer, contextGetter.Unit, runtimeCmdWithTimer));
    }
    /// <summary>
    /// Resets all search fields and queues a search toward the current goal. Step is a tenth of the
    /// scaled radius; e.g. radius 2 at scale 1.5 gives step 0.3 and LimitRadius InitLimitRadius +
    /// 0.6. DestinationLastSearch is kept so later checks can tell whether the goal has moved.
    /// </summary>
    private void LaunchNewSearch(Common.Unit.TUnit unit, TCommandSearchAndFollowPath_State state)
    {
      double wRadius = unit.UnitType.RetrieveRadius() * unit.Scale;
      state.JobId = 0;
      state.Step = wRadius * 0.1;
      state.LimitRadius = InitLimitRadius + 2.0 * state.Step;
      state.NbAttempt = 0;
      state.FoundCurve = null;
      state.IsDone = false;
      state.IsOriginAndDestinationFound = false;
      state.DestinationLastSearch = DestinationOrTargetDestination(unit);
      state.JobId = unit.World.WorldClientData.SearchPathManager.AddSearch(unit, state.DestinationLastSearch, state.LimitRadius, 0, state);
    }
    /// <summary>
    /// Retries toward the same saved destination. While IsOriginAndDestinationFound is false, the
    /// limit grows by Step × NbAttempt before the increment; with step 0.3 from 0.6 the limits run
    /// 0.6, 0.6, 0.9, 1.5.
    /// </summary>
    private void LaunchSameSearchWithMoreRadius(Common.Unit.TUnit unit, TCommandSearchAndFollowPath_State state)
    {
      if (!state.IsOriginAndDestinationFound)
      {
        state.LimitRadius = state.LimitRadius + state.Step * state.NbAttempt;
      }
      state.NbAttempt++;
      state.JobId = 0;
      state.IsDone = false;
      state.JobId = unit.World.WorldClientData.SearchPathManager.AddSearch(unit, state.DestinationLastSearch, state.LimitRadius, state.NbAttempt, state);
    }
    private double OnTimerReturnWaitingTime_SlaveMaster_StateIsNothing(Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      LaunchNewSearch(unit, runtimeCmdWithTimer.UserData);
      runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Searching;
      return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
    }
    /// <summary>
    /// Nothing changes until the manager marks the search done; until then the state just keeps
    /// polling.
    /// </summary>
    private double OnTimerReturnWaitingTime_SlaveMaster_StateIsSearching(Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      if (runtimeCmdWithTimer.UserData.IsDone)
      {
        if (runtimeCmdWithTimer.UserData.FoundCurve != null)
        {
          double wRadius = (unit.UnitType.RetrieveRadius() * unit.Scale);
          // A curve ending within one radius of the unit, with a goal that moved less than a tenth
          // of a radius since the search, means the unit has effectively arrived. A matching move
          // order is then killed and the timer stops.
          if (THelperGeom.Distance2D(runtimeCmdWithTimer.UserData.FoundCurve.End, unit.Position2D) < unit.UnitType.RetrieveRadius() * unit.Scale
  && runtimeCmdWithTimer.UserData.DestinationLastSearch.IsClose(DestinationOrTargetDestination(unit), wRadius * 0.1))
          {
            if (unit.FirstOrder != null)
            {
              if (unit.FirstOrder.OrderType == TAIConst.OrderMoveWithDestination || 
                unit.FirstOrder.OrderType == TAIConst.OrderMoveAndAttackWithDestination)
              {
                if (unit.FirstOrder.OrderType is TOrderTypeWithDestination)
                {
                  if (((unit.FirstOrder as TOrderWithDestination).Destination).IsClose(DestinationOrTargetDestination(unit), wRadius * 0.1))
                  {
                    SendKillCurrentOrder(unit);
                    return (Common.CommandBase.TCommandWithTimer<TCommandSearchAndFollowPath_State>.WAIT_INFINITE);
                  }
                }
              }
            }
          }
          // Turns the found curve into a trajectory starting now, at the group's speed, from the
          // unit's current orientation.
          Delaunay.TTrajectory wTempTrajectory = new Delaunay.TTrajectory(runtimeCmdWithTimer.UserData.FoundCurve.End);
          wTempTrajectory.Init(runtimeCmdWithTimer.UserData.FoundCurve, unit.World.Scheduler.GameTimeInSeconds, unit.GroupSpeed(), unit.Orientation2D, unit.UnitType.IsLightUnit(), unit.UnitType.RetrieveRadius() * unit.Scale);
          Common.CommandProtocol.TCommandSetTrajectory wCommand;
          Common.Geom.TVector2D goal = DestinationOrTargetDestination(unit);
          // The new trajectory is accepted only if its end is closer to the goal than the unit is
          // now (squared distances); otherwise the whole command kills itself.
          if (THelperGeom.SquaredDistance2D(wTempTrajectory.WantedDestination, goal) < THelperGeom.SquaredDistance2D(goal, unit.Position2D))
          {
            wCommand = new Common.CommandProtocol.TCommandSetTrajectory();
            wCommand.SetTrajectory = true;
            wCommand.UnitId = unit.Id;
            wCommand.Trajectory = wTempTrajectory.Save();
            unit.UnitClientData.SendAIRequest(wCommand);
            unit.Trajectory = wTempTrajectory;
            runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Moving;
            return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
          }
          else
          {
            runtimeCmdWithTimer.Kill();
            return (Common.CommandBase.TCommandWithTimer<TCommandSearchAndFollowPath_State>.WAIT_INFINITE);
          }
        }
        else
        {
          // A failed search is retried with a widening radius, waiting an extra 0.1 s per attempt
          // (attempt 5 adds 0.5 s). Past 20 attempts, follow-unit orders keep retrying at 0.3 s
          // per attempt (attempt 25 adds 7.5 s), and any other order is killed.
          if (runtimeCmdWithTimer.UserData.NbAttempt > 20)
          {
            if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
            {
              //we try again with more and more time
              LaunchSameSearchWithMoreRadius(unit, runtimeCmdWithTimer.UserData);
              return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer) + 0.3 * runtimeCmdWithTimer.UserData.NbAttempt);
            }
            else
            {
              SendKillCurrentOrder(unit);
              return (Common.CommandBase.TCommandWithTimer<TCommandSearchAndFollowPath_State>.WAIT_INFINITE);
            }
          }
          else
          {
            LaunchSameSearchWithMoreRadius(unit, runtimeCmdWithTimer.UserData);
            return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer) + 0.1 * runtimeCmdWithTimer.UserData.NbAttempt);
          }
        }
      }
      return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
    }
    /// <summary>
    /// Tries to repair the current trajectory locally with a hexagonal search and returns true if
    /// it patched and sent it. With testCollisionBefore, it patches only when the point two
    /// radius-travel-times ahead collides with something outside the blocking unit's order group.
    /// </summary>
    private bool PatchPath_IFN(Common.Unit.TUnit unit, bool testCollisionBefore)
    {
      RealTime.TPerf.Start("HexaTotal");
      bool patched = false;

      double wRadius = unit.UnitType.RetrieveRadius() * unit.Scale;
      double wVmax = unit.UnitType.RetrieveSpeed(unit);
      bool doPatch = (unit.Trajectory != null);
      if (doPatch)
      {
        if (testCollisionBefore)
        {
          doPatch = false;
          double wTimeToMoveNumberOfRadius = wRadius / wVmax;

          Geom.TVector2D newPosition2D;
          Geom.TVector2D orientation2D;
          bool isEnd;

          unit.Trajectory.CalculatePosition(unit.World.Scheduler.GameTimeInSeconds + 2d * wTimeToMoveNumberOfRadius
            , false, out newPosition2D, out orientation2D, out isEnd);

          Geom.TVector2D wBlockingPosition;
          Unit.TUnit wBlockingUnit;

          if (!isEnd && unit.World.WorldClientData.IsCollision(unit, newPosition2D, false, true, null, out wBlockingPosition, out wBlockingUnit))
          {
            if (wBlockingUnit == null ||
              wBlockingUnit.FirstOrder == null ||
              wBlockingUnit.FirstOrder.OtherUnitInOrderGroupOrNull == null ||
              !wBlockingUnit.FirstOrder.OtherUnitInOrderGroupOrNull.Contains(unit))
            {
              doPatch = true;
            }
          }
        }
      }

      // A unit already inside a collision starts the repair from the nearest free point found
      // toward its destination; if no such point is found, no patch is attempted.
      Geom.TVector2D wExtractedUnitPosition = unit.Position2D;
      if (doPatch)
      {
        //if the unit is in a collision, a big collision, we extract it
        if (unit.World.WorldClientData.IsCollision(unit, unit.Position2D, true, null))
        {
          bool success = unit.World.WorldClientData.FindClosestPointOutsideConstraint(unit, unit.Trajectory.WantedDestination, 1.1 * wRadius, wRadius * 2, out wExtractedUnitPosition);
          if (!success)
          {
            doPatch = false;
          }
        }
      }

      if (doPatch)
      {
        // Looks ahead from 4 to 29 radius-travel-times for the first future point that is not the
        // trajectory end and is free of collision. A hexagonal search capped at 100 then runs from
        // the start point to that point, and on success it replaces that stretch of the
        // trajectory. E.g. radius 1 at speed 2 probes every 0.5 s, from 2 s to 14.5 s ahead.
        bool continuer = true;
        int wMul = 4;
        while (continuer)
        {
          Geom.TVector2D newPosFutur;
          Geom.TVector2D orientation2D;
          bool isEnd;

          double wTimeToMoveNumberOfRadius = wRadius / wVmax;

          unit.Trajectory.CalculatePosition(unit.World.Scheduler.GameTimeInSeconds + wMul * wTimeToMoveNumberOfRadius
            , false, out newPosFutur, out orientation2D, out isEnd);

          bool collision = !isEnd && !unit.World.WorldClientData.IsCollision(unit, newPosFutur, true, null);
          if (collision)
          {
            RealTime.TPerf.Start("HexaHexa");
            Delaunay.THexaSearchSimple wHexaSearch = new Delaunay.THexaSearchSimple(true, wExtractedUnitPosition, unit.Orientation2D, newPosFutur, 1.5 * wRadius, unit.World.WorldClientData);
            TList<Geom.TVector2D> wList = wHexaSearch.SearchPath(unit, 100);
            wHexaSearch.Release();
            RealTime.TPerf.Stop("HexaHexa");

            if (wList != null)
            {
              unit.World.WorldClientData.SearchPathManager.IncHexaSearchSucceed();
              unit.Trajectory.Patch(unit.World.Scheduler.GameTimeInSeconds, unit.World.Scheduler.GameTimeInSeconds + wMul * wTimeToMoveNumberOfRadius, wList);
              Common.CommandProtocol.TCommandSetTrajectory wCommand = new Common.CommandProtocol.TCommandSetTrajectory();
              wCommand.SetTrajectory = true;
              wCommand.UnitId = unit.Id;
              wCommand.Trajectory = unit.Trajectory.Save();
              unit.UnitClientData.SendAIRequest(wCommand);
              patched = true;
            }
            else
            {
              unit.World.WorldClientData.SearchPathManager.IncHexaSearchFailed();
            }
            // One search attempt per call, whether it succeeded or failed.
            continuer = false;
          }
          wMul++;
          continuer = continuer && wMul < 30 && !isEnd;
        }
      }
      RealTime.TPerf.Stop("HexaTotal");
      return (patched);
    }

    /// <summary>
    /// True when the unit has a scanner and either its attack order's target is directly shootable
    /// within ShootRadius, or, under a move-and-attack order, any directly shootable enemy is
    /// within ShootRadius.
    /// </summary>
    private bool HasEnemyToShootAndCanShootAtIt(Common.Unit.TUnit unit)
    {
      if (unit.Scanner != null)
      {
        if (unit.FirstOrder != null)
        {
          double squareShootRadius = ShootRadius * ShootRadius;
          if (unit.FirstOrder.OrderType == TAIConst.OrderAttackUnit
            || unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce
            )
          {
            if (unit.Scanner.EnemyUnitListICanShootDirect.Contains((unit.FirstOrder as TOrderWithUnit).UnitValue))
            {
              if (THelperGeom.SquaredDistance2D(unit.Position2D, ((unit.FirstOrder as TOrderWithUnit).UnitValue.Position2D)) <= squareShootRadius)
              {
                return (true);
              }
            }
          }
          if (unit.FirstOrder.OrderType == TAIConst.OrderMoveAndAttackWithDestination)
          {
            if (unit.Scanner.EnemyUnitListICanShootDirect.Count > 0)
            {
              foreach (Unit.TUnit wTargetUnit in unit.Scanner.EnemyUnitListICanShootDirect)
              {
                if (THelperGeom.SquaredDistance2D(unit.Position2D, wTargetUnit.Position2D) <= squareShootRadius)
                {
                  return (true);
                }
              }
            }
          }
        }
      }
      return (false);
    }
    /// <summary>
    /// Shared body of the moving states. If the unit can shoot, it pauses. Otherwise it advances
    /// along its trajectory, handling blocking ahead and arrival at the trajectory end.
    /// </summary>
    private double OnTimerReturnWaitingTime_SlaveMaster_CommonMoving(Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      if (HasEnemyToShootAndCanShootAtIt(unit))
      {
        runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Paused;
        SendTrajectoryPause(unit, unit.World.Scheduler.GameTimeInSeconds);
      }
      else
      {
        if (unit.Trajectory != null)
        {
          Common.Geom.TVector2D newPosFutur;
          Common.Geom.TVector2D newOrientationFutur;
          bool isEnd;
          unit.Trajectory.CalculatePosition(unit.World.Scheduler.GameTimeInSeconds, true, out newPosFutur, out newOrientationFutur, out isEnd);
          // When the new point matches the current one at grid granularity, the collision check is
          // skipped.
          if (unit.World.WorldClientData.IsSamePositionWithGranularity(unit, newPosFutur, unit.Position2DWithoutTrajectory))
          {
            SetPositionAndOrientation(unit, newPosFutur, newOrientationFutur);
          }
          else
          {

            bool wHasCollision = false;
            Common.Geom.TVector2D wBlockingPosition;
            Unit.TUnit wBlockingUnit;
            bool isCollision = unit.World.WorldClientData.IsCollision(unit, newPosFutur, false, true, null, out wBlockingPosition, out wBlockingUnit);
            if (isCollision)
            {
              // A collision counts only when the blocker lies ahead. E.g. facing (1,0) with a
              // blocker at (1,0) from the origin gives a vector of (-1,0) and a negative dot
              // product, so it counts.
              if (unit.Orientation2D.Multiply(unit.Position2D.Remove(wBlockingPosition)) < 0.0)
              {
                wHasCollision = true;
              }
            }
            if (wHasCollision)
            {
              // The unit that has priority routes around the blocker (patch, else new search); the
              // other one pauses and waits.
              if (wBlockingUnit == null || IsMovePrioritary(unit, wBlockingUnit))
              {
                //We search a new path
                bool patched = PatchPath_IFN(unit, false);
                if (!patched)
                {
                  LaunchNewSearch(unit, runtimeCmdWithTimer.UserData);
                  runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Searching;
                }
              }
              else//so we pause ourself
              {
                runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Paused;
                SendTrajectoryPause(unit, unit.World.Scheduler.GameTimeInSeconds);
              }
            }
            else//should ne the normal case
            {
              SetPositionAndOrientation(unit, newPosFutur, newOrientationFutur);
              PatchPath_IFN(unit, true);
            }
          }
          // At the trajectory end, a point within two radii of the goal finishes the command by
          // fixing the master position on the server; any farther point starts a new search.
          if (isEnd)
          {
            double wDistanceDestination = THelperGeom.Distance2D(DestinationOrTargetDestination(unit), newPosFutur);
            if (wDistanceDestination < unit.UnitType.RetrieveRadius() * unit.Scale * 2.0)
            {
              Common.CommandProtocol.TCommandSetMatrix wCommand = new Common.CommandProtocol.TCommandSetMatrix();
              wCommand.UnitId = unit.Id;
              wCommand.Position2D = unit.Position2D;
              wCommand.SetMasterPosition2D = true;
              unit.UnitClientData.SendAIRequest(wCommand);
              runtimeCmdWithTimer.Kill();
              return (Common.CommandBase.TCommandWithTimer<TCommandSearchAndFollowPath_State>.WAIT_INFINITE);
            }
            else
            {
              LaunchNewSearch(unit, runtimeCmdWithTimer.UserData);
              runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Searching;
              return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
            }
          }
        }
      }
      return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
    }
    private double OnTimerReturnWaitingTime_SlaveMaster_StateIsMoving(Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      return (OnTimerReturnWaitingTime_SlaveMaster_CommonMoving(unit, runtimeCmdWithTimer));
    }
    /// <summary>
    /// When a search running alongside movement has produced a curve, it is joined onto the current
    /// trajectory and sent. Without a trajectory the unit patches or searches instead. In every
    /// other case it behaves like Moving.
    /// </summary>
    private double OnTimerReturnWaitingTime_SlaveMaster_StateIsMovingAndSearching(Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      if (runtimeCmdWithTimer.UserData.IsDone && runtimeCmdWithTimer.UserData.FoundCurve != null)
      {
        if (unit.Trajectory != null)
        {
          unit.Trajectory.Join(runtimeCmdWithTimer.UserData.FoundCurve, unit.World.Scheduler.GameTimeInSeconds, unit.Orientation2D, unit.UnitType.IsLightUnit(), unit.UnitType.RetrieveRadius() * unit.Scale);
          Common.CommandProtocol.TCommandSetTrajectory wCommand = new Common.CommandProtocol.TCommandSetTrajectory();
          wCommand.SetTrajectory = true;
          wCommand.UnitId = unit.Id;
          wCommand.Trajectory = unit.Trajectory.Save();
          unit.UnitClientData.SendAIRequest(wCommand);
          runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Moving;
        }
        else//take normal care
        {
          bool wPatched = PatchPath_IFN(unit, false);
          if (!wPatched)
          {
            LaunchNewSearch(unit, runtimeCmdWithTimer.UserData);
            runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Searching;
          }
          return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
        }
      }
      return (OnTimerReturnWaitingTime_SlaveMaster_CommonMoving(unit, runtimeCmdWithTimer));
    }
    /// <summary>
    /// For TIME_PAUSE_IF_COLLISION seconds, the point where the pause began is rechecked; once it
    /// is free, movement resumes with the elapsed pause as time lost. After that, a successful
    /// patch returns to Moving, and a failed one starts a new search.
    /// </summary>
    private double OnTimerReturnWaitingTime_SlaveMaster_StateIsPaused(Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      double wPassedTime = unit.World.Scheduler.GameTimeInSeconds - runtimeCmdWithTimer.UserData.GameTimeEnterState;
      if (wPassedTime < TIME_PAUSE_IF_COLLISION)
      {
        if (unit.Trajectory != null)
        {
          Common.Geom.TVector2D newPosFutur;
          Common.Geom.TVector2D newOrientationFutur;
          bool isEnd;
          unit.Trajectory.CalculatePosition(runtimeCmdWithTimer.UserData.GameTimeEnterState, true, out newPosFutur, out newOrientationFutur, out isEnd);
          if (!unit.World.WorldClientData.IsCollision(unit,newPosFutur, false, null))
          {
            runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Moving;
            SendTrajectoryRestart(unit, wPassedTime);
          }
        }
        return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
      }
      else
      {
        bool wPatched = PatchPath_IFN(unit, false);

        if (!wPatched)
        {
          LaunchNewSearch(unit, runtimeCmdWithTimer.UserData);
          runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Searching;
        }
        else
        {
          runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Moving;
        }
        return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
      }
    }
    public double OnTimerReturnWaitingTime_SlaveMaster(bool isFirstTimer, Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      // Held for the whole step because the same state object was handed to the search manager.
      lock (runtimeCmdWithTimer.UserData)
      {
        if (isFirstTimer)
        {
          // On the first call, an unpaused trajectory already aimed within 0.2 of the goal is
          // reused if the unit lies within 1.0 of its expected point. If the unit is off that
          // track, the server is told to clear the trajectory and a new search is launched and
          // polled at once.
          if (unit.Trajectory != null && !unit.Trajectory.IsPause)//i want to move
          {
            if (unit.Trajectory.WantedDestination.IsClose(DestinationOrTargetDestination(unit), 0.2))
            {
              Common.Geom.TVector2D newPosFutur;
              Common.Geom.TVector2D newOrientationFutur;
              bool isEnd;
              unit.Trajectory.CalculatePosition(unit.World.Scheduler.GameTimeInSeconds, false, out newPosFutur, out newOrientationFutur, out isEnd);
              //si je suis sur ma trajectoire
              if (newPosFutur.IsClose(unit.Position2D, 1.0))
              {
                runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Moving;
                return (OnTimerReturnWaitingTime_SlaveMaster_StateIsMoving(unit, runtimeCmdWithTimer));
              }
              Common.CommandProtocol.TCommandSetTrajectory wCommand = new Common.CommandProtocol.TCommandSetTrajectory();
              wCommand.SetTrajectory = true;
              wCommand.UnitId = unit.Id;
              wCommand.Trajectory = null;
              unit.UnitClientData.SendAIRequest(wCommand);
              LaunchNewSearch(unit, runtimeCmdWithTimer.UserData);
              runtimeCmdWithTimer.UserData.State = ECommandSearchAndFollowPathState.Searching;
              return (OnTimerReturnWaitingTime_SlaveMaster_StateIsSearching(unit, runtimeCmdWithTimer));
            }
          }
        }
        if (runtimeCmdWithTimer.UserData.State == ECommandSearchAndFollowPathState.Nothing)
        {
          return (OnTimerReturnWaitingTime_SlaveMaster_StateIsNothing(unit, runtimeCmdWithTimer));
        }
        if (runtimeCmdWithTimer.UserData.State == ECommandSearchAndFollowPathState.Searching)
        {
          return (OnTimerReturnWaitingTime_SlaveMaster_StateIsSearching(unit, runtimeCmdWithTimer));
        }
        if (runtimeCmdWithTimer.UserData.State == ECommandSearchAndFollowPathState.Moving)
        {
          return (OnTimerReturnWaitingTime_SlaveMaster_StateIsMoving(unit, runtimeCmdWithTimer));
        }
        if (runtimeCmdWithTimer.UserData.State == ECommandSearchAndFollowPathState.MovingAndSearching)
        {
          return (OnTimerReturnWaitingTime_SlaveMaster_StateIsMovingAndSearching(unit, runtimeCmdWithTimer));
        }

        {
          return (OnTimerReturnWaitingTime_SlaveMaster_StateIsPaused(unit, runtimeCmdWithTimer));
        }
      }
    }

    /// <summary>
    /// Decides which unit routes around the other: the smaller scaled radius does, and on equal
    /// radii the higher Id does. E.g. radii 1 and 2 give true for the radius-1 unit.
    /// </summary>
    private bool IsMovePrioritary(Common.Unit.TUnit blockedUnit, Common.Unit.TUnit blockingUnit)
    {
      double blockedUnitRadius = blockedUnit.UnitType.RetrieveRadius() * blockedUnit.Scale;
      double blockingUnitRadius = blockingUnit.UnitType.RetrieveRadius() * blockingUnit.Scale;
      if (blockedUnitRadius < blockingUnitRadius)
      {
        return (true);
      }
      if (blockedUnitRadius > blockingUnitRadius)
      {
        return (false);
      }
      return (blockedUnit.Id > blockingUnit.Id);
    }
    /// <summary>
    /// Non-master units just follow their trajectory each tick unless they can shoot; they do no
    /// searching, patching or collision handling.
    /// </summary>
    public double OnTimerReturnWaitingTime_Slave(bool isFirstTimer, Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      if (!HasEnemyToShootAndCanShootAtIt(unit))
      {
        if (unit.Trajectory != null)
        {
          Common.Geom.TVector2D newPosFutur;
          Common.Geom.TVector2D orientation2D;
          bool isEnd;

          unit.Trajectory.CalculatePosition(unit.World.Scheduler.GameTimeInSeconds, true, out newPosFutur, out orientation2D, out isEnd);
          if (unit.World.WorldClientData.IsSamePositionWithGranularity(unit, newPosFutur, unit.Position2DWithoutTrajectory))
          {
            SetPositionAndOrientation(unit, newPosFutur, orientation2D);
          }
          else
          {
            SetPositionAndOrientation(unit, newPosFutur, orientation2D);
          }
        }
      }
      return (GetWaitingTimeDependingOnVisibility(unit, runtimeCmdWithTimer));
    }

    /// <summary>
    /// Visible units update every frame. Hidden masters update every frame in single player and
    /// every 0.10–0.15 s in multiplayer; other hidden units update every 0.25–0.35 s. The random
    /// spread keeps units from all firing on the same tick.
    /// </summary>
    private double GetWaitingTimeDependingOnVisibility(Common.Unit.TUnit unit, Common.CommandBase.TRuntimeCmdWithTimer<TCommandSearchAndFollowPath_State> runtimeCmdWithTimer)
    {
      double wWaitingTime;
      if (unit.UnitClientData.IsVisibleForPlayer(true))
      {
        //in order to have the head position updated
        wWaitingTime = WAIT_ONE_FRAME;
      }
      else if (unit.IsSlaveMaster)
      {
        if (unit.World.IsMultiPlayer)
        {
          wWaitingTime = 0.100 + TSuper.RandomDoubleBetweenZeroAndOne() * 0.05;
        }
        else
        {
          wWaitingTime = WAIT_ONE_FRAME;
        }
      }
      else
      {
        wWaitingTime = 0.250 + TSuper.RandomDoubleBetweenZeroAndOne() * 0.100;
      }
      return (wWaitingTime);

    }

    /// <summary>
    /// Pauses the trajectory locally, then sends the pause with its position, orientation and start
    /// time.
    /// </summary>
    private void SendTrajectoryPause(Common.Unit.TUnit unit, double startPauseTime)
    {
      unit.SetTrajectoryPause_IFP(false, true, 0.0, startPauseTime);
      Common.CommandProtocol.TCommandSetTrajectory wCommand = new Common.CommandProtocol.TCommandSetTrajectory();
      wCommand.SetPause = true;
      wCommand.UnitId = unit.Id;
      wCommand.IsStartPause = true;
      wCommand.PauseOrientation = unit.Orientation2D;
      wCommand.PausePosition = unit.Position2D;
      wCommand.StartPauseTime = startPauseTime;
      unit.UnitClientData.SendAIRequest(wCommand);
    }
    /// <summary>
    /// Resumes locally and remotely, passing the time spent paused as TimeLost.
    /// </summary>
    private void SendTrajectoryRestart(Common.Unit.TUnit unit, double timeLost)
    {
      unit.SetTrajectoryPause_IFP(false, false, timeLost, 0.0);
      Common.CommandProtocol.TCommandSetTrajectory wCommand = new Common.CommandProtocol.TCommandSetTrajectory();
      wCommand.SetPause = true;
      wCommand.UnitId = unit.Id;
      wCommand.TimeLost = timeLost;
      wCommand.IsStartPause = false;
      unit.UnitClientData.SendAIRequest(wCommand);
    }
    /// <summary>
    /// Batches three requests into one AI request: clear the trajectory, fix the master position at
    /// the current spot, and kill the first order if there is one.
    /// </summary>
    private void SendKillCurrentOrder(Common.Unit.TUnit unit)
    {
      Common.CommandBase.TCommandWithLocalVariable wCommandWithLocalVariable = new CommandBase.TCommandWithLocalVariable();
      wCommandWithLocalVariable.List = new TList<CommandBase.TCommandAtomic>();
      //AI stop
      unit.Trajectory = null;//we kill the trajectory BEFORE the delete trajectory server command ARRIVAL
      Common.CommandProtocol.TCommandSetTrajectory wCommand = new Common.CommandProtocol.TCommandSetTrajectory();
      wCommand.SetTrajectory = true;
      wCommand.UnitId = unit.Id;
      wCommand.Trajectory = null;
      wCommandWithLocalVariable.List.Add(wCommand);

      //AI stop
      {
        Common.CommandProtocol.TCommandSetMatrix wCommand2 = new Common.CommandProtocol.TCommandSetMatrix();
        wCommand2.UnitId = unit.Id;
        wCommand2.Position2D = unit.Position2D;
        wCommand2.SetMasterPosition2D = true;
        wCommandWithLocalVariable.List.Add(wCommand2);
      }

      //AI NextOrder
      if (unit.FirstOrder != null)
      {
        Common.CommandProtocol.TCommandKillOrder wCommand2 = new Common.CommandProtocol.TCommandKillOrder();
        wCommand2.UnitId = unit.Id;
        wCommand2.OrderId = unit.FirstOrder.Id;
        wCommandWithLocalVariable.List.Add(wCommand2);
      }
      unit.UnitClientData.SendAIRequest(wCommandWithLocalVariable);
    }
  }
}
