/*
 * Reads and adjusts a unit's mana, its maximum, and the running total of mana it has spent, and
 * ties that total to the kill count kept by THelperLevel. AddOrRemoveMana keeps mana between 0 and
 * ManaMax. The color methods turn current over max into a proportion for display, with a fixed
 * blue. TryToSetManaTotalSpentMatchingNbKill only ever raises the spent total to kill count times
 * ManaMax. TryToIncreaseLevelUsingMana divides that total by ManaMax to rewrite the kill count.
 */
using System.Collections.Generic;
using Common.Base;
using Common.Unit;
using Common.Geom;
using Common.ODX;
using Common.World;

namespace Common.Helper
{
	/// <summary>
	/// THelperMana: helper to manage mana of units
	/// </summary>
	public class THelperMana : THelperProperty
	{
		/// <summary>
        /// <returns>True if the unit has mana, false otherwise</returns>
		/// </summary>
		public static bool HasMana(TUnit unit)
		{
			return DoesPropertyExists(unit, m_StringMana) && GetManaMax(unit) > 0;
		}
        public static int GetManaMax(TUnit unit)
        {
            return GetPropertyIntValue(unit, m_StringManaMax);
        }
        public static int GetMana(TUnit unit)
        {
            return GetPropertyIntValue(unit, m_StringMana);
        }
        public static int GetMana(TUnit unit, out TPropertyTypeInt propertyType)
        {
            return GetPropertyIntValue(unit, m_StringMana, out propertyType);
        }

        /// <summary>
        /// Averages current/max mana over every unit in the list, counting units without mana as 0;
        /// hasMana becomes true if any unit has mana. For one unit at 50/100 and one without mana,
        /// the proportion is (0.5 + 0) / 2 = 0.25. An empty list gives 1. The color is always 80,
        /// 155, 255, whatever the proportion.
        /// </summary>
        public static void CalculateManaColor(IEnumerable<TUnit> unitList, out double proportion, out byte r, out byte g, out byte b, out bool hasMana)
        {
            double proportionSum = 0;
            int numberMana = 0;
            hasMana = false;
            foreach (TUnit unit in unitList)
            {
                if (HasMana(unit))
                {
                    hasMana = true;
                    double pv = GetMana(unit);
                    double pvMax = GetManaMax(unit);
                    proportion = pv / pvMax;
                }
                else
                {
                    proportion = 0;
                }
                numberMana++;
                proportionSum += proportion;
            }
            if (numberMana > 0)
            {
                proportion = proportionSum / numberMana;
            }
            else
            {
                proportion = 1;
            }
            r = 80;
            g = 155;
            b = 255;
        }
        /// <summary>
        /// Single-unit form: a unit without mana gives proportion 0 and hasMana false, with the
        /// same fixed color.
        /// </summary>
        public static void CalculateManaColor(TUnit unit, out double proportion, out byte r, out byte g, out byte b, out bool hasMana)
        {
            if (HasMana(unit))
            {
                hasMana = true;
                double pv = GetMana(unit);
                double pvMax = GetManaMax(unit);
                proportion = pv / pvMax;
            }
            else
            {
                hasMana = false;
                proportion = 0;
            }
            r = 80;
            g = 155;
            b = 255;
        }

        /// <summary>
        /// Add or remove an amount of Mana to the unit
        /// </summary>
        /// <param name="unit">The unit</param>
        /// <param name="deltaMana">The amount of Mana to add or remove</param>
        /// <returns>True if the unit has been modified, false otherwise</returns>
		public static bool AddOrRemoveMana(TUnit unit, int deltaMana)
		{
            TPropertyTypeInt propertyTypePV = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>(m_StringMana);
            TProperty property = unit.FindProperty(propertyTypePV);
            int pvValue = (property as TPropertyInt).IntValue;
			int pvMax = GetManaMax(unit);
            bool hasBeenModified;
			// A zero delta changes nothing and returns false.
			if (deltaMana != 0)
			{
				if (deltaMana < 0)
				{
					unit.World.Log(1, () => deltaMana + " Mana to be added to " + unit.Log());
					// Removal is clamped so mana stops at 0: with 3 mana and a delta of -5, the
					// delta becomes -3. This branch returns true even when mana was already 0.
					if (pvValue < -deltaMana)
					{
						deltaMana = -pvValue;
					}
					(property as TPropertyInt).IntValue = pvValue + deltaMana;
					unit.World.Log(2, () => unit.Log() + " has now " + (property as TPropertyInt).IntValue + " Mana");
					return true; // The unit has been modified
				}
				// Adding to a unit already at ManaMax does nothing and returns false. Otherwise
				// the sum is clamped to ManaMax; for example, 8 of 10 plus 5 ends at 10.
				hasBeenModified = pvValue != pvMax;
				if (hasBeenModified)
				{
					unit.World.Log(1, () => deltaMana + " Mana to be added to " + unit.Log());
					pvValue += deltaMana;
					if (pvValue > pvMax)
					{
						pvValue = pvMax;
					}
					(property as TPropertyInt).IntValue = pvValue;
					unit.World.Log(1, () => unit.Log() + " has now " + (property as TPropertyInt).IntValue + " Mana");
				}
                return hasBeenModified;
			}
            return false;
		}

		/// <summary>
		/// Called when a unit is doing good survivals.
		/// If better than before, compensate bad survivals in Mana Point.
		/// </summary>
		public static void TryToSetManaTotalSpentMatchingNbKill(TUnit unit, int nbKill)
		{
			// Only raises the spent total, never lowers it: with 2 kills and ManaMax 50, the total
			// becomes at least 100.
			if (THelperProperty.DoesPropertyExists(unit, m_StringTotalManaSpent))
			{
				int deltaMana = nbKill * THelperMana.GetManaMax(unit);
				if (deltaMana > THelperMana.GetPropertyIntValue(unit, m_StringTotalManaSpent))
				{
                    THelperProperty.SetPropertyIntValue(unit, m_StringTotalManaSpent, deltaMana);
				}
			}
		}

		/// <summary>
		/// Called when a unit consume Mana Point.
		/// Compute a new level if the unit has used a lot of MP.
		/// </summary>
		public static void TryToIncreaseLevelUsingMana(TUnit unit, int manaUsed)
		{
			if (THelperProperty.DoesPropertyExists(unit, m_StringTotalManaSpent))
			{
				int totalManaSpent = manaUsed + THelperProperty.GetPropertyIntValue(unit, m_StringTotalManaSpent);
                THelperProperty.SetPropertyIntValue(unit, m_StringTotalManaSpent, totalManaSpent);
                // Integer division turns spent mana into kills, capped at 6: 120 spent with
                // ManaMax 50 gives 2 kills. The count is written whenever it differs, so it can go
                // down as well as up.
                int levelNbKill = totalManaSpent / THelperMana.GetManaMax(unit);
				if (levelNbKill > 6)
				{
					levelNbKill = 6;
				}
                int actualLevelNbKill = THelperLevel.GetNbKill(unit);
				if (levelNbKill != actualLevelNbKill)
				{
					THelperLevel.SetNbKill(unit, levelNbKill);
				}
			}
		}
		static TString m_StringMana = "/CommonProperty/Mana";
        static TString m_StringManaMax = "/CommonProperty/ManaMax";
		static TString m_StringTotalManaSpent = "/CommonProperty/ManaTotalSpent";
	}
}
