/*
 * Parallel node: all children start together and the whole command ends when all of them are done.
 * It is atomic only if every child is, schedule data folds child intervals with ParallelWith, and
 * reduction flattens nested parallels into a single list.
 */
using Common.ODX;
using Common.World;
using Common.Generic;

namespace Common.CommandBase
{
    /// <summary>
    /// Parallel.
    /// </summary>
    [ODXDoc(Name="Parallel", Tip="Launch all actions together, and stop when they are all completed.")]
    public class TCommandParallel : TCommandNode
    {
        public TCommandParallel()
        {
        }

        public TCommandParallel(params TCommand[] commandArray)
        {
            List = new TList<TCommand>();
            foreach (var c in commandArray)
                List.Add(c);
        }

        /// <summary>
        /// Peut être atomic (peut être pas)
        /// </summary>
        public override bool IsAtomic
        {
            get
            {
                // One runtime child makes the whole node runtime; an empty list counts as atomic.
                for (int i = 0; i < List.Count; ++i)
                {
                    var command = List[i];
                    if (!command.IsAtomic)
                        return false;
                }
                return true;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            // List must be non-empty, as List[0] seeds the fold.
            var currentScheduleData = List[0].GetScheduleData();

            for (int i = 1; i < List.Count; ++i)
            {
                var command = List[i];
                currentScheduleData = currentScheduleData.ParallelWith(List[i].GetScheduleData());
            }

            return currentScheduleData;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdParallel(this);
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            // Children run one after another in list order; a context killed by one child stops
            // the remaining ones.
            for (int i = 0; i < List.Count; ++i)
            {
                TCommand c = List[i];
                c.ExecuteAtomic(contextGetter);
                if (contextGetter.Killed)
                    return;
            }
        }

        public override TCommand Reduce_IFP(ECommandEncapsulator commandEncapsulator)
        {
            if (List != null)
            {
                var list = new TList<TCommand>();

                for (int i = 0; i < List.Count; ++i)
                {
                    var command = List[i];
                    // Children are reduced with the Parallel encapsulator; a child reduced to a
                    // parallel has its list spliced in, e.g. Parallel(A, Parallel(B, C)) becomes
                    // Parallel(A, B, C), and null results are dropped.
                    var reducedCommand = command.Reduce_IFP(ECommandEncapsulator.Parallel);
                    if (reducedCommand != null)
                    {
                        if (reducedCommand is TCommandParallel)
                        {
                            list.AddRange((reducedCommand as TCommandParallel).List);
                        }
                        else
                        {
                            list.Add(reducedCommand);
                        }
                    }
                }

                // The list is replaced in place: more than one child keeps the node, one child
                // replaces it, none reduces it to null.
                List.Clear();
                List.AddRange(list);
                if (List.Count > 1)
                    return this;
                else if (List.Count == 1)
                    return List[0];
                else
                    return null;
            }
            return null;
        }
    }
}
