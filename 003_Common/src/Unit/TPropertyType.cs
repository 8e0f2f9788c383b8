/*
 * Describes the kinds of unit property: each concrete type's CreateProperty builds the matching
 * TProperty subclass, bound to the given unit and to the type itself. Fields marked [ODX] hold the
 * per-type settings, such as editability, the editor name and kill-cascade flags.
 */
using System;

using Common.ODX;

namespace Common.Unit
{
	public abstract class TPropertyType : TSuper
	{
		[ODX]
		public bool IsEditable;
		[ODX]
		public string NameInEditor;
		public OnPropertyChanged OnPropertyChanged;

		/// <summary>
		/// Factory for the per-unit property instance; every override passes this type along so the
		/// property can reach its settings.
		/// </summary>
		public abstract TProperty CreateProperty(TUnit unit);		
	}

	public class TPropertyTypeInt : TPropertyType
	{
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyInt(unit, this);
		}
	}
	public class TPropertyTypeDouble : TPropertyType
	{
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyDouble(unit, this);
		}
	}
	public class TPropertyTypeVector2D : TPropertyType
	{
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyVector2D(unit, this);
		}
	}	
	public class TPropertyTypeUnit : TPropertyType
	{
		[ODX]
		public bool KillUnitIfContainerUnitIsKilled;
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyUnit(unit, this);
		}
	}
	public class TPropertyTypeUnitList : TPropertyType
	{
		[ODX]
		public bool KillUnitListIfContainerUnitIsKilled;
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyUnitList(unit, this);
		}
	}
	public class TPropertyTypeIntList : TPropertyType
	{
		public bool ManageVersion;
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyIntList(unit, this);
		}
	}
	public class TPropertyTypeString : TPropertyType
	{
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyString(unit, this);
		}
	}
	public class TPropertyTypeBool : TPropertyType
	{
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyBool(unit, this);
		}
	}
	public class TPropertyTypeObject : TPropertyType
	{
		public Type ObjectType;
		public override TProperty CreateProperty(TUnit unit)
		{
			return new TPropertyObject(unit, this);
		}
	}
}
