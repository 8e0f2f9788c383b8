/*
 * Records the best survival time in whole seconds and completes once it reaches BestTime. Each
 * survival event hands its game time to ReturnCommonMax, so Done rises only when a run lasts
 * longer than the best so far.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Survival Best Time", Tip = "Survival Best Time")]
    public class TAchievementSurvivalBestTime : TAchievementCommon
    {
        /// <summary>
        /// Number of seconds 
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of seconds.")]
        public int BestTime;

        public TAchievementSurvivalBestTime()
        {
        }

        public override bool IsMax()
        {
            return true;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, BestTime);
            toDo = BestTime;
            return done >= BestTime;
        }

        public override bool OnSurvival(TUserAchievement userAchievement, double gameTime)
        {
            // The cast truncates toward zero: 59.9 seconds becomes 59, which does not meet a
            // BestTime of 60.
            return ReturnCommonMax(userAchievement, (int)gameTime);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Survive {0} seconds in Arena Mode", this.BestTime), true);
        }
    }
}
