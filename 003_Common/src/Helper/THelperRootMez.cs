using System;
using System.Linq;
using Common.Base;
using Common.Unit;
using Common.Geom;
using Common.World;
using Common.ODX;

namespace Common.Helper
{
    /// <summary>
    /// THelperRootMez: Helper to manage Root and Mez actions
    /// </summary>
    public class THelperRootMez
    {
        #region Root & Mez
        /// <summary>
        /// Root a unit for a specific duration
        /// </summary>
        /// <param name="targetUnit">The Unit to root</param>
        /// <param name="root">The duration of the rooting</param>
        public static void ApplyRoot_IFP(TUnit targetUnit, double root)
        {
            TPropertyType propertyTypeDateEndRoot = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringDateEndRoot);
            TProperty property = targetUnit.FindProperty_IFP(propertyTypeDateEndRoot);
            if (property != null)
            {
                // Takes the later end date, so a shorter root never cuts short a longer one
                // already running. Clearing the trajectory stops the unit's current movement.
                double newDateEnd = Math.Max((property as TPropertyDouble).DoubleValue, root + targetUnit.World.Scheduler.GameTimeInSeconds);
                (property as TPropertyDouble).DoubleValue = newDateEnd;
                targetUnit.Trajectory = null;
            }
        }
        /// <summary>
        /// Tell whether the Unit is currently rooted
        /// </summary>
        /// <param name="targetUnit">The Unit to test</param>
        /// <returns>True if the Unit is rooted</returns>
        public static bool IsRooted(TUnit targetUnit)
        {
            double remainingTime;
            return IsRooted(targetUnit, out remainingTime);
        }
        public static bool IsRooted(TUnit targetUnit, out double remainingTime)
        {
            remainingTime = 0;
            TPropertyType propertyTypeDateEndRoot = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringDateEndRoot);
            TProperty property = targetUnit.FindProperty_IFP(propertyTypeDateEndRoot);
            if (property != null)
            {
                // The remaining time is negative or zero once the root has expired, and in that
                // case the unit is not rooted.
                remainingTime = (property as TPropertyDouble).DoubleValue - targetUnit.World.Scheduler.GameTimeInSeconds;
                return (remainingTime > 0);
            }
            return false;
        }

        /// <summary>
        /// Mesmerize a unit for a specific duration
        /// </summary>
        /// <param name="targetUnit">The Unit to mesmerize</param>
        /// <param name="mez">The duration of the stasis</param>
        public static void ApplyMez_IFP(TUnit targetUnit, double mez)
        {
            TPropertyType propertyTypeDateEndMez = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringDateEndMez);
            TProperty property = targetUnit.FindProperty_IFP(propertyTypeDateEndMez);
            if (property != null)
            {
                // Same rule as for root: the later end date wins. A mez also cancels a skill order
                // that is in progress.
                double newDateEnd = Math.Max((property as TPropertyDouble).DoubleValue, mez + targetUnit.World.Scheduler.GameTimeInSeconds);
                (property as TPropertyDouble).DoubleValue = newDateEnd;
                targetUnit.Trajectory = null;
                if (targetUnit.FirstOrder != null && targetUnit.FirstOrder.OrderType == TAIConst.OrderSkill)
                {
                    targetUnit.FirstOrder.Kill();
                }
            }
        }
        /// <summary>
        /// Cancel a mez effect on a unit
        /// </summary>
        /// <param name="targetUnit">The Unit to cancel its mez effect</param>
        public static void CancelMez_IFP(TUnit targetUnit)
        {
            TPropertyType propertyTypeDateEndMez = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringDateEndMez);
            TProperty property = targetUnit.FindProperty_IFP(propertyTypeDateEndMez);
            if (property != null)
            {
                (property as TPropertyDouble).DoubleValue = targetUnit.World.Scheduler.GameTimeInSeconds;
            }
        }
        /// <summary>
        /// Tell whether the Unit is currently mesmerized
        /// </summary>
        /// <param name="targetUnit">The Unit to test</param>
        /// <returns>True if the Unit is mesmerized</returns>
        public static bool IsMesmerized(TUnit targetUnit)
        {
            TPropertyType propertyTypeDateEndMez = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringDateEndMez);
            TProperty property = targetUnit.FindProperty_IFP(propertyTypeDateEndMez);
            return (property != null && (property as TPropertyDouble).DoubleValue > targetUnit.World.Scheduler.GameTimeInSeconds);
        }

        /// <summary>
        /// Make a unit invulnerable during a certain amount of time
        /// </summary>
        /// <param name="targetUnit">The unit</param>
        /// <param name="timeLength">The time during which the unit will be invulnerable</param>
        public static void ApplyInvulnerability_IFP(TUnit targetUnit, double timeLength)
        {
            TPropertyType propertyTypeDateEndInvulnerability = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringDateEndInvulnerability);
            TProperty property = targetUnit.FindProperty_IFP(propertyTypeDateEndInvulnerability);
            if (property != null)
            {
                // Invulnerability keeps the later end date and, unlike root or mez, leaves
                // movement and orders alone.
                double newDateEnd = Math.Max((property as TPropertyDouble).DoubleValue, timeLength + targetUnit.World.Scheduler.GameTimeInSeconds);
                (property as TPropertyDouble).DoubleValue = newDateEnd;
            }
        }
        /// <summary>
        /// Tell if a unit is invulnerable
        /// </summary>
        /// <param name="targetUnit">The unit to be tested</param>
        /// <returns>True if the unit is invulnerable</returns>
        public static bool IsInvulnerable(TUnit targetUnit)
        {
            TPropertyType propertyTypeDateEndInvulnerability = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(m_StringDateEndInvulnerability);
            TProperty property = targetUnit.FindProperty_IFP(propertyTypeDateEndInvulnerability);
            return (property != null && (property as TPropertyDouble).DoubleValue > targetUnit.World.Scheduler.GameTimeInSeconds);
        }
        #endregion

        #region Range & Kick

        /// <summary>
        /// The thresholds are 2.5 and 3.5, so 1-2 gives Small, 3 gives Medium, and anything above
        /// 3.5 gives Big.
        /// </summary>
        public static string KickToText(double kick)
        {
            if (kick <= 2.5)
                return "Small";
            else if (kick <= 3.5)
                return "Medium";
            else // kick == 4 or 5
                return "Big";
        }
        public static string RangeToText(double range)
        {
            if (range <= 2.5)
                return "Small";
            else if (range <= 3.5)
                return "Medium";
            else // range == 4 or 5
                return "Big";
        }
        #endregion

        #region Const
        private static TString m_StringDateEndRoot = "/CommonProperty/DateEndRoot";
        private static TString m_StringDateEndMez = "/CommonProperty/DateEndMez";
        private static TString m_StringDateEndInvulnerability = "/CommonProperty/DateEndInvulnerability";
        #endregion
    }
}
