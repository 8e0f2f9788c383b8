using Common.CommandBase;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.World;

namespace Common.CommandScript
{
    /// <summary>
    /// The script pair of a map. The static script is launched once when the map starts; the free
    /// one runs alongside the game, and the world keeps its runtime as WorldCommandRuntime_Free.
    /// </summary>
    public class TWorldCommand : TSuper
    {
        [ODX]
        public TCommand StaticCommandOrNull;
        [ODX]
        public TCommand FreeCommandOrNull;

        public TWorldCommand()
            : base()
        {
        }

        public TCommand CreateScriptCommand_Static(TWorld world, ILog logScriptOrNull)
        {
            return CreateScriptCommand(StaticCommandOrNull, world, logScriptOrNull);
        }

        public TCommand CreateScriptCommand_Free(TWorld world, ILog logScriptOrNull)
        {
            return CreateScriptCommand(FreeCommandOrNull, world, logScriptOrNull);
        }

        /// <summary>
        /// The command to launch: the script itself, or an empty node when there is no script or
        /// when it is not valid on this world (the error then goes to the log).
        /// </summary>
        private static TCommand CreateScriptCommand(TCommand commandOrNull, TWorld world, ILog logScriptOrNull)
        {
            IScriptCommand scriptCommand = commandOrNull as IScriptCommand;
            if (scriptCommand != null)
            {
                scriptCommand.SetLogScript(logScriptOrNull);
                string error;
                if (scriptCommand.IsValid(world, out error))
                {
                    return commandOrNull;
                }
                if (logScriptOrNull != null)
                {
                    logScriptOrNull.Log(0, () => "Script not launched: " + error);
                }
            }
            else if (commandOrNull != null)
            {
                return commandOrNull;
            }
            TCommandParallel empty = new TCommandParallel();
            empty.List = new TList<TCommand>();
            return empty;
        }
    }
}
