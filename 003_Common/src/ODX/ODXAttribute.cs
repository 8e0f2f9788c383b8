using System;

namespace Common.ODX
{
    /// <summary>
    /// Data for a given field is exported in ODX.
    /// </summary>
    public class ODXAttribute : Attribute
    {
         /// <summary>
         /// Marker only; its presence on a field is all it carries.
         /// </summary>
         public ODXAttribute()
        {
        }
    }
}
