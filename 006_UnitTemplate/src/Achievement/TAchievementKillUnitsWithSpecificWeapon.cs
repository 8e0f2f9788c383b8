/*
 * Counts kills made with a weapon of a configured XP category toward NumberOfUnitToKill. A kill
 * counts only when a shooter weapon is present and its category matches, and then Done grows by
 * one.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Units Killed with a Specific Weapon", Tip = "Unit Killed with a Specific Weapon.")]
    public class TAchievementKillUnitsWithSpecificWeapon : TAchievementCommon
    {
        /// <summary>
        /// Number of unit to kill
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of units to kill.")]
        public int NumberOfUnitToKill;

        /// <summary>
        /// Weapon
        /// </summary>
        [ODXAttribute, ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Weapon type")]
        public TWeaponXPCategory WeaponXPCategory;

        public TAchievementKillUnitsWithSpecificWeapon()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, NumberOfUnitToKill);
            toDo = NumberOfUnitToKill;
            return done >= NumberOfUnitToKill;
        }

        public override bool OnUnitKilled(TUserAchievement userAchievement, TUnit targetUnit, TWeapon shooterWeaponOrNull, IGetUnitTypeById getUnitTypeById)
        {
            // A null weapon is rejected first, so XPCategory is never read from null. Categories
            // match by runtime type through GetType, not by instance, so any category object of
            // the same class as WeaponXPCategory counts. A mismatch returns false before any
            // progress message is sent.
            return (shooterWeaponOrNull != null && shooterWeaponOrNull.XPCategory.GetType() == WeaponXPCategory.GetType() && ReturnCommonPlusOne(userAchievement));
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            // The category's Text is translated separately and inserted as the second format
            // argument.
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Kill {0} units using {1} weapon", NumberOfUnitToKill, getI18NValue.GetI18NValue(true, WeaponXPCategory.Text())), true);
        }

    }
}
