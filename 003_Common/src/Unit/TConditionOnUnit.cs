/*
 * Turns a unit condition into a general context condition: subclasses test a unit, and a context
 * without a unit returns the configured ResultIfUnitIsNull.
 */
namespace Common.Unit
{
    public abstract class TConditionOnUnit : CommandBase.TCondition
    {
        [ODX.ODX]
        [ODX.ODXConstraintIsBoolean(Tip = "If context is not a unit, this will be the result")]
        public bool ResultIfUnitIsNull;

        public abstract bool IsTrue(TUnit unit);

        public TConditionOnUnit()
        {
        }

        /// <summary>
        /// Sealed so that subclasses cannot bypass the null-unit check.
        /// </summary>
        public override sealed bool IsTrue(World.IContextGetter contextGetter)
        {
            if (contextGetter.Unit != null)
            {
                return IsTrue(contextGetter.Unit);
            }
            else
            {
                return ResultIfUnitIsNull;
            }
        }
    }
}
