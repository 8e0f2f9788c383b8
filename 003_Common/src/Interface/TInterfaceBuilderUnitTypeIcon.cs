/*
 * Describes an ODX-exported icon for a unit type whose width and height must each be strictly
 * positive. It returns its concrete builder class name as a string and reports whether the icon is
 * square.
 */
using Common.Localization;
using Common.ODX;

namespace Common.Interface
{
    /// <summary>
    /// Display a short icon
    /// </summary>
    [ODXDoc(Name = "UnitType Icon", Tip = "Displays UnitType Icon.")]
    public class TInterfaceBuilderUnitTypeIcon : TInterfaceBuilder
    {
        [ODX]
        [ODXConstraintIsUnitType(Tip = "UnitType")]
        public int UnitType;

        [ODXConstraintIsIntStrictlyPositive(Tip = "Height in pixels.")]
        [ODX]
        public int Height;

        [ODX]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Width in pixels.")]
        public int Width;

        public TInterfaceBuilderUnitTypeIcon()
        {
        }

        public override string ConcreteInterfaceBuilderClassName
        {
            get
            {
                return "TConcreteInterfaceBuilderUnitTypeIcon";
            }
        }

        public override bool IsSquare()
        {
            // The check is exact equality with no tolerance: 32 by 32 gives true, 32 by 31 gives
            // false.
            return Width == Height;
        }
    }
}
