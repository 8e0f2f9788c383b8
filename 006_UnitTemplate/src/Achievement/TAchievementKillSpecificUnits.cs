/*
 * Counts kills of one configured unit type toward NumberOfUnitToKill. On each kill event, the
 * UnitType id is resolved through getUnitTypeById and compared with the target unit's type; only a
 * match adds one to Done. GetDoc shows the count beside a 20 by 20 icon of that unit type.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using System;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Specific Units Killed", Tip = "Specific Units Killed.")]
    public class TAchievementKillSpecificUnits : TAchievementCommon
    {
        /// <summary>
        /// Number of unit to kill
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of units to kill.")]
        public int NumberOfUnitToKill;

        /// <summary>
        /// Unit Type
        /// </summary>
        [ODXAttribute, ODXConstraintIsUnitType(Tip = "Specific units to Kill")]
        public int UnitType;

        public TAchievementKillSpecificUnits()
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
            // With NumberOfUnitToKill 20 and done 5, the proportion is 0.25 and the result is
            // false.
            return done >= NumberOfUnitToKill;
        }

        public override bool OnUnitKilled(TUserAchievement userAchievement, TUnit targetUnit, TWeapon shooterWeaponOrNull, IGetUnitTypeById getUnitTypeById)
        {
            // The type is looked up again on every kill event, and the resolved objects are
            // compared with ==. A different unit type returns false before ReturnCommonPlusOne
            // runs, so no progress message is sent.
            TUnitType unitType = getUnitTypeById.GetUnitType(UnitType);
            return unitType == targetUnit.UnitType && ReturnCommonPlusOne(userAchievement);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            getUnitTypeById.GetUnitType(UnitType);

            TInterfaceBuilderUnitTypeIcon iconBuilder = new TInterfaceBuilderUnitTypeIcon();
            // The icon builder takes the raw unit type id, not the resolved object.
            iconBuilder.UnitType = UnitType;
            iconBuilder.Width = 20;
            iconBuilder.Height = 20;

            TInterfaceBuilderGrid gridBuilder = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Kill {0} ", NumberOfUnitToKill), true), iconBuilder);

            return gridBuilder;
        }

    }
}
