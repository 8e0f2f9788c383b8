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
    /// An that constraints Object values.
    /// </summary>
    public abstract class ODXConstraintObjectAttribute : ODXConstraintAttribute
    {
        /// <summary>
        /// IsOk
        /// </summary>
        /// <param name="odx"></param>
        /// <param name="getFXByIdOrNull"></param>
        /// <param name="getResourceByIdOrNull"></param>
        /// <param name="worldOrNull"></param>
        /// <param name="value"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public abstract bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, object value, out string error);
    }
}
