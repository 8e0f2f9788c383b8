/*
 * Saved forms of unit properties, one class per property kind. Each Fill reads the value from the
 * matching TProperty subclass; unit references are reduced to ids and lists to strings so they can
 * be written as [ODX] fields.
 */
using System;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.ODX;

namespace Common.Unit
{
	public abstract class TSaveProperty : TSuper
	{
		/// <summary>
		/// The property passed in must be the kind this class pairs with; with a mismatched one the
		/// as cast gives null and the read throws.
		/// </summary>
		internal abstract void Fill(TProperty property);
	}

	public class TSavePropertyInt : TSaveProperty
	{
		[ODX]
		public int Int;

		internal override void Fill(TProperty property)
		{
			Int = (property as TPropertyInt).IntValue;
		}
	}
	public class TSavePropertyDouble : TSaveProperty
	{
		[ODX]
		public double Double;

		internal override void Fill(TProperty property)
		{
			Double = (property as TPropertyDouble).DoubleValue;
		}
	}
	public class TSavePropertyVector2D : TSaveProperty
	{
		[ODX]
		public TVector2D Vector2D;

		internal override void Fill(TProperty property)
		{
			Vector2D = (property as TPropertyVector2D).Vector2DValue;
		}
	}
	public class TSavePropertyUnit : TSaveProperty
	{
		/// <summary>
		/// 0 means the property held no unit.
		/// </summary>
		[ODX]
		public int UnitId = 0;

		internal override void Fill(TProperty property)
		{
			if ((property as TPropertyUnit).UnitValue != null)
			{
				UnitId = (property as TPropertyUnit).UnitValue.Id;
			}
			else
			{
				UnitId = 0;
			}
		}
	}
	public class TSavePropertyUnitList : TSaveProperty
	{
		[ODX]
		public string SaveUnitList;

		internal override void Fill(TProperty property)
		{
			// The unit list is saved as the id string the property itself produces.
			SaveUnitList = (property as TPropertyUnitList).GetIdListAsString();
		}
	}
	public class TSavePropertyIntList : TSaveProperty
	{
		[ODX]
		public int Version;
		[ODX]
		public string IntListAsString;

		internal override void Fill(TProperty property)
		{
			// The list and its Version are saved together.
			IntListAsString = THelperIntList.ConvertToString((property as TPropertyIntList).IntList);
			Version = (property as TPropertyIntList).Version;
		}
	}
	public class TSavePropertyString : TSaveProperty
	{
		[ODX]
		public string String;

		internal override void Fill(TProperty property)
		{
			String = (property as TPropertyString).StringValue;
		}
	}
	public class TSavePropertyBool : TSaveProperty
	{
		[ODX]
		public bool Bool;

		internal override void Fill(TProperty property)
		{
			Bool = (property as TPropertyBool).BoolValue;
		}
	}
	public class TSavePropertyObject : TSaveProperty
	{
		/// <summary>
		/// Holds the same object reference as the property, not a copy.
		/// </summary>
		[ODX]
		public TSuper Object;

		internal override void Fill(TProperty property)
		{
			Object = (property as TPropertyObject).ObjectValue;
		}
	}
}
