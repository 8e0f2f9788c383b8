/*
 * Reads and changes a unit's PV and maximum PV, turns their ratio into a display color, and
 * declares small value objects passed to UnitType.SetFreeValue. AddOrRemovePV is the path that
 * changes PV: it clamps healing to PVMax, and it either subtracts damage or kills the unit when
 * the damage reaches its current PV. For damage or a zero delta, it also marks the danger zone of
 * the unit's people around the unit's position. Every unit color goes through the proportion
 * overload, which fades from green to red as the proportion falls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Base;
using Common.Unit;
using Common.Geom;
using Common.World;
using Common.ODX;

namespace Common.Helper
{
    /// <summary>
    /// THelperPV: helper to manage PV of units
    /// </summary>
    public class THelperPV : THelperProperty
    {
        /// <summary>
        /// <returns>True if the unit has PV, false otherwise</returns>
        /// </summary>
        public static bool HasPV(TUnit unit)
        {
            // Only checks that the property exists; unlike HasMana, it does not look at the
            // maximum.
            return DoesPropertyExists(unit, m_StringPV);
        }
        public static int GetPVMax(TUnit unit)
        {
            return GetPropertyIntValue(unit, m_StringPVMax);
        }

        /// <summary>
        /// Units without PV count as full (1), and then the proportions are averaged. An empty list
        /// yields proportion 1 with color 0, 150, 0, set directly rather than through the
        /// proportion overload.
        /// </summary>
        public static void CalculatePVColor(IEnumerable<TUnit> unitList, out double proportion, out byte r, out byte g, out byte b)
        {
            double proportionSum = 0;
            int numberPV = 0;
            foreach (TUnit unit in unitList)
            {
                if (HasPV(unit))
                {
                    double pv = GetPV(unit);
                    double pvMax = GetPVMax(unit);
                    proportion = pv / pvMax;
                }
                else
                {
                    proportion = 1;
                }
                numberPV++;
                proportionSum += proportion;
            }
            if (numberPV > 0)
            {
                proportion = proportionSum / numberPV;
                CalculatePVColor(proportion, out r, out g, out b);
            }
            else
            {
                proportion = 1;
                g = 150;
                r = 0;
                b = 0;
            }
        }
        /// <summary>
        /// Above 0.9 the color is 0, 200, 0, and below 0.1 it is 200, 0, 0. Between those, one
        /// channel stays at 200 and the other is 10200 / 13005 times a floored multiple of 511. At
        /// 0.7, floor(511 * 0.3) = 153 gives r = 120; at 0.5, floor(255.5) = 255 gives g = 200.
        /// Out-of-range proportions fall into the two end branches, so every channel stays within
        /// 0..200.
        /// </summary>
        public static void CalculatePVColor(double proportion, out byte r, out byte g, out byte b)
        {
            if (proportion > 0.9)
            {
                r = 0;
                g = 200;
            }
            else if (proportion > 0.5)
            {
                r = Convert.ToByte(10200 * Math.Floor(511 * (1 - proportion)) / 13005d);
                g = 200;
            }
            else if (proportion < 0.1)
            {
                r = 200;
                g = 0;
            }
            else
            {
                r = 200;
                g = Convert.ToByte(10200 * Math.Floor(511 * proportion) / 13005d);
            }
            b = 0;
        }
        public static void CalculatePVColor(TUnit unit, out double proportion, out byte r, out byte g, out byte b)
        {
            if (HasPV(unit))
            {
                double pv = GetPV(unit);
                double pvMax = GetPVMax(unit);
                proportion = pv / pvMax;
            }
            else
            {
                proportion = 1;
            }
            CalculatePVColor(proportion, out r, out g, out b);
        }

		/// <summary>
		/// Get the PV of a unit.
		/// </summary>
		public static int GetPV(TUnit unit)
		{
			// Unlike HasPV, it does not test for a missing property; the color methods here call
			// it only after HasPV.
			TPropertyTypeInt propertyTypePV = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>(m_StringPV);
			TProperty property = unit.FindProperty(propertyTypePV);
			int pv = (property as TPropertyInt).IntValue;
			return pv;
		}
		
		/// <summary>
		/// Compute the PV Proportion of a unit (= actual PV / max PV).
		/// </summary>
		public static double GetPVProportion(TUnit unit)
		{
			// A maximum of 0 or less reports full health (1) instead of dividing; otherwise 30 of
			// 40 gives 0.75.
			double pvMax = GetPVMax(unit);
			if (pvMax > 0)
			{
				return GetPV(unit) / pvMax;
			}
			return 1;
		}
        public static int GetPV(TUnit unit, out TPropertyTypeInt propertyTypePV)
        {
            return GetPropertyIntValue(unit, m_StringPV, out propertyTypePV);
        }

		/// <summary>
		/// Add or remove an amount of PV to the unit.
		/// </summary>
		/// <param name="unit">The unit</param>
		/// <param name="deltaPV">The amount of PV to add or remove</param>
		/// <returns>True if the unit has been modified, false otherwise</returns>
		public static bool AddOrRemovePV(TUnit unit, int deltaPV, TPeople shooterPeopleOrNull, bool launchFX)
		{
            TPropertyTypeInt propertyTypePV = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>(m_StringPV);
            TProperty property = unit.FindProperty(propertyTypePV);
            int pvValue = (property as TPropertyInt).IntValue;
			int pvMax = GetPVMax(unit);
            bool hasBeenModified;
			if (deltaPV != 0)
			{
				if (deltaPV < 0)
				{
					// Every damage call shows the change when launchFX is set and marks the danger
					// zone, even if the unit then dies.
					unit.World.Log(0, () => -deltaPV + " PV to be removed from " + unit.Log());
                    if (launchFX)
                    {
                        unit.UnitType.SetFreeValue(unit, new TFreeValuePVChange(deltaPV));
                    }
					unit.People.DangerZoneGIS.Mark(new TBoundingBox2D(unit.Position2D, 8.0), unit.Position2D, unit.World.Scheduler.GameTimeInSeconds, 10.0, null);
					// Damage equal to or above current PV kills the unit through KillNaturalDeath
					// with the shooter's people, and leaves the PV property unchanged. A unit with
					// 5 PV taking 5 damage dies; taking 4 leaves it with 1.
					if (pvValue > -deltaPV)
					{
						(property as TPropertyInt).IntValue = pvValue + deltaPV;
						unit.World.Log(2, () => unit.Log() + " has now " + (property as TPropertyInt).IntValue + " PV");
					}
					else
					{
						unit.World.Log(2, () => unit.Log() + " is killed");
						unit.KillNaturalDeath(shooterPeopleOrNull);
					}
					return true; // The unit has been modified
				}
                hasBeenModified = false;
                // Healing a unit already at PVMax returns false and shows no effect. Otherwise the
                // result is clamped; for example, 35 of 40 healed by 10 ends at 40.
                if (pvValue != pvMax)
                {
                    unit.World.Log(1, () => deltaPV + " PV to be added to " + unit.Log());
                    hasBeenModified = true;
                    if (launchFX)
                    {
                        unit.UnitType.SetFreeValue(unit, new TFreeValuePVChange(deltaPV));
                    }
                    pvValue += deltaPV;
                    if (pvValue > pvMax)
                    {
                        pvValue = pvMax;
                    }
                    (property as TPropertyInt).IntValue = pvValue;
                    unit.World.Log(1, () => unit.Log() + " has now " + (property as TPropertyInt).IntValue + " PV");
                }
				return hasBeenModified;
			}
            else
            {
                // A zero delta still shows the effect and marks the danger zone, but returns
                // false.
                if (launchFX)
                {
                    unit.UnitType.SetFreeValue(unit, new TFreeValuePVChange(deltaPV));
                }
                unit.People.DangerZoneGIS.Mark(new TBoundingBox2D(unit.Position2D, 8.0), unit.Position2D, unit.World.Scheduler.GameTimeInSeconds, 10.0, null);
            }
			return false;
		}
		static TString m_StringPV = "/CommonProperty/PV";
        static TString m_StringPVMax = "/CommonProperty/PVMax";
	}
	
	/// <summary>
	/// TFreeValuePVChange: FreeValue representing a change of PV
	/// </summary>
	public class TFreeValuePVChange : TSuper
	{
		/// <summary>
		/// Signed PV change carried to SetFreeValue: negative for damage, positive for healing, 0
		/// for a zero delta.
		/// </summary>
		[ODX]
		public int DeltaPV;
		/// <summary>
		/// The parameterless constructor leaves DeltaPV at 0.
		/// </summary>
		public TFreeValuePVChange() {}
		public TFreeValuePVChange(int deltaPV)
		{
			DeltaPV = deltaPV;
		}
	}

    /// <summary>
    /// TFreeValueEnemyKilled: FreeValue representing a kill
    /// </summary>
    public class TFreeValueEnemyKilled : TSuper
    {
        /// <summary>
        /// Declares no fields, as do TFreeValueRooted and TFreeValueCritical.
        /// </summary>
        public TFreeValueEnemyKilled() { }
    }

    /// <summary>
    /// TFreeValueFXOnGround: FreeValue representing a FX on the ground
    /// </summary>
    public class TFreeValueFXOnGround : TSuper
    {
        [ODX]
        public TVector2D Position;
        [ODX]
        public int IdFXVer;
        public TFreeValueFXOnGround() { }
        public TFreeValueFXOnGround(TVector2D position, int idFXVer)
        {
            Position = position;
            IdFXVer = idFXVer;
        }
    }

    /// <summary>
    /// TFreeValueRooted: FreeValue representing a rooted action
    /// </summary>
    public class TFreeValueRooted : TSuper
    {
        public TFreeValueRooted() { }
    }

    /// <summary>
    /// TFreeValueCritical: FreeValue representing a critical hit
    /// </summary>
    public class TFreeValueCritical : TSuper
    {
        public TFreeValueCritical() { }
    }
}
