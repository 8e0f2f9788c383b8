/*
 * Counts map wins toward NumberOfMaps, adding one to Done on every win event, so the same map can
 * count more than once.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Total Map Won", Tip = "Total map won  (can do it more than once for a single map).")]
    public class TAchievementMapWon : TAchievementCommon
    {
        /// <summary>
        /// Number of map won
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of maps won (can do it more than once for a single map).")]
        public int NumberOfMaps;

        public TAchievementMapWon()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, NumberOfMaps);
            toDo = NumberOfMaps;
            return done >= NumberOfMaps;
        }

        public override bool OnMapWon(TUserAchievement userAchievement)
        {
            // No map identity is passed, so each win event adds one no matter which map was won.
            return ReturnCommonPlusOne(userAchievement);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            // Only a target above one uses the plural text; a target of 1 gives the singular form.
            if (this.NumberOfMaps > 1)
            {
                return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Win {0} maps", this.NumberOfMaps), true);
            }

            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Win {0} map", this.NumberOfMaps), true);
        }

    }
}
