using System;
using Common.Generic;
using Common.Helper;
using Common.Unit;
using Common.World;

namespace Common.ODX
{
    /// <summary>
    /// Documents a given type
    /// </summary>
    public class ODXDocAttribute : Attribute
    {
        /// <summary>
        /// Label to display in IHM to the designer
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Label to display in IHM to the designer
        /// </summary>
        public string Tip
        {
            get;
            set;
        }

        /// <summary>
        /// Name and Tip are set as named arguments, as in [ODXDoc(Name = ..., Tip = ...)], and stay
        /// null if omitted.
        /// </summary>
        public ODXDocAttribute()
        {
        }
    }
}
