using System.Collections.Generic;
using System.Reflection;
using Common.ODX;
using Common.Generic;

namespace Common.CommandBase
{
    /// <summary>
    ///	Represents a command, launchable by the command manager.
    /// Two kind of commands : Atomic or Runtime.
    /// *** ATOMIC ***
    ///     Atomic commands are instantaneous.
    ///     IsAtomic return true and ExecuteAtomic is implemented.
    /// *** RUNTIME ***
    ///     Runtime command are expensive, and can't be instantaneous.
    ///     CreateRuntimeCmd must be implemented.
    /// *** FINITE or NON FINITE ***
    ///     Command can be finit or non finite.
    ///     GetScheduleData is used to determine which.
    /// *** WARNING ***
    ///     1 - If a compound command (Noeud below) contains a runtime command, the compound command also are.
    /// </summary>
    public abstract class TCommand : TSuper
    {
        public TCommand()
        {
        }

        /// <summary>
        /// Return true if Atomic, otherwise it is runtime.
        /// </summary>
        public abstract bool IsAtomic { get; }

        /// <summary>
        /// Execute atomic part.
        /// Used only if IsAtomic return true.
        /// </summary>
        public virtual void ExecuteAtomic(World.IContextGetter contextGetter)
        {
        }

        /// <summary>
        /// Will be launched fatomically.
        /// Used only if IsAtomic return false.
        /// </summary>
        public abstract TRuntimeCmd CreateRuntimeCmd();

        /// <summary>
        ///	return the scheduler phase of the command.
        /// </summary>
        public abstract Common.RealTime.TSchedulerPhase SchedulerPhase(World.IContextGetter contextGetter);

        /// <summary>
        /// Return infos about the duration of command execution.
        /// </summary>
        public abstract TTimeInterval GetScheduleData();

        /// <summary>
        /// Walks the whole tree of sub-commands depth first, using an explicit stack instead of
        /// recursion. Each command is yielded when it is pushed, so the root itself is never
        /// yielded and a child is yielded before its own children are scanned.
        /// </summary>
        public IEnumerable<TCommand> SubCommandsLevelN()
        {
            var stack = new TStack<TCommand>();
            stack.Push(this);

            while (stack.Count > 0)
            {
                // Do we have fields which are commands ?
                var commandFound = stack.Pop();
                var typeData = TODX.GetSingleton().GetTypeData(commandFound.GetType());
                foreach (var field in typeData.FieldInfoArray)
                {
                    // Only class-typed fields other than string can hold commands, so value-typed
                    // fields and strings are skipped.
                    if (field.FieldType != typeof(string) && field.FieldType.IsClass)
                    {
                        // Generic TList fields are matched by type name, so a list type with
                        // another name is treated as a plain field and its items are never
                        // visited.
                        if (field.FieldType.Name == "TList`1" && field.FieldType.IsGenericType)
                        {
                            var tempValue = field.GetValue(commandFound);
                            if (tempValue == null)
                                continue;

                            var tempList = tempValue as System.Collections.IEnumerable;

                            // A list of int cannot hold commands, so it is skipped before being
                            // enumerated.
                            if (typeData.GetGenericTypeOfList(field) == typeof(int))
                                continue;

                            foreach (var command in tempList)
                            {
                                // Items that are not commands are ignored without error.
                                if (command is TCommand)
                                {
                                    stack.Push(command as TCommand);
                                    yield return command as TCommand;
                                }
                            }
                        }
                        else
                        {
                            var tempValue = field.GetValue(commandFound);
                            if (tempValue != null && tempValue is TCommand)
                            {
                                stack.Push(tempValue as TCommand);
                                yield return tempValue as TCommand;
                            }
                        }
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Stops at the first sub-command found, because the enumeration is lazy and the rest of
        /// the tree is never walked.
        /// </summary>
        public bool HasSubCommand()
        {
            foreach (var c in SubCommandsLevelN())
                return true;
            return false;
        }

        /// <summary>
        /// Lists only the direct children of this command, each paired with the field that holds
        /// it. A list field yields one pair per command item, so one field can show up several
        /// times.
        /// </summary>
        public IEnumerable<TPair<FieldInfo, TCommand>> SubCommandsLevel1()
        {
            var typeData = TODX.GetSingleton().GetTypeData(this.GetType());
            foreach (var field in typeData.FieldInfoArray)
            {
                if (field.FieldType != typeof(string) && field.FieldType.IsClass)
                {
                    if (field.FieldType.Name == "TList`1" && field.FieldType.IsGenericType)
                    {
                        var tempValue = field.GetValue(this);
                        if (tempValue == null)
                            continue;

                        var tempList = tempValue as System.Collections.IEnumerable;

                        if (typeData.GetGenericTypeOfList(field) == typeof(int))
                            continue;


                        foreach (var command in tempList)
                        {
                            if (command is TCommand)
                            {
                                yield return new TPair<FieldInfo, TCommand>(field, command as TCommand);
                            }
                        }
                    }
                    else
                    {
                        var tempValue = field.GetValue(this);
                        if (tempValue != null && tempValue is TCommand)
                        {
                            yield return new TPair<FieldInfo, TCommand>(field, tempValue as TCommand);
                        }
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Reduce the command.
        /// L'utilisation IFP n'est pas OBLIGATOIRE.
        /// </summary>
        public virtual TCommand Reduce_IFP(ECommandEncapsulator commandEncapsulator)
        {
            // By default a command reduces to itself. A null result means the command vanishes
            // from its parent.
            return this;
        }
    }
}
