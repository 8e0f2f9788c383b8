/*
 * Tracks the share of all achievements completed, as a whole percent, toward a Percent between 1
 * and 100. Each completion event computes that percentage and passes it to ReturnCommonMax, which
 * keeps the highest value seen; IsMax is true to match.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using System;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Achievements completed", Tip = "Achievements completed.")]
    public class TAchievementPercentCompleted : TAchievementCommon
    {
        /// <summary>
        /// %
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntBorne(Min = 1, Max = 100, Tip = "Achievements completed.")]
        public int Percent;

        public TAchievementPercentCompleted()
        {
        }

        public override bool IsMax()
        {
            return true;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, Percent);
            toDo = Percent;
            return done >= Percent;
        }
        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Complete {0}% of all achievements", this.Percent), true);
        }

        public override bool OnAchievementCompleted(TUserAchievement userAchievement, int nbCompleted, int nbTotal)
        {
            double proportionDone = 0;
            // A zero or negative total skips the update and returns false without sending any
            // message.
            if (nbTotal > 0)
            {
                // The count used is nbCompleted plus one. With nbCompleted 9 and nbTotal 20, the
                // proportion is 0.5, and Math.Floor gives a value of 50.
                proportionDone = (double)(nbCompleted + 1) / (double)(nbTotal);
                int value = (int)(Math.Floor(100 * proportionDone));
                return ReturnCommonMax(userAchievement, value);
            }

            return false;
        }
    }
}
