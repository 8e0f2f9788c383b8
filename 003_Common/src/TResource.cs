/*
 * Holds an immutable description of a resource: its id, name, icon number and stable and editable
 * flags, all fixed by the constructor and exposed as readonly fields.
 */
using Common.Base;
using Common. Generic ;
using Common. Unit;

namespace Common. World
{
    public class TResource : TSuper
    {
        #region members
        public readonly int Id;
        public readonly string Name;
        public readonly bool IsStable;
        public readonly int Icon;
        public readonly bool IsEditable;
        #endregion

        #region constructor
        public TResource(int id, string name, bool isStable, int icon, bool isEditable)
        {
            Id = id;
            Name = name;
            IsStable = isStable;
            Icon = icon;
            IsEditable = isEditable;
        }
        #endregion
    }
}
