/*
 * Tracks how many times the avatar uses one specific artifact, identified by the Artifact id. A
 * use event counts only when its id equals Artifact; it then adds one to Done and returns whether
 * Done has reached Number. GetDoc looks the artifact up so it can show its image beside the count.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Avatar Artifact usage", Tip = "Avatar Artifact usage.")]
    public class TAchievementAvatarArtifactUsage : TAchievementCommon
    {
        /// <summary>
        /// Artifact id
        /// </summary>
        [ODXAttribute, ODXConstraintIsArtifactNotNull(Tip = "Artifact.")]
        public int Artifact;

        /// <summary>
        /// Number
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number.")]
        public int Number;


        public TAchievementAvatarArtifactUsage()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, Number);
            toDo = Number;
            // With Number 3, done 2 gives a proportion of about 0.67 and false, while done 3 gives
            // 1.0 and true.
            return done >= Number;
        }

        public override bool OnAvatarUseArtifact(TUserAchievement userAchievement, int idArtifact)
        {
            // Any other artifact id returns false without changing Done or sending a progress
            // message.
            if (idArtifact == this.Artifact)
            {
                return this.ReturnCommonPlusOne(userAchievement);
            }

            return false;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            // The lookup result is read directly for its image id, so GetDoc needs Artifact to
            // resolve to an existing artifact.
            TArtifact artifact = getArtifactById.GetArtifact(this.Artifact);

            TInterfaceBuilderImage iconBuilder = new TInterfaceBuilderImage();
            iconBuilder.Image = artifact.IdImageVer;
            iconBuilder.Width = 20;
            iconBuilder.Height = 20;

            TInterfaceBuilderGrid gridBuilder = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Use {0} ", Number), true), iconBuilder);

            return gridBuilder;
        }

    }
}
