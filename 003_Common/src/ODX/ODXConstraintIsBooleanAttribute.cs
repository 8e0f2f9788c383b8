/*
 * Boolean constraint that accepts every value without an error. Its constraint doc is null, so
 * tooltips show only the field name and tip.
 */
using Common.Generic;
using Common.Helper;
using Common.Unit;
using Common.World;
using Common.Geom;
using Common.CommandBase;

namespace Common.ODX
{
    /// <summary>
    /// Constriant that is always true.
    /// </summary>
    public class ODXConstraintIsBooleanAttribute : ODXConstraintBooleanAttribute
    {
        public override bool IsOk(bool value, out string error)
        {
            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                // Null concatenates as empty in ToolTipMessage. A tip "T" on field IsVerdana
                // yields "IsVerdana: T " with a trailing space.
                return null;
            }
        }
    }
}
