/*
 * Base types for parsed boolean expressions: each node evaluates itself using a callback that
 * decides the truth of a name, renders itself as text, and adds the names it uses to a list. A
 * constant node ignores the callback, and a combine node holds two operands and collects names
 * from the left one first.
 */
using System;
using Common.Generic;
using Common.Base;

namespace Common.ODX
{
    public abstract class TOperationBoolean : TSuper
    {
        public abstract string ToReadable();

        public abstract bool IsTrue(System.Func<string, bool> evaluateFunc);
        public abstract void FillDataList(TList<string> list);
    }

    public class TOperationBooleanConst : TOperationBoolean
    {
        bool m_Const;

        public TOperationBooleanConst(bool _const)
        {
            m_Const = _const;
        }

        /// <summary>
        /// The callback is never called for a constant.
        /// </summary>
        public override bool IsTrue(System.Func<string, bool> evaluateFunc)
        {
            return m_Const;
        }

        public override string ToReadable()
        {
            return m_Const.ToString();
        }

        public override void FillDataList(TList<string> list)
        {
            // Aucune info a récupérer
        }
    }

    public abstract class TOperationBooleanCombine : TOperationBoolean
    {
        protected TOperationBoolean m_Operation1;
        protected TOperationBoolean m_Operation2;

        public TOperationBooleanCombine(TOperationBoolean operation1, TOperationBoolean operation2)
        {
            m_Operation1 = operation1;
            m_Operation2 = operation2;
        }

        public override void FillDataList(TList<string> list)
        {
            m_Operation1.FillDataList(list);
            m_Operation2.FillDataList(list);
        }
    }
}
