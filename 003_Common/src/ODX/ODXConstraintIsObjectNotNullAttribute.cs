/*
 * Object-field constraints for the ODX checker. The first rejects null. The second also rejects
 * null and otherwise checks the object's own field constraints through the type data that TODX
 * holds for its runtime type. The third accepts null but checks the object's fields when one is
 * present. Nested failures are wrapped with the object's type name, so errors from deeper objects
 * are chained line by line.
 */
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
    /// Constriant that an object has not null value.
    /// </summary>
    public class ODXConstraintIsObjectNotNullAttribute : ODXConstraintObjectAttribute
    {
        /// <summary>
        /// Checks presence only; the object's own fields are not inspected.
        /// </summary>
        public override bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, object value, out string error)
        {
            if (value != null)
            {
                error = null;
                return true;
            }

            // The error text is the same as ConstraintDoc, "Field can't be null".
            error = ConstraintDoc;
            return false;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "Field can't be null";
            }
        }
    }

    /// <summary>
    /// Constriant that an object has not null value.
    /// </summary>
    public class ODXConstraintIsObjectNotNullAndConstraintOKAttribute : ODXConstraintIsObjectNotNullAttribute
    {
        public override bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, object value, out string error)
        {
            if (value != null)
            {
                // The lookup uses the runtime type, so a subclass value is checked against its own
                // constraints rather than the declared field type's.
                var typeData = odx.GetTypeData(value.GetType());

                var ok = typeData.CheckConstraintIsOk(value as TSuper, getFXByIdOrNull, getResourceByIdOrNull, worldOrNull, out error);
                if (ok)
                {
                    error = null;
                    return true;
                }

                // Prefixes the nested error with the type name and a newline. For example, a
                // failing nested value of type TFoo gives "Bad constraint on object of type TFoo:"
                // followed by the inner message on the next line.
                error = "Bad constraint on object of type " + value.GetType().Name + ": " + Environment.NewLine + error;
                return false;
            }

            // A literal is used because this class's ConstraintDoc describes both rules and would
            // misstate this failure.
            error = "Field can't be null";
            return false;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "Field can't be null, and its contraints should be OK.";
            }
        }
    }

    /// <summary>
    /// Constriant objects contents
    /// </summary>
    public class ODXConstraintIsObjectNullOrConstraintOKAttribute : ODXConstraintObjectAttribute
    {
        public override bool IsOk(TODX odx, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull, TWorld worldOrNull, object value, out string error)
        {
            if (value != null)
            {
                var typeData = odx.GetTypeData(value.GetType());

                var ok = typeData.CheckConstraintIsOk(value as TSuper, getFXByIdOrNull, getResourceByIdOrNull, worldOrNull, out error);
                if (ok)
                {
                    error = null;
                    return true;
                }

                error = "Bad constraint on object of type " + value.GetType().Name + ": " + Environment.NewLine + error;
                return false;
            }

            // A null value passes, which is the only difference from the not-null variant above.
            error = null;
            return true;
        }

        public override string ConstraintDoc
        {
            get
            {
                return "Field can be null, or its contraints should be OK.";
            }
        }
    }
}
