/*
 * Base for atomic commands that act on one unit. Subclasses call GetUnit_IFP, which resolves the
 * unit by world id when UnitId is positive and otherwise through the context's local variables. It
 * returns null when nothing matches, and a non-master world also logs the miss.
 */
using Common.CommandBase;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public abstract class TCommandAtomicOnUnit : TCommandAtomic
    {
        /// <summary>
        /// World-wide unit id. When it is positive it is used and UnitLocalVariableId is ignored.
        /// </summary>
        [ODX]
        public int UnitId;
        /// <summary>
        /// Consulted only when UnitId is 0 or negative. For example, UnitId 0 with
        /// UnitLocalVariableId 3 reads local variable 3.
        /// </summary>
        [ODX]
        public int UnitLocalVariableId;

        public TCommandAtomicOnUnit()
            : base()
        {
        }

        public TCommandAtomicOnUnit(int unitId)
            : this()
        {
            UnitId = unitId;
        }

        protected TUnit GetUnit_IFP(IContextGetter contextGetter)
        {
            TUnit atomicOnUnit = null;

            if (UnitId > 0)
            {
                if (contextGetter.World.UnitDico.ContainsKey(UnitId))
                {
                    atomicOnUnit = contextGetter.World.UnitDico[UnitId];
                }
                else
                {
                    // Only non-master worlds log an unknown id; on the master the miss simply
                    // yields null. The message is handed to Log as a lambda rather than a built
                    // string.
                    if (contextGetter.World.IsMaster == false)
                    {
                        contextGetter.World.Log(-1, () => "Message to unknown slave Unit " + UnitId);
                    }
                }
            }
            else
            {
                if (contextGetter.LocalVariable.GetUnit(UnitLocalVariableId) != null)
                {
                    atomicOnUnit = contextGetter.LocalVariable.GetUnit(UnitLocalVariableId);
                }
                else
                {
                    if (contextGetter.World.IsMaster == false)
                    {
                        contextGetter.World.Log(-1, () => "Message to unknown slave Unit local variable " + UnitLocalVariableId);
                    }
                }
            }
            return atomicOnUnit;
        }
    }
}
