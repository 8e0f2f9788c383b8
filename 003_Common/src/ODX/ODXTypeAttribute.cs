using System;

namespace Common.ODX
{
    /// <summary>
    /// Marks a type whose ODX fields all carry their own constraint (ODXPropertyOrField).
    /// </summary>
    public class ODXTypeAttribute : Attribute
    {
        public bool HasConstraints
        {
            get;
            set;
        }
    }
}
