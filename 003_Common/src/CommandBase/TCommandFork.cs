using Common.CommandScript;
using Common.World;
using Common.Interface;
using Common.ODX;
using Common.Geom;
using Common.Generic;

namespace Common.CommandBase
{
    /// <summary>
    /// Fork.
    /// </summary>
    [ODXDoc(Name="Fork", Tip="Launch an independant action at current position, and continue without waiting.")]
    public class TCommandFork : TCommandAtomic, IScriptCommand
    {
        /// <summary>
        /// La commande qui sera lancé une fois dans le WORD
        /// </summary>
        [ODXConstraintIsObjectNotNullAndConstraintOK(IsNotEditable = true)]
        [ODX]
        public TCommand Command;

        /// <summary>
        /// Si vrai, la fork ne crée pas de monde perso pour la commande.
        /// Obligatoirement à vrai si script
        /// </summary>
        [ODX]
        [ODXConstraintIsBoolean(IsNotEditable=true)]
        public bool DoNotCreatePin;

        /// <summary>
        /// A forked command runs on its own with nothing to stop it, so it must be finite.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            if (Command.GetScheduleData().CanBeInfinite)
            {
                error = "Command must be finite";
                return false;
            }

            error = null;
            return true;
        }

        public TCommandFork()
            : base()
        {
        }

        public TCommandFork(TCommand command)
        {
            this.Command = command;
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            // Used only on the DoNotCreatePin path.
            var commandContextGetter = contextGetter.World;

            if (DoNotCreatePin == false)
            {
                // On cré un monde perso, seulement si on est en phase mobile
                if (contextGetter is TMobile)
                {
                    var mobile = contextGetter as TMobile;
                    // The fork is skipped for a unit whose client data says it is not visible to
                    // the player. A missing unit or missing client data counts as visible.
                    if (mobile.Unit == null || mobile.Unit.UnitClientData == null || mobile.Unit.UnitClientData.IsVisibleForPlayer(true))
                    {
                        var matrix = mobile.MatrixLocalToWorld;
                        var people = mobile.People;
                        // The unit's people, when there is a unit, take over from the mobile's.
                        if (contextGetter.Unit != null)
                            people = contextGetter.Unit.People;

                        // On cré notre propre monde de fork
                        var myMobileWorld = new World.TMobileWorld(matrix, contextGetter.World, people, mobile.ZIndex, mobile.ViewAsSuper);

                        // On la lance dans le pin du fork
                        var rc = myMobileWorld.LaunchCommand(Command);
                        // The runtime command is kept in the parent world's forked list only while
                        // it is still running. Atomic commands return null and need no tracking.
                        if (rc != null && !rc.Killed)
                        {
                            contextGetter.World.ForkedRuntimeCmdList.Add(rc);
                        }
                    }
                }
            }
            else
            {
                contextGetter.World.CommandManager.LaunchCommand(Command, commandContextGetter);
            }
        }

        public bool IsValid(Common.World.TWorld world, out string error)
        {
            return (Command as IScriptCommand).IsValid(world, out error);
        }

        /// <summary>
        /// Scripts force the no-pin path. The log argument is ignored.
        /// </summary>
        public void SetLogScript(Common.Interface.ILog logScriptOrNull)
        {
            DoNotCreatePin = true;
        }
    }
}
