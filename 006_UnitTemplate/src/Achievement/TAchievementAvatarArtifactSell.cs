/*
 * Counts artifact sales toward a target Number. Every sell event adds one to the user's Done, with
 * no filter on which artifact was sold, and the achievement completes once Done reaches Number.
 * Progress is additive, so IsMax is false and each progress message carries a value of one.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;

namespace UnitTemplate.Achievement
{

    [ODXDoc(Name = "Avatar Sell artifacts", Tip = "Avatar sell usage.")]
    public class TAchievementAvatarArtifactSell : TAchievementCommon
    {

        /// <summary>
        /// Number
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number.")]
        public int Number;

        /// <summary>
        /// Constructor of <c>TAchievementAvatarArtifactSell</c>
        /// </summary>
        public TAchievementAvatarArtifactSell()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = this.CalculateProportionDone(done, this.Number);
            toDo = this.Number;
            // Done grows by one per sale, so once the target is met every later sale also returns
            // true.
            return done >= this.Number;
        }

        public override bool OnAvatarSellArtifact(TUserAchievement userAchievement)
        {
            return this.ReturnCommonPlusOne(userAchievement);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Sell {0} Artifacts", this.Number), true);
        }

    }
}
