/*
 * Common base for list-based compound commands: it holds the child List, reports no scheduler
 * phase, validates children in order, and offers a reduction that reduces every child and
 * collapses the node according to how many remain. Subclasses supply atomicity, schedule data and
 * execution.
 */
using System.Collections.Generic;
using Common.CommandScript;
using Common.World;
using Common.Interface;
using Common.Generic;
using Common.ODX;

namespace Common.CommandBase
{
    /// <summary>
    /// Noeud commande.
    /// </summary>
    public abstract class TCommandNode : TCommand, IScriptCommand
    {
        [ODX]
        [ODXConstraintIsListNotEmptyAndConstraintOK(IsNotEditable = true)]
        public TList<TCommand> List;
        
        public TCommandNode()
            : base()
        {
        }

        public override Common.RealTime.TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return null;
        }

        public bool IsValid(Common.World.TWorld world, out string error)
        {
            if (List != null)
            {
                // Stops at the first invalid child and returns its error; an empty list passes
                // this check.
                foreach (var item in List)
                {
                    if (! (item as IScriptCommand).IsValid(world, out error))
                        return false;
                }
                error = null;
                return true;
            }
            else
            {
                error = "List can't be NULL";
                return false;
            }
        }

        public void SetLogScript(Common.Interface.ILog logScriptOrNull)
        {
            // DO NOTHING !!!
        }

        public override TCommand Reduce_IFP(ECommandEncapsulator commandEncapsulator)
        {
            if (List != null)
            {
                var l = new TList<TCommand>();

                for (int i = 0; i < List.Count; ++i)
                {
                    var command = List[i];

                    // Children are reduced as Other and null results are dropped, without
                    // flattening nested nodes.
                    var reducedCommand = command.Reduce_IFP(ECommandEncapsulator.Other);
                    if (reducedCommand != null)
                    {
                        l.Add(reducedCommand);
                    }
                }

                // List is rewritten in place; with one child left the child itself is returned,
                // e.g. a node holding A and a B that reduces to null reduces to A, and with none
                // left the node reduces to null.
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
