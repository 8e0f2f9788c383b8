/*
 * Counts casino plays toward NumberOfPlays. Each play event adds one to Done through
 * ReturnCommonPlusOne, which sends the progress message and reports completion once Done reaches
 * the target. Progress is additive, so IsMax is false.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;

namespace UnitTemplate.Achievement
{

    [ODXDoc(Name = "Avatar Play Casino", Tip = "Avatar play casino.")]
    public class TAchievementAvatarPlayCasino : TAchievementCommon
    {
        /// <summary>
        /// Number of plays
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of plays.")]
        public int NumberOfPlays;

        /// <summary>
        /// Constructor of <c>TAchievementAvatarPlayCasino</c>
        /// </summary>
        public TAchievementAvatarPlayCasino()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = this.CalculateProportionDone(done, this.NumberOfPlays);
            toDo = this.NumberOfPlays;
            // With NumberOfPlays 10, done 10 returns true with a proportion of 1.
            return done >= this.NumberOfPlays;
        }

        public override bool OnAvatarPlayCasino(TUserAchievement userAchievement)
        {
            // Every play counts, with no condition on its outcome.
            return this.ReturnCommonPlusOne(userAchievement);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Play Casino {0} Times", this.NumberOfPlays), true);
        }

    }
}
