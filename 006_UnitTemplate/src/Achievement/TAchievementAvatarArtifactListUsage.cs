/*
 * Counts progress toward using any artifact from a configured list a given number of times. Each
 * use event whose artifact id matches an entry in ArtifactList adds one to the user's Done through
 * ReturnCommonPlusOne. That call also sends the progress message and then asks IsCompleted whether
 * Done has reached Number. Because progress is a running sum, IsMax reports false. GetDoc builds a
 * row with the count text followed by the configured Icon at 20 by 20.
 */
using Common.Avatar;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using System.Collections.Generic;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Avatar Artifact list usage", Tip = "Avatar Artifact list usage.")]
    public class TAchievementAvatarArtifactListUsage : TAchievementCommon
    {
        /// <summary>
        /// Artifact list
        /// </summary>
        [ODXAttribute, ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "Artifact List.")]
        public TList<TArtifactBox> ArtifactList;

        /// <summary>
        /// Number
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number.")]
        public int Number;

        /// <summary>
        /// Icon
        /// </summary>
        [ODXAttribute, ODXConstraintIsImage(Tip = "Image for documentation.")]
        public int Icon;

        /// <summary>
        /// Constructor of <c>TAchievementAvatarArtifactListUsage</c>
        /// </summary>
        public TAchievementAvatarArtifactListUsage()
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
            return done >= this.Number;
        }

        public override bool OnAvatarUseArtifact(TUserAchievement userAchievement, int idArtifact)
        {
            // The scan stops at the first matching box, so an id listed twice in ArtifactList
            // still adds only one per use. When no box matches, the method returns false without
            // touching Done or sending any message.
            foreach (TArtifactBox box in this.ArtifactList)
            {
                if (box.Artifact == idArtifact)
                {
                    return this.ReturnCommonPlusOne(userAchievement);
                }
            }

            return false;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            TInterfaceBuilderImage iconBuilder = new TInterfaceBuilderImage();
            iconBuilder.Image = this.Icon;
            iconBuilder.Width = 20;
            iconBuilder.Height = 20;

            // The text and the icon sit side by side in a horizontal grid, which is why the format
            // string ends with a space.
            TInterfaceBuilderGrid gridBuilder = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Use {0} ", this.Number), true), iconBuilder);

            return gridBuilder;
        }

    }
}
