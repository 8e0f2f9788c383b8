/*
 * Moves the executing unit in a straight line toward a fixed point or a target unit, placing it by
 * elapsed game time instead of stepping it by speed each tick. InitUserData records the start time
 * and start position, and sets an end time from distance divided by the unit's speed. Each timer
 * tick turns the elapsed time into a 0..1 progress fraction of that window and places the unit
 * that far along the line from the start position to the current Destination. The window can be
 * shortened when the target comes closer. The command kills itself once progress reaches 0.99.
 */
namespace Common.CommandIAClient
{
    using System;
    using Common.CommandBase;
    using Common.Geom;
    using Common.Helper;
    using Common.RealTime;
    using Common.Service;
    using Common.Unit;
    using Common.World;

    /// <summary>
    /// Per-run state built by InitUserData and read on every tick; EndTime can be moved earlier
    /// during the run but never later.
    /// </summary>
    public class TCommandInterceptUnit_State : TKillable
    {
        public double EndTime;
        public TVector2D StartPosition;
        public double StartTime;
    }

    public class TCommandInterceptUnit : TCommandWithTimer<TCommandInterceptUnit_State>
    {
        /// <summary>
        /// Last known destination, refreshed by the Destination getter while a target unit is alive
        /// and by the Unit setter.
        /// </summary>
        private TVector2D m_Destination;
        /// <summary>
        /// Created only when a target unit is first assigned, so commands aimed at a fixed point
        /// never allocate it.
        /// </summary>
        private TKillableRef<TUnit> m_UnitRef;

        /// <summary>
        /// While a target unit is alive, this returns its live position and keeps it; once the
        /// target is gone, its last known position is returned.
        /// </summary>
        public TVector2D Destination
        {
            get
            {
                if (this.m_UnitRef != null)
                {
                    TUnit unit = this.m_UnitRef.Get();
                    if (unit != null)
                    {
                        this.m_Destination = unit.Position2D;
                    }
                }
                return this.m_Destination;
            }
            set
            {
                this.m_Destination = value;
            }
        }

        public override bool IsAtomic => false;

        public TUnit Unit
        {
            get
            {
                if (this.m_UnitRef != null)
                {
                    return this.m_UnitRef.Get();
                }
                return null;
            }
            set
            {
                // The reference is only touched when the target actually changes.
                if (value != this.Unit)
                {
                    if (this.m_UnitRef == null)
                    {
                        this.m_UnitRef = new TKillableRef<TUnit>();
                    }
                    this.m_UnitRef.Set(value);
                }
                // Assigning null keeps the previous destination, so Destination keeps returning
                // the target's last known position.
                if (value != null)
                {
                    this.m_Destination = value.Position2D;
                }
            }
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override TTimeInterval GetScheduleData()
        {
            // The duration is reported as unknown because a target unit may keep moving after the
            // command starts.
            return TTimeInterval.CreateUnknown();
        }

        public override TCommandInterceptUnit_State InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandInterceptUnit_State> runtimeCmdWithTimer)
        {
            TVector2D destination;
            TCommandInterceptUnit_State state = new TCommandInterceptUnit_State();
            state.StartTime = contextGetter.World.Scheduler.GameTimeInSeconds;
            TVector2D target = this.Destination;
            if (this.Unit != null)
            {
                target = this.Unit.Position2D;
            }
            // Example: a target 20 away at speed 5 gives EndTime = StartTime + 4.
            double speed = contextGetter.Unit.UnitType.RetrieveSpeed(contextGetter.Unit);
            if (speed > 0.0)
            {
                destination = target;
                state.EndTime = state.StartTime + ( THelperGeom.Distance2D(destination, contextGetter.Unit.Position2D) / speed);
                // A zero distance would give a zero-length window and make the progress ratio in
                // OnTimerReturnWaitingTime divide by zero, so 0.01 s is added.
                if ( state.EndTime ==  state.StartTime)
                {
                    state.EndTime = state.StartTime + 0.01;
                }
            }
            else
            {
                // A unit that cannot move gets the same minimal window, so the command ends on one
                // of the first ticks after 0.01 s has passed.
                state.EndTime = state.StartTime + 0.01;
            }
            state.StartPosition = contextGetter.Unit.Position2D;
            return state;
        }

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandInterceptUnit_State> runtimeCmdWithTimer)
        {
            TVector2D travel;
            TCommandInterceptUnit_State userData = runtimeCmdWithTimer.UserData;
            double destinationDistance = THelperGeom.Distance2D(this.Destination, contextGetter.Unit.Position2D);
            double speed = contextGetter.Unit.UnitType.RetrieveSpeed(contextGetter.Unit);
            // Distance the unit could still cover before EndTime at its current speed.
            double d = (runtimeCmdWithTimer.UserData.EndTime - contextGetter.World.Scheduler.GameTimeInSeconds) * speed;
            // If the target came closer, EndTime is pulled in; e.g. 3 s left at speed 5 covers 15,
            // but with only 10 remaining EndTime becomes now + 2.
            if (d > destinationDistance && speed > 0.0)
            {
                runtimeCmdWithTimer.UserData.EndTime = contextGetter.World.Scheduler.GameTimeInSeconds + ( destinationDistance / speed);
            }
            // Example: StartTime 100, EndTime 104, now 103 gives 0.75; clamping keeps late or
            // early ticks inside the line segment.
            double a = (contextGetter.World.Scheduler.GameTimeInSeconds - runtimeCmdWithTimer.UserData.StartTime) / ( runtimeCmdWithTimer.UserData.EndTime -  runtimeCmdWithTimer.UserData.StartTime);
            if (a > 1.0)
            {
                a = 1.0;
            }
            if (a < 0.0)
            {
                a = 0.0;
            }
            // The unit is not snapped to the destination here; it stays at the position set on the
            // previous tick.
            if (a >= 0.99)
            {
                runtimeCmdWithTimer.Kill();
                return TCommandWithTimer<TCommandInterceptUnit_State>.WAIT_INFINITE;
            }
            TVector2D toDestination = this.Destination.Remove(contextGetter.Unit.Position2D);
            TVector2D orientation = toDestination;
            if (orientation.IsZero())
            {
                orientation = new TVector2D(1.0, 0.0);
            }
            else
            {
                orientation = orientation.Normalize();
            }
            TVector2D currentDestination = this.Destination;
            travel = currentDestination;
            travel = travel.Remove(runtimeCmdWithTimer.UserData.StartPosition);
            // New position = start + (destination - start) * progress; because Destination follows
            // a moving target, the line is re-aimed on every tick.
            TVector2D newPosition = runtimeCmdWithTimer.UserData.StartPosition.Add(travel.Multiply(a));
            TVector2D direction = travel;
            TVector2D newOrientation = contextGetter.Unit.Orientation2D;
            // With zero travel the current facing is kept instead of normalizing a zero vector.
            if (!direction.IsZero())
            {
                newOrientation = direction.Normalize();
            }
            contextGetter.Unit.SetPositionOrientation(newPosition, newOrientation);
            // A unit visible to the player is updated every frame for smooth motion; otherwise the
            // next tick comes after a random 0.1 to 0.2 s.
            if (contextGetter.Unit.UnitClientData.IsVisibleForPlayer(true))
            {
                return WAIT_ONE_FRAME;
            }
            return (0.1 + (TSuper.RandomDoubleBetweenZeroAndOne() *  0.1));
        }
    }
}
