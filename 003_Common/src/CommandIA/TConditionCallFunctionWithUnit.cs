/*
 * Wraps a caller-supplied predicate as a condition. IsTrue passes the context's unit to m_Func and
 * returns its answer, so a null m_Func throws NullReferenceException when evaluated.
 */
using System;
using Common.CommandBase;
using Common.Unit;
using Common.World;
using Common.ODX;

namespace Common.CommandIA
{
    public class TConditionCallFunctionWithUnit : TCondition
    {
        public Func<TUnit,bool> m_Func;

        public TConditionCallFunctionWithUnit(Func<TUnit, bool> func)
        {
            m_Func = func;
        }

        public override bool IsTrue(IContextGetter contextGetter)
        {
            bool result = m_Func(contextGetter.Unit);
            return result;
        }
    }
}
