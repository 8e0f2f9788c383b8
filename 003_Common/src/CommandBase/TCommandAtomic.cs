/*
 * Base for instantaneous commands: IsAtomic is always true and the schedule data is the atomic
 * interval. CreateRuntimeCmd and SchedulerPhase are sealed, so subclasses only supply
 * ExecuteAtomic; the runtime form wraps the command in TRuntimeCmdAtomic and no scheduler phase is
 * reported.
 */
using Common.RealTime;
using Common.World;
using Common.Generic;

namespace Common.CommandBase
{
    /// <summary>
    ///	Instantaneous command.
    /// </summary>
    public abstract class TCommandAtomic : TCommand
    {
        public TCommandAtomic()
        {
        }

        public sealed override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdAtomic(this);
        }

        public sealed override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return null;
        }

        public override bool IsAtomic
        {
            get 
            {
                return true;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            return TTimeInterval.CreateAtomic();
        }
    }
}
