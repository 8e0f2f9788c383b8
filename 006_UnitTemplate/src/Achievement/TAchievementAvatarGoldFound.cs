/*
 * Sums the gold the avatar finds toward a target Amount. Each gold event passes its quantity to
 * ReturnCommonPlusN, which adds it to Done, sends the progress message with that quantity and
 * returns whether Done has reached Amount.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Message.Ressource;

namespace UnitTemplate.Achievement
{

    [ODXDoc(Name = "Avatar Gold Found", Tip = "Avatar Gold Found.")]
    public class TAchievementAvatarGoldFound : TAchievementCommon
    {
        /// <summary>
        /// Amount
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Amount of Gold.")]
        public int Amount;

        /// <summary>
        /// Constructor of <c>TAchievementAvatarGoldFound</c>
        /// </summary>
        public TAchievementAvatarGoldFound()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, Amount);
            toDo = Amount;
            // With Amount 500 and done 250, the proportion is 0.5 and the result is false.
            return done >= Amount;
        }

        public override bool OnAvatarGoldWon(TUserAchievement userAchievement, int quantity)
        {
            // Progress moves by the event's quantity, not by one. A quantity of 0 leaves Done
            // unchanged but still sends a progress message.
            return ReturnCommonPlusN(userAchievement, quantity);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            TInterfaceBuilderImage iconBuilder = new TInterfaceBuilderImage();
            // Shows the shared gold icon next to the same Find text that the diamond achievement
            // uses.
            iconBuilder.Image = TConst.GetSingleton().Image.Unit.GoldIcon;
            iconBuilder.Width = 20;
            iconBuilder.Height = 20;

            TInterfaceBuilderGrid gridBuilder = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Find {0} ", Amount), true), iconBuilder);

            return gridBuilder;
        }

    }
}
