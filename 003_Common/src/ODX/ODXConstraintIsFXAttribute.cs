using Common.Generic;
using Common.Helper;
using Common.Unit;
using Common.World;
using Common.Geom;
using Common.CommandBase;

namespace Common.ODX
{
    /// <summary>
    /// Contraints that an int is an FX and can be null or not.
    /// </summary>
    public abstract class ODXConstraintIsFXAttribute : ODXConstraintFXAttribute
    {
        /// <summary>
        /// CanBeNull
        /// </summary>
        /// <returns></returns>
        public abstract bool CanBeNull();
    }

    /// <summary>
    /// Contraints that an int is an FX and can be null or not.
    /// </summary>
    public class ODXConstraintIsFXNullOrNotNullAttribute : ODXConstraintIsFXAttribute
    {
        public override bool CanBeNull()
        {
            // Id 0, meaning no FX, is allowed.
            return true;
        }

        public override bool IsOk(int value, out string error)
        {
            // Accepts every int; content rules come from IsFXOk.
            error = null;
            return true;
        }

        public override bool IsFXOk(TCommand command, out string error)
        {
            error = null;
            // Any command passes, null or not.
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX can be defined or not";
            }
        }
    }

    /// <summary>
    /// Contraints that an int is an FX and is infinite or null.
    /// </summary>
    public class ODXConstraintIsFXNullOrInfiniteAttribute : ODXConstraintIsFXNullOrNotNullAttribute
    {
        public override bool IsFXOk(TCommand command, out string error)
        {
            // A null command, meaning no FX, passes.
            if (command != null)
            {
                var scheduleData = command.GetScheduleData();

                // Only the current IsInfinite flag is tested; CanBeInfinite does not matter here.
                if (!scheduleData.IsInfinite)
                {
                    error = "FX must be Infinite";
                    return false;
                }

                error = null;
                return true;
            }

            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX must NULL or Infinite.";
            }
        }
    }

    /// <summary>
    /// Contraints that an int is an FX and is null or finite.
    /// </summary>
    public class ODXConstraintIsFXNullOrFiniteAttribute : ODXConstraintIsFXNullOrNotNullAttribute
    {
        public override bool IsFXOk(TCommand command, out string error)
        {
            if (command != null)
            {
                var scheduleData = command.GetScheduleData();

                // Finite means neither infinite nor able to become infinite; CanBeInfinite alone
                // is enough to fail.
                if (scheduleData.IsInfinite || scheduleData.CanBeInfinite)
                {
                    error = "FX must be Finite";
                    return false;
                }

                error = null;
                return true;
            }

            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX must NULL or Finite.";
            }
        }
    }

    /// <summary>
    /// Contraints that an int is an FX and is not null.
    /// </summary>
    public class ODXConstraintIsFXNotNullAttribute : ODXConstraintIsFXAttribute
    {
        /// <summary>
        /// CanBeNull
        /// </summary>
        /// <returns></returns>
        public override bool CanBeNull()
        {
            // 0 is the null FX, which IsOk below rejects.
            return false;
        }

        public override bool IsOk(int value, out string error)
        {
            // Only ids of 1 and up pass; 0 means no FX, and negatives fail too.
            if (value > 0)
            {
                error = null;
                return true;
            }

            error = "FX must be defined";
            return false;
        }

        public override bool IsFXOk(TCommand command, out string error)
        {
            // No content rule here; subclasses add one.
            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX can't be null";
            }
        }
    }

    /// <summary>
    /// Contraints that an int is an FX and is not null and Infinie.
    /// </summary>
    public class ODXConstraintIsFXInfiniteAttribute : ODXConstraintIsFXNotNullAttribute
    {
        public override bool IsFXOk(TCommand command, out string error)
        {
            // command is used without a null check, so callers must pass a non-null command; the
            // null-or variants accept null.
            var scheduleData = command.GetScheduleData();

            if (!scheduleData.IsInfinite)
            {
                error = "FX must be Infinite";
                return false;
            }

            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX must be defined and Infinite.";
            }
        }
    }

    /// <summary>
    /// Contraints that an int is an FX and is not null and Finite.
    /// </summary>
    public class ODXConstraintIsFXFiniteAttribute : ODXConstraintIsFXNotNullAttribute
    {
        public override bool IsFXOk(TCommand command, out string error)
        {
            // As in the other not-null variants, command is used without a null check.
            var scheduleData = command.GetScheduleData();

            if (scheduleData.IsInfinite || scheduleData.CanBeInfinite)
            {
                error = "FX must be Finite";
                return false;
            }

            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX must be defined and Finite.";
            }
        }
    }

    /// <summary>
    /// Contraints that an int is an FX and is not null, Finite and not instantaneous.
    /// </summary>
    public class ODXConstraintIsFXFiniteAndNotZeroAttribute : ODXConstraintIsFXNotNullAttribute
    {
        public override bool IsFXOk(TCommand command, out string error)
        {
            var scheduleData = command.GetScheduleData();

            // Same finite rule as the null-or-finite variant.
            if (scheduleData.IsInfinite || scheduleData.CanBeInfinite)
            {
                error = "FX must be Finite";
                return false;
            }

            // A MinDuration of 0 or less counts as instantaneous, so min 0 with max 5 fails.
            if (scheduleData.MinDuration <= 0)
            {
                error = "FX duration must not be Zero";
                return false;
            }

            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX must be defined and Finite, but not instantaneous.";
            }
        }
    }

    /// <summary>
    /// Contraints that an int is an FX and is not null, Finite and with a constant duration.
    /// </summary>
    public class ODXConstraintIsFXConstantAttribute : ODXConstraintIsFXNotNullAttribute
    {
        public override bool IsFXOk(TCommand command, out string error)
        {
            var scheduleData = command.GetScheduleData();

            if (scheduleData.IsInfinite || scheduleData.CanBeInfinite)
            {
                error = "FX must be Finite";
                return false;
            }

            // Requires exact equality: min 3 and max 3 passes, min 3 and max 4 fails.
            if (scheduleData.MinDuration != scheduleData.MaxDuration)
            {
                error = "FX duration must be constant";
                return false;
            }

            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX must be defined and Finite, with a constant time execution.";
            }
        }
    }

    /// <summary>
    /// Contraints that an int is an FX and is not null and Instantaneous.
    /// </summary>
    public class ODXConstraintIsFXInstantaneousAttribute : ODXConstraintIsFXNotNullAttribute
    {
        public override bool IsFXOk(TCommand command, out string error)
        {
            var scheduleData = command.GetScheduleData();

            // Three checks share one message: finite, MinDuration at most 0, and MinDuration equal
            // to MaxDuration.
            if (scheduleData.IsInfinite || scheduleData.CanBeInfinite)
            {
                error = "FX must be instantaneous";
                return false;
            }

            if (scheduleData.MinDuration > 0)
            {
                error = "FX must be instantaneous";
                return false;
            }

            // Min 0 with max 2 fails here even though it can finish at once.
            if (scheduleData.MinDuration != scheduleData.MaxDuration)
            {
                error = "FX must be instantaneous";
                return false;
            }

            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "FX must be defined and instantaneous.";
            }
        }
    }
}
