/*
 * Race node: all children start together and the whole command ends as soon as one of them ends.
 * Atomicity, schedule data and reduction are computed from the child list. When run atomically,
 * the first atomic child ends the race and any runtime children already launched are killed.
 * Reduction flattens nested races into one list.
 */
using Common.ODX;
using Common.World;
using Common.Generic;

namespace Common.CommandBase
{
    /// <summary>
    /// Race.
    /// </summary>
    [ODXDoc(Name = "Race", Tip = "Launch all actions together, and stop when one of them is completed.")]
    public class TCommandConcurrent : TCommandNode
    {
        public TCommandConcurrent()
        {
        }

        public TCommandConcurrent(params TCommand[] commandArray)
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
            // A race is atomic as soon as any child is atomic, since that child finishes at once
            // and ends the race; e.g. [runtime, atomic] is atomic.
            get
            {
                for (int i = 0; i < List.Count; ++i)
                {
                    var command = List[i];
                    if (command.IsAtomic)
                        return true;
                }
                return false;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            // List must be non-empty, as List[0] is read before the loop; child intervals are then
            // folded pairwise with ConcurrentWith, left to right.
            var currentScheduleData = List[0].GetScheduleData();

            for (int i = 1; i < List.Count; ++i)
            {
                var command = List[i];
                currentScheduleData = currentScheduleData.ConcurrentWith(List[i].GetScheduleData());
            }

            return currentScheduleData;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdConcurrent(this);
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            // Surviving runtime commands are held in rcmd while there is only one, and moved into
            // l when a second one survives, so a list is allocated only for two or more.
            TList<TRuntimeCmd> l = null;
            TRuntimeCmd rcmd = null;
            for (int i = 0; i < List.Count; ++i)
            {
                TCommand c = List[i];

                if (c.IsAtomic)
                {
                    // An atomic child wins the race at once, so later children are not started.
                    c.ExecuteAtomic(contextGetter);
                    break;
                }
                else
                {
                    var rc = c.CreateRuntimeCmd();

                    rc.Run(contextGetter);
                    // A command that was killed during Run is already finished and is not tracked.
                    if (!rc.Killed)
                    {
                        if (l != null)
                            l.Add(rc);
                        else
                        {
                            if (rcmd != null)
                            {
                                l = new TList<TRuntimeCmd>();
                                l.Add(rcmd);
                                l.Add(rc);
                                rcmd = null;
                            }
                            else
                                rcmd = rc;
                        }
                    }
                    if (contextGetter.Killed)
                        break;
                }
            }

            // Once the race is decided, every still-running child launched before the winner is
            // killed; e.g. [R1, R2, A] runs R1 and R2, executes A, then kills R1 and R2.
            if (l != null)
            {
                for (int i = 0; i < l.Count; ++i)
                {
                    var rc = l[i];
                    if (!rc.Killed)
                        rc.Kill();
                }
            }
            else if (rcmd != null)
            {
                rcmd.Kill();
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
                    // Children are reduced as Other; a child reduced to a race has its list
                    // spliced in, so Race(A, Race(B, C)) becomes Race(A, B, C), and null results
                    // are dropped.
                    var reducedCommand = command.Reduce_IFP(ECommandEncapsulator.Other);
                    if (reducedCommand != null)
                    {
                        if (reducedCommand is TCommandConcurrent)
                        {
                            l.AddRange((reducedCommand as TCommandConcurrent).List);
                        }
                        else
                        {
                            l.Add(reducedCommand);
                        }
                    }
                }

                // The list is replaced in place; one child left means the child replaces the race,
                // none means the race reduces to null.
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
