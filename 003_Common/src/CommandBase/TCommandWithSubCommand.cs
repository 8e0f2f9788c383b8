/*
 * Base for commands wrapping one required sub-command. Reduction reduces the child as Other and
 * stores the result; if the child is missing or reduces to null, the wrapper reduces to null as
 * well.
 */
using Common.ODX;

namespace Common.CommandBase
{
    public abstract class TCommandWithSubCommand : TCommand
    {
        [ODXConstraintIsObjectNotNullAndConstraintOK(IsNotEditable = true)]
        [ODX]
        public TCommand Command;

        public TCommandWithSubCommand()
            : base()
        {
        }

        public override TCommand Reduce_IFP(ECommandEncapsulator commandEncapsulator)
        {
            if (Command != null)
            {
                var reducedCommand = Command.Reduce_IFP(ECommandEncapsulator.Other);
                if (reducedCommand == null)
                    return null;

                Command = reducedCommand;
                return this;
            }
            return null;
        }
    }
}
