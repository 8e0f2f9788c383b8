/*
 * Sequence node: children run one after another and the whole command ends after the last. It is
 * atomic only if every child is, schedule data chains child intervals with SequenceWith, and
 * reduction flattens nested sequences while keeping their order.
 */
using Common.ODX;
using Common.World;
using Common.Generic;

namespace Common.CommandBase
{
    /// <summary>
    ///	Command sequence.
    ///	Launches sub commands sequentially.
    /// </summary>
    [ODXDoc(Name="Sequence", Tip="Play actions one after the other.")]
    public class TCommandSequence : TCommandNode
    {
        public TCommandSequence()
            : base()
        {
        }

        public TCommandSequence(params TCommand[] commandArray)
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
                // Any runtime child makes the sequence runtime; an empty list counts as atomic.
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
            // List must be non-empty, as List[0] seeds the fold; intervals are chained in list
            // order.
            var currentScheduleData = List[0].GetScheduleData();

            for (int i = 1; i < List.Count; ++i)
            {
                var command = List[i];
                currentScheduleData = currentScheduleData.SequenceWith(List[i].GetScheduleData());
            }

            return currentScheduleData;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdSequence(this);
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            // All children are atomic here; they run in list order, and a context killed by one
            // child stops the rest, e.g. [A, B, C] with A killing the context runs only A.
            for (int i = 0; i < List.Count; ++i)
            {
                TCommand c = List[i];
                c.ExecuteAtomic(contextGetter);
                //	There is no runtime command.
                //	We have to execute all commands atomically.
                if (contextGetter.Killed)
                {
                    return;
                }
            }
        }

        public override TCommand Reduce_IFP(ECommandEncapsulator commandEncapsulator)
        {
            if (List != null)
            {
                var l = new TList<TCommand>();

                for (int i = 0; i < List.Count; ++i)
                {
                    var command = List[i];
                    // Children are reduced as Sequence; a nested sequence has its children spliced
                    // in at its position, so Seq(A, Seq(B, C), D) becomes Seq(A, B, C, D), and
                    // null results are dropped.
                    var reducedCommand = command.Reduce_IFP(ECommandEncapsulator.Sequence);
                    if (reducedCommand != null)
                    {
                        if (reducedCommand is TCommandSequence)
                        {
                            l.AddRange((reducedCommand as TCommandSequence).List);
                        }
                        else
                        {
                            l.Add(reducedCommand);
                        }
                    }
                }

                // The list is rewritten in place; a single remaining child replaces the sequence
                // and an empty list reduces it to null.
                List.Clear();
                List.AddRange(l);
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
