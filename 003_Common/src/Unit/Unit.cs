/*
 * Stores one double as a TDynamicInfoItem, prints it in invariant culture (the second class adds
 * "%"), and reports it as both minimum and maximum.
 */
using System.Globalization;

namespace Common.Unit
{
	// Расширяет класс TDynamicInfoItem значением
	public class TDynamicInfoItemValue : TDynamicInfoItem
	{
		public readonly double Value;
		public TDynamicInfoItemValue(double value) { Value = value; }
		/// <summary>
		/// A dot separates decimals in any locale, so 2.5 prints as "2.5".
		/// </summary>
		public override string ToDisplayableString() { return Value.ToString(CultureInfo.InvariantCulture); }
		/// <summary>
		/// Exact double comparison, so NaN never equals itself.
		/// </summary>
		public override bool IsEqual(TDynamicInfoItem item) { return (item is TDynamicInfoItemValue) && ((item as TDynamicInfoItemValue).Value == Value); }
		/// <summary>
		/// Minimum and maximum are equal, giving a zero-width range.
		/// </summary>
		public override double GetMin() { return Value; }
		public override double GetMax() { return Value; }
	}
	
	// Расширяет класс TDynamicInfoItem значением со знаком процента
	public class TDynamicInfoItemValuePercent : TDynamicInfoItem
	{
		public readonly double Value;
		public TDynamicInfoItemValuePercent(double value) { Value = value; }
		public override string ToDisplayableString() { return Value.ToString(CultureInfo.InvariantCulture)+"%"; }
		
		public override bool IsEqual(TDynamicInfoItem item)
		{
			// A plain value item with the same number does not match.
			return (item is TDynamicInfoItemValuePercent) && ((item as TDynamicInfoItemValuePercent).Value == Value);
		}

		public override double GetMin() { return Value; }
		public override double GetMax() { return Value; }
	}
}
