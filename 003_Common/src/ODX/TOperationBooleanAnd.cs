using System;

namespace Common.ODX
{
    /// <summary>
    /// Represents a boolean AND operation
    /// </summary>
    public class TOperationBooleanAnd : TOperationBooleanCombine
    {
        public TOperationBooleanAnd(TOperationBoolean operation1, TOperationBoolean operation2):
            base(operation1, operation2)
        {
        }

        /// <summary>
        /// Is operation True?
        /// </summary>
        /// <param name="evaluateFunc">Function for evaluation of variables</param>
        /// <returns>true if operation is true</returns>
        public override bool IsTrue(Func<string, bool> evaluateFunc)
        {
            // When the first operand is false, the second is never evaluated, so the lookup is not
            // called for its flags.
            return (m_Operation1.IsTrue(evaluateFunc)) && (m_Operation2.IsTrue(evaluateFunc));
        }

        /// <summary>
        /// Convert to readble string
        /// </summary>
        /// <returns>Converted string</returns>
        public override string ToReadable()
        {
            // The parentheses keep the grouping visible, e.g. AND over an OR reads "((A | B) &
            // C)".
            return "(" + m_Operation1.ToReadable() + " & " + m_Operation2.ToReadable() + ")";
        }
    }
}
