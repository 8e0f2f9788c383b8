using System;
using Common.Generic;
using Common.Helper;
using Common.Unit;
using Common.World;
using Common.Geom;
using Common.CommandBase;

namespace Common.ODX
{
    /// <summary>
    /// An that constraints Boolean values.
    /// </summary>
    public abstract class ODXConstraintBooleanAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// True if value is OK.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(bool value, out string error);
    }
}
