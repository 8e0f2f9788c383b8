/*
 * Reads and changes a unit's kill count, kept in the int property at m_StringLevel, and turns it
 * into a level from 0 to 3. Avatars skip the count and take their level from THelperAvatar's XP
 * instead. TryToRaiseLevel, GetNbKill, SetNbKill and GetLevel all touch that same property. The
 * cap of 6 in TryToRaiseLevel is the same 6 at which GetLevel reaches level 3.
 */
using Common.Base;
using Common.Unit;
using Common.Geom;
using Common.World;
using Common.ODX;

namespace Common.Helper
{
    /// <summary>
    /// THelperLevel: helper to manage unit's level
    /// </summary>
    public class THelperLevel : THelperProperty
    {
        /// <summary>
        /// Adds one kill only for non-avatar units and only while the count is below 6. Returns
        /// false for avatars, for units without the property, or once the count has reached 6.
        /// </summary>
        public static bool TryToRaiseLevel(TUnit unit)
        {
            if (!unit.UnitType.IsAvatar())
            {
                TPropertyType propertyTypeLevel = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringLevel);
                TProperty property = unit.FindProperty_IFP(propertyTypeLevel);
                if (property != null && (property as TPropertyInt).IntValue < 6)
                {
                    (property as TPropertyInt).IntValue++;
                    return true;
                }
            }
            return false;
        }

		public static int GetNbKill(TUnit unit)
		{
            TPropertyTypeInt propertyType;
            return GetNbKill(unit, out propertyType);
		}
        public static int GetNbKill(TUnit unit, out TPropertyTypeInt propertyType)
        {
            return GetPropertyIntValue(unit, m_StringLevel, out propertyType);
        }
		
		public static bool HasNbKill(TUnit unit)
		{
            TPropertyType propertyTypeLevel = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringLevel);
            TProperty property = unit.FindProperty_IFP(propertyTypeLevel);
			return (property != null);
		}
		public static void SetNbKill(TUnit unit, int wantedNbKill)
		{
			SetPropertyIntValue(unit, m_StringLevel, wantedNbKill);
		}

		public static int GetLevel(TUnit unit)
		{
			int nbKillBeforeNextLevel;
			int nbKillDoneForNextLevel;
			return GetLevel(unit, out nbKillBeforeNextLevel, out nbKillDoneForNextLevel);
		}

		/// <summary>
		/// Thresholds: 1 kill gives level 1, 3 kills give level 2, and 6 or more give level 3. For
		/// example, 4 kills return 2 with nbKillBeforeNextLevel 2 and nbKillDoneForNextLevel 1. At
		/// level 3, and for avatars, both out values are 0.
		/// </summary>
		public static int GetLevel(TUnit unit, out int nbKillBeforeNextLevel, out int nbKillDoneForNextLevel)
		{
			if (unit.UnitType.IsAvatar())
			{
				int xp = THelperAvatar.GetXP(unit);
				int level, newXP, nbTokenAvailable;
				THelperAvatar.RecalculateLevel(xp, out level, out newXP, out nbTokenAvailable);
				nbKillBeforeNextLevel = 0;
				nbKillDoneForNextLevel = 0;
				return level;
			}
			
            TPropertyType propertyTypePopulation = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringLevel);
            TProperty property = unit.FindProperty_IFP(propertyTypePopulation);
			if (property != null)
			{
				int nbkill = (property as TPropertyInt).IntValue;
				if (nbkill >= 6)
				{
					nbKillBeforeNextLevel = 0;
					nbKillDoneForNextLevel = 0;
					return 3;
				}
				else if (nbkill >= 3)
				{
					nbKillBeforeNextLevel = 6 - nbkill;
					nbKillDoneForNextLevel = nbkill - 3;
					return 2;
				}
				else if (nbkill >= 1)
				{
					nbKillBeforeNextLevel = 3 - nbkill;
					nbKillDoneForNextLevel = nbkill - 1;
					return 1;
				}
			}
			// The unit is considered level 0
			nbKillBeforeNextLevel = 1;
			nbKillDoneForNextLevel = 0;
			return 0;
		}
		static TString m_StringLevel = "/CommonProperty/Level";
	}
}
