/*
 * Base for commands choosing between two required sub-commands; it adds no reduction, so the
 * inherited one returns the command unchanged without reducing either branch.
 */
using Common.ODX;
using Common.World;

namespace Common.CommandBase
{
    public abstract class TCommandWithTwoSubCommand : TCommand
    {
        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(IsNotEditable = true)]
        public TCommand Command1;

        [ODXConstraintIsObjectNotNullAndConstraintOK(IsNotEditable = true)]
        [ODX]
        public TCommand Command2;

        public TCommandWithTwoSubCommand()
            : base()
        {
        }
    }
}
