/*
 * Counts completed campaigns toward NumberOfCampaigns. Each completion event adds one to Done, and
 * the result tells whether the target has been reached. The method adds one for every completion
 * event it receives, with no check of which avatar finished.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Campaign Finished", Tip = "Campaign Finished  (only once per Avatar).")]
    public class TAchievementCampaignFinished : TAchievementCommon
    {
        /// <summary>
        /// Number of campaigns 
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Number of Campaign (only once per Avatar).")]
        public int NumberOfCampaigns;


        public TAchievementCampaignFinished()
        {
        }

        public override bool IsMax()
        {
            return false;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, NumberOfCampaigns);
            toDo = NumberOfCampaigns;
            return done >= NumberOfCampaigns;
        }

        public override bool OnCampaignCompleted(TUserAchievement userAchievement)
        {
            return ReturnCommonPlusOne(userAchievement);
        }
        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            // The wording depends on the target. A target of 1 gives the single-campaign text, and
            // any larger count asks for campaigns finished with different avatars.
            if (this.NumberOfCampaigns == 1)
            {
                return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Complete {0} campaign", this.NumberOfCampaigns), true);
            }
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Complete {0} campaigns with different avatars", this.NumberOfCampaigns), true);
        }
    }
}
