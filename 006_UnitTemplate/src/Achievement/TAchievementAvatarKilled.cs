/*
 * Counts the deaths of the user's avatar toward NumberOfDeath; each kill event adds one to Done,
 * and the achievement completes once Done reaches that count.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Avatar Killed", Tip = "Number of times user avatar was killed.")]
    public class TAchievementAvatarKilled : TAchievementCommon
    {
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of deaths of user's avatar.")]
        public int NumberOfDeath;

        public TAchievementAvatarKilled()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = this.CalculateProportionDone(done, this.NumberOfDeath);
            toDo = this.NumberOfDeath;
            return done >= this.NumberOfDeath;
        }

        public override bool OnAvatarKilled(TUserAchievement userAchievement)
        {
            // No filter applies, so every avatar death counts, and the result stays true for every
            // death after the target is met.
            return this.ReturnCommonPlusOne(userAchievement);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            // The count is shown as plain text with no icon.
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Die {0} times", this.NumberOfDeath), true);
        }

    }
}
