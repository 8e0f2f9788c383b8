using System;
using System.Reflection;
using Common.Generic;
using Common.Helper;
using Common.Unit;
using Common.World;

namespace Common.ODX
{
    /// <summary>
    /// Contraints a given field
    /// </summary>
    public abstract class ODXConstraintAttribute : Attribute
    {
        /// <summary>
        /// When set to TRUE, designer can't edit, even if constraint allows it.
        /// </summary>
        public bool IsNotEditable
        {
            // IsNotEditable and IsReadOnly are separate flags; this class reads neither.
            get;
            set;
        }

        /// <summary>
        /// When set to TRUE, designer can't edit, even if constraint allows it.
        /// </summary>
        public bool IsReadOnly
        {
            get;
            set;
        }

        /// <summary>
        /// When set to TRUE, This field is not used anymore.
        /// </summary>
        public bool IsDeprecated
        {
            get;
            set;
        }

        /// <summary>
        /// Label to display in IHM to the designer.
        /// Could be null if we don't want custom tips.
        /// </summary>
        public string Tip
        {
            get;
            set;
        }

        /// <summary>
        /// A Tip of "Width in pixels." gives "Width: Width in pixels. " followed by the doc; a null
        /// ConstraintDoc, as for booleans, adds nothing.
        /// </summary>
        public string ToolTipMessage(FieldInfo fieldInfo)
        {
            if (Tip != null)
            {
                return fieldInfo.Name + ": " + Tip + " " + ConstraintDoc;
            }

            return fieldInfo.Name + ": " + ConstraintDoc;
        }

        public abstract string ConstraintDoc
        {
            get;
        }
    }

    /// <summary>
    /// Contraint instance creation
    /// </summary>
    public class ODXConstraintMethodAttribute : Attribute
    {
        /// <summary>
        /// Marker only; it carries no data.
        /// </summary>
        public ODXConstraintMethodAttribute()
        {
        }
    }
}
