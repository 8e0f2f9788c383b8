/*
 * Defines small value objects that each describe one dynamic unit info entry: an empty entry, a
 * min-max range, a min-max percentage range and a value-over-maximum proportion. Each kind turns
 * itself into display text and compares itself by kind and exact values. Each also exposes a
 * numeric min and max through the abstract base. TDynamicInfo stores these items and compares them
 * entry by entry through IsEqual.
 */
namespace Common.Unit
{
    using System.Globalization;

    /// <summary>
    /// Base of every dynamic info item; subclasses supply the text, the equality test and the
    /// numeric bounds.
    /// </summary>
    public abstract class TDynamicInfoItem : TSuper
    {
        public abstract string ToDisplayableString();

        public abstract bool IsEqual(TDynamicInfoItem item);

        public abstract double GetMin();

        public abstract double GetMax();

        public TDynamicInfoItem()
        {
        }
    }

    public class TDynamicInfoEmpty : TDynamicInfoItem
    {
        public TDynamicInfoEmpty()
        {
        }

        public override string ToDisplayableString()
        {
            return "";
        }

        public override bool IsEqual(TDynamicInfoItem item)
        {
            // Any two empty items are equal, since they carry no data; the is test also accepts
            // subclasses.
            if (item is TDynamicInfoEmpty)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public override double GetMin()
        {
            // An empty item reports the range 0 to 0.
            return 0;
        }

        public override double GetMax()
        {
            return 0;
        }
    }

    public class TDynamicInfoItemMinMax : TDynamicInfoItem
    {
        public readonly double Min;
        public readonly double Max;

        public TDynamicInfoItemMinMax(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public override string ToDisplayableString()
        {
            // Equal bounds collapse to one number: Min 3, Max 3 gives "3", while Min 2, Max 5.5
            // gives "2~5.5". The invariant culture keeps the decimal point a dot whatever the
            // machine locale.
            if (Min == Max)
            {
                return Min.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                return Min.ToString(CultureInfo.InvariantCulture) + "~" + Max.ToString(CultureInfo.InvariantCulture);
            }
        }

        public override bool IsEqual(TDynamicInfoItem item)
        {
            // Equal only to an item of this kind, or a subclass, whose bounds match exactly;
            // doubles are compared with ==, so 0.1+0.2 and 0.3 differ.
            if (item is TDynamicInfoItemMinMax &&
                (item as TDynamicInfoItemMinMax).Min == Min &&
                (item as TDynamicInfoItemMinMax).Max == Max)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override double GetMin()
        {
            return (double)Min;
        }

        public override double GetMax()
        {
            return (double)Max;
        }
    }

    public class TDynamicInfoItemMinMaxPercent : TDynamicInfoItem
    {
        public readonly double Min;
        public readonly double Max;

        public TDynamicInfoItemMinMaxPercent(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public override string ToDisplayableString()
        {
            // Same layout as the plain range, with a percent sign after each bound: (10, 10) gives
            // "10%", (10, 20) gives "10%~20%".
            if (Min == Max)
            {
                return Min.ToString(CultureInfo.InvariantCulture) + "%";
            }
            else
            {
                return Min.ToString(CultureInfo.InvariantCulture) + "%~" + Max.ToString(CultureInfo.InvariantCulture) + "%";
            }
        }

        public override bool IsEqual(TDynamicInfoItem item)
        {
            // A percent range never equals a plain range with the same numbers, because the type
            // test checks for this kind.
            if (item is TDynamicInfoItemMinMaxPercent &&
                (item as TDynamicInfoItemMinMaxPercent).Min == Min &&
                (item as TDynamicInfoItemMinMaxPercent).Max == Max)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override double GetMin()
        {
            return (double)Min;
        }

        public override double GetMax()
        {
            return (double)Max;
        }

    }

    public class TDynamicInfoItemProportion : TDynamicInfoItem
    {
        public readonly double Value;
        public readonly double Max;

        public TDynamicInfoItemProportion(double value, double max)
        {
            Value = value;
            Max = max;
        }

        public override string ToDisplayableString()
        {
            // Always shown as value over maximum, even when the two are equal: (3, 5) gives "3/5".
            return Value.ToString(CultureInfo.InvariantCulture) + "/" + Max.ToString(CultureInfo.InvariantCulture);
        }

        public override bool IsEqual(TDynamicInfoItem item)
        {
            if (item is TDynamicInfoItemProportion &&
                (item as TDynamicInfoItemProportion).Value == Value &&
                (item as TDynamicInfoItemProportion).Max == Max)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The bounds are fixed at 0 and 1 whatever Value and Max hold, unlike the range kinds,
        /// which return their own fields.
        /// </summary>
        public override double GetMin()
        {
            return 0;
        }

        public override double GetMax()
        {
            return 1;
        }
    }
}
