/*
 * Drives a unit along its PuppetTrajectory by sampling the trajectory at the current game time on
 * each tick. The state object adds the unit to the moving-unit dictionary when it is created and
 * removes it when it is killed, so the entry lasts as long as the command's state. When the
 * sampled position differs from the unit's trajectory-free position, a collision check is run. If
 * the path is blocked, the target is pulled back toward the unit in 0.5 steps. If no step clears,
 * the trajectory is paused both locally and through an AI request. Moves of more than 0.5 since
 * the last report are sent as a set-matrix request.
 */
namespace Common.CommandIAClient
{
    using System;
    using Common.CommandBase;
    using Common.CommandProtocol;
    using Common.Geom;
    using Common.Helper;
    using Common.RealTime;
    using Common.Unit;
    using Common.World;

    public class TCommandPuppet_State : TKillable
    {
        public TVector2D LastAdjustedPosition;
        /// <summary>
        /// Unit whose entry in the moving-unit dictionary this state adds and removes.
        /// </summary>
        public TUnit m_Unit;

        public TCommandPuppet_State(TUnit unit)
        {
            this.m_Unit = unit;
            unit.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico[unit] = unit;
        }

        protected override void OnKilled()
        {
            base.OnKilled();
            // The removal is skipped when the unit has already been killed.
            if (!this.m_Unit.Killed)
            {
                this.m_Unit.World.WorldClientData.MovingUnitManager.CurrentlyMovingUnitDico.Remove(this.m_Unit);
            }
        }
    }

    public class TCommandPuppet : TCommandWithTimer<TCommandPuppet_State>
    {
        public override TCommandPuppet_State InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandPuppet_State> runtimeCmdWithTimer)
        {
            TUnit unit = contextGetter.Unit;
            // Seeding with the current position means the first set-matrix request is only sent
            // once the unit has moved more than 0.5.
            return new TCommandPuppet_State(unit) {
                LastAdjustedPosition = unit.Position2D
            };
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandPuppet_State> runtimeCmdWithTimer)
        {
            TVector2D orientation;
            TVector2D position;
            // Without a trajectory the command falls through to the kill at the end.
            if (contextGetter.Unit.PuppetTrajectory != null)
            {
                // While paused, the unit is not moved and the trajectory is polled again every
                // frame.
                if (contextGetter.Unit.PuppetTrajectory.IsPause)
                {
                    return WAIT_ONE_FRAME;
                }
                bool isFinished = false;
                contextGetter.Unit.PuppetTrajectory.CalculatePosition(contextGetter.Unit.World.Scheduler.GameTimeInSeconds, true, out position, out orientation, out isFinished);
                // Positions equal within the world's granularity are applied directly, with no
                // collision test.
                if (contextGetter.Unit.World.WorldClientData.IsSamePositionWithGranularity(contextGetter.Unit, position, contextGetter.Unit.Position2DWithoutTrajectory))
                {
                    contextGetter.Unit.SetPositionOrientation(position, orientation);
                }
                else
                {
                    bool done = false;
                    bool moved = false;
                    // Each blocked pass moves the candidate 0.5 closer to the unit; e.g. a target
                    // 2.0 away is tried at 2.0, 1.5, 1.0 and then stops at 0.5 without moving, so
                    // the loop always ends.
                    while (!done)
                    {
                        if (!contextGetter.Unit.World.WorldClientData.IsCollision(contextGetter.Unit, contextGetter.Unit.Position2D, position, false, null))
                        {
                            contextGetter.Unit.SetPositionOrientation(position, orientation);
                            moved = true;
                            done = true;
                            // Requests are throttled to moves of more than 0.5 from the last
                            // reported position.
                            if (THelperGeom.Distance2D(position, runtimeCmdWithTimer.UserData.LastAdjustedPosition) > 0.5)
                            {
                                runtimeCmdWithTimer.UserData.LastAdjustedPosition = position;
                                TCommandSetMatrix matrix = new TCommandSetMatrix();
                                matrix.UnitId = contextGetter.Unit.Id;
                                matrix.SetMasterPosition2D = true;
                                matrix.Position2D = position;
                                matrix.DoNotPropagate = true;
                                contextGetter.Unit.UnitClientData.SendAIRequest(matrix);
                            }
                        }
                        else
                        {
                            double distance = THelperGeom.Distance2D(contextGetter.Unit.Position2D, position);
                            if (distance > 0.5)
                            {
                                TVector2D offset = position.Remove(contextGetter.Unit.Position2D);
                                TVector2D direction = offset.Normalize();
                                position = contextGetter.Unit.Position2D.Add(direction.Multiply(distance - 0.5));
                            }
                            else
                            {
                                done = true;
                            }
                        }
                    }
                    // Nothing cleared the collision: the trajectory is paused locally, and a pause
                    // carrying the current pose and time is requested.
                    if (!moved)
                    {
                        double remainingTime = contextGetter.Unit.PuppetTrajectory.RemainingTime(contextGetter.Unit.World.Scheduler.GameTimeInSeconds);
                        contextGetter.Unit.SetTrajectoryPause_IFP(true, true, 0.0, contextGetter.Unit.World.Scheduler.GameTimeInSeconds);
                        TCommandSetTrajectory trajectory = new TCommandSetTrajectory();
                        trajectory.SetPause = true;
                        trajectory.UnitId = contextGetter.Unit.Id;
                        trajectory.IsStartPause = true;
                        trajectory.IsPuppet = true;
                        trajectory.PauseOrientation = contextGetter.Unit.Orientation2D;
                        trajectory.PausePosition = contextGetter.Unit.Position2D;
                        trajectory.StartPauseTime = contextGetter.Unit.World.Scheduler.GameTimeInSeconds;
                        contextGetter.Unit.UnitClientData.SendAIRequest(trajectory);
                        // A trajectory with no time left ends the command; otherwise the next tick
                        // waits for the remaining time.
                        if (remainingTime == 0.0)
                        {
                            runtimeCmdWithTimer.Kill();
                            return TCommandWithTimer<TCommandPuppet_State>.WAIT_INFINITE;
                        }
                        return remainingTime;
                    }
                }
                // Reached only after a move or an unchecked position, since the blocked case has
                // already returned.
                if (isFinished)
                {
                    runtimeCmdWithTimer.Kill();
                    return TCommandWithTimer<TCommandPuppet_State>.WAIT_INFINITE;
                }
                return WAIT_ONE_FRAME;
            }
            runtimeCmdWithTimer.Kill();
            return TCommandWithTimer<TCommandPuppet_State>.WAIT_INFINITE;
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseCDT;
        }
    }
}
