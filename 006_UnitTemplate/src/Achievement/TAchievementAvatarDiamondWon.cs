/*
 * Accumulates diamonds won toward a target Amount. Unlike the one-per-event counters, each diamond
 * event adds its whole quantity to Done through ReturnCommonPlusN, and the progress message
 * carries that same quantity. Completion is reached when the running total meets Amount.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Message.Ressource;

namespace UnitTemplate.Achievement
{

    [ODXDoc(Name = "Avatar Diamond Won", Tip = "Avatar Diamond Won.")]
    public class TAchievementAvatarDiamondWon : TAchievementCommon
    {
        /// <summary>
        /// Amount
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Amount of Diamond.")]
        public int Amount;

        /// <summary>
        /// Constructor of <c>TAchievementAvatarDiamondWon</c>
        /// </summary>
        public TAchievementAvatarDiamondWon()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = this.CalculateProportionDone(done, this.Amount);
            toDo = this.Amount;
            return done >= this.Amount;
        }

        public override bool OnDiamondWon(TUserAchievement userAchievement, int quantity)
        {
            // A single large win can jump past the target: with Amount 100, Done 90 and quantity
            // 25, Done becomes 115 and the call returns true, while the proportion is still capped
            // at 1.
            return this.ReturnCommonPlusN(userAchievement, quantity);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            TInterfaceBuilderImage iconBuilder = new TInterfaceBuilderImage();
            // The icon is a shared constant image rather than a configurable field.
            iconBuilder.Image = TConst.GetSingleton().Image.Unit.DiamondIcon;
            iconBuilder.Width = 20;
            iconBuilder.Height = 20;

            TInterfaceBuilderGrid gridBuilder = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Find {0} ", Amount), true), iconBuilder);

            return gridBuilder;
        }

    }
}
