/*
 * Chooses one of two sub-commands from a condition evaluated at run time. Because the branch is
 * not known in advance, atomicity requires both branches to be atomic and the schedule data
 * combines both with OrWith.
 */
using Common.CommandScript;
using Common.Geom;
using Common.ODX;
using Common.World;

namespace Common.CommandBase
{
    /// <summary>
    /// If Then Else.
    /// </summary>
    [ODXDoc(Name="If Then Else", Tip="Perform a test and launch a sub command.")]
    public class TCommandIfThenElse : TCommandWithTwoSubCommand, IScriptCommand
    {
        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "If TRUE, Command1 is launched. Otherwise Command2 is launched.")]
        public TCondition ConditionToLaunchCommand1;

        public TCommandIfThenElse()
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
                return Command1.IsAtomic &&
                    Command2.IsAtomic;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            return Command1.GetScheduleData().OrWith(Command2.GetScheduleData());
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdIfThenElse(this);
        }

        public TCommand GetSubCommand(IContextGetter contextGetter)
        {
            // The condition is evaluated on every call, so ExecuteAtomic calls this once and runs
            // the branch it returns.
            if (ConditionToLaunchCommand1.IsTrue(contextGetter))
                return Command1;
            else
                return Command2;
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            var c = GetSubCommand(contextGetter);
            c.ExecuteAtomic(contextGetter);
        }

        public bool IsValid(Common.World.TWorld world, out string error)
        {
            // The && stops at the first invalid branch, so error holds that branch's message; when
            // Command1 is valid, its error is overwritten by the check of Command2.
            return (Command1 as IScriptCommand).IsValid(world, out error) &&
                (Command2 as IScriptCommand).IsValid(world, out error);
        }

        public void SetLogScript(Common.Interface.ILog logScriptOrNull)
        {
        }
    }
}
