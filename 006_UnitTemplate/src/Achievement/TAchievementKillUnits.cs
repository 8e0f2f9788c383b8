/*
 * Counts every unit kill toward NumberOfUnitToKill, whatever the target's type or the weapon used.
 * Each kill event adds one to Done, and the achievement completes once Done meets the target.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Units Killed", Tip = "all unit killed.")]
    public class TAchievementKillUnits : TAchievementCommon
    {
        /// <summary>
        /// Number of unit to kill
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of units to kill.")]
        public int NumberOfUnitToKill;

        public TAchievementKillUnits()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = this.CalculateProportionDone(done, this.NumberOfUnitToKill);
            toDo = this.NumberOfUnitToKill;
            // Completion uses done >= target, so a Done that has passed the target still counts as
            // completed.
            return done >= this.NumberOfUnitToKill;
        }

        public override bool OnUnitKilled(TUserAchievement userAchievement, TUnit targetUnit, TWeapon shooterWeaponOrNull, IGetUnitTypeById getUnitTypeById)
        {
            // The unit, weapon and lookup arguments are ignored; only the event itself counts.
            return this.ReturnCommonPlusOne(userAchievement);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Kill {0} units", this.NumberOfUnitToKill), true);
        }

    }
}
