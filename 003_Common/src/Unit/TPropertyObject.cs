/*
 * Wraps an arbitrary TSuper object as a unit property. Assigning ObjectValue acts only on a real
 * change: it logs the new value in one-line serialized form, adds a TCommandSetPropertyObject to
 * the world's action log when PrepareLog is set, notifies the world, and only then stores the
 * value and raises the change event. Save and Load round-trip the value through
 * TSavePropertyObject.
 */
using System;
using System.Xml.Serialization;

using Common.CommandProtocol;
using Common.Delaunay;

namespace Common.Unit
{
	public class TPropertyObject : TProperty
	{
		private TSuper m_Object;
		public TPropertyObject(TUnit unit, TPropertyType propertyType)
			: base(unit, propertyType)
		{
			m_Object = null;
		}

		public TSuper ObjectValue
		{
			get { return m_Object; }
			set
			{
				// A null-to-null assignment does nothing; from a non-null current value, any value
				// that AreClones does not report as a clone counts as a change.
				if ((m_Object == null && value != null)
					|| (m_Object != null && !Common.ODX.TODX.GetSingleton().AreClones(m_Object, value)))
				{
					Unit.World.Log(2, () =>
						{
							string asString = "NULL";
							if (value != null)
							{
								asString = Common.ODX.TODX.GetSingleton().SerializeObjectToString(value, new Common.ODX.TODXEncoderAsStringOneLine());
							}
							return Unit.Log() + " sets its property " + PropertyType.ODXName() + " to " + asString;
						});

					if (Unit.World.PrepareLog)
					{
						TCommandSetPropertyObject tCommandSetPropertyObject = new TCommandSetPropertyObject();
						tCommandSetPropertyObject.UnitId = Unit.Id;
						tCommandSetPropertyObject.TargetObject = value;
						// The command names this property by its position in the unit's
						// PropertyList.
						tCommandSetPropertyObject.PropertyIndice = Unit.PropertyList.IndexOf(this);
						Unit.World.ActionLog.AddCommand(tCommandSetPropertyObject);
					}

					Unit.World.OnUnitUpdated(Unit);

					m_Object = value;
					OnPropertyChanged();
				}
			}
		}

		internal override TSaveProperty Save()
		{
			TSavePropertyObject tSavePropertyObject = new TSavePropertyObject();
			tSavePropertyObject.Fill(this);
			return tSavePropertyObject;
		}
		internal override void Load(TSaveProperty saveProperty, Common.Generic.TDictionary<int, TUnit> unitDico)
		{
			// Goes through the setter, so loading also logs, records a command and notifies the
			// world.
			ObjectValue = (saveProperty as TSavePropertyObject).Object;
		}

		public override string GetDebugString()
		{
			string asString = "NULL";
			if (ObjectValue != null)
			{
				asString = Common.ODX.TODX.GetSingleton().SerializeObjectToString(ObjectValue, new Common.ODX.TODXEncoderAsStringOneLine());
			}
			return PropertyType.ODXName() + ": " + asString;
		}	
	}
}
