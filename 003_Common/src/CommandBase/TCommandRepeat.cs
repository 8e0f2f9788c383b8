/*
 * Repeats one sub-command Number times, or forever when Number is 0, optionally stopping once
 * ExitIfConditionIsTrue holds after an iteration. A finite repeat of an atomic command is atomic
 * and runs as a loop; other cases go through TRuntimeCmdRepeat.
 */
using Common.ODX;
using Common.World;
using Common.Geom;
using Common.CommandScript;
using Common.Interface;

namespace Common.CommandBase
{
    /// <summary>
    /// Repeat.
    /// </summary>
    [ODXDoc(Name="Repeat", Tip="Repeat action, infinite or given number of times.")]
    public class TCommandRepeat : TCommandWithSubCommand, IScriptCommand
    {
        /// <summary>
        /// Nbr de Repeat.
        /// </summary>
        [ODX]
        [ODXConstraintIsIntPositiveOrZero(Tip="Number of iterations, or 0 if infinite.")]
        public int Number;

        public TCondition ExitIfConditionIsTrue;

        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            // An infinite repeat is rejected when one iteration takes no time, that is when the
            // command is atomic or finite with MaxDuration 0.
            if (Number == 0 
                && (Command.IsAtomic 
                    || (!Command.GetScheduleData().CanBeInfinite && Command.GetScheduleData().MaxDuration == 0))
                )
            {
                error = "Can't run an atomic command an infinite number of times";
                return false;
            }

            error = null;
            return true;
        }

        public TCommandRepeat()
            : base()
        {
        }

        public override Common.RealTime.TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return null;
        }

        public override bool IsAtomic
        {
            get 
            {
                // Number 0 means infinite, which is never atomic, whatever the command.
                return Number > 0 &&
                    Command.IsAtomic;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            if (Command == null)
                return TTimeInterval.CreateUnknown();

            // An exit condition can end the loop after any iteration, so the total duration is
            // unknown.
            if (ExitIfConditionIsTrue != null)
                return TTimeInterval.CreateUnknown();

            if (Number == 0)
                return TTimeInterval.CreateInfinite();

            // With a finite count, the child's interval is scaled by Number; e.g. 3 repeats give
            // the child's interval multiplied by 3.
            return Command.GetScheduleData().Multiply(Number);
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdRepeat(this);
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            for (int i = 0; i < Number; i++)
            {
                // Il y a pas de RuntimeCmdRepeat, on execute
                Command.ExecuteAtomic(contextGetter);

                // After each run, a killed context stops the loop first and the exit condition is
                // checked second, so the command runs at least once when Number is positive.
                if (contextGetter.Killed)
                    return;//On quite

                if (ExitIfConditionIsTrue != null && ExitIfConditionIsTrue.IsTrue(contextGetter))
                    return;
            }
        }

        public bool IsValid(Common.World.TWorld world, out string error)
        {
            return (Command as IScriptCommand).IsValid(world, out error);
        }

        public void SetLogScript(Common.Interface.ILog logScriptOrNull)
        {
        }
    }
}
