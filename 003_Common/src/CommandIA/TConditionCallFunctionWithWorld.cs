/*
 * Wraps a caller-supplied predicate over the world as a condition. IsTrue passes the context's
 * world to m_Func and returns its answer; a null delegate throws when evaluated.
 */
using System;
using Common.CommandBase;
using Common.World;
using Common.ODX;

namespace Common.CommandIA
{
    public class TConditionCallFunctionWithWorld : TCondition
    {
        public Func<TWorld,bool> m_Func;

        public TConditionCallFunctionWithWorld(Func<TWorld, bool> func)
        {
            m_Func = func;
        }

        public override bool IsTrue(IContextGetter contextGetter)
        {
            bool result = m_Func(contextGetter.World);
            return result;
        }
    }
}
