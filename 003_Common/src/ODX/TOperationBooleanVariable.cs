using Common.Generic;
using System;

namespace Common.ODX
{
    /// <summary>
    /// Represents a boolean operation on one variable
    /// </summary>
    public class TOperationBooleanVariable : TOperationBoolean
    {
        /// <summary>
        /// The internal data
        /// </summary>
        private string m_Data;

        public TOperationBooleanVariable(string data)
        {
            m_Data = data;
        }

        /// <summary>
        /// Is operation True?
        /// </summary>
        /// <param name="evaluateFunc">Function for evaluation of variables</param>
        /// <returns>true if operation is true</returns>
        public override bool IsTrue(Func<string, bool> evaluateFunc)
        {
            // The caller's function alone decides the flag's value; this node keeps no result, so
            // every call looks the name up again.
            return evaluateFunc(m_Data);
        }

        /// <summary>
        /// Convert to readble string
        /// </summary>
        /// <returns>Converted string</returns>
        public override string ToReadable()
        {
            return m_Data;
        }

        /// <summary>
        /// Fill TList of names
        /// </summary>
        /// <param name="list">Reference to list</param>
        public override void FillDataList(TList<string> list)
        {
            // The name added is the same string used as the lookup key and the readable text.
            list.Add(m_Data);
        }
    }
}
