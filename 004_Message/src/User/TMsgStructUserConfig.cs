using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.User
{
    /// <summary>
    /// All possible configuration options for users.
    /// </summary>
    [ODXType(HasConstraints=true)]
    public class TMsgStructUserConfig: TSuper
    {
        /// <summary>
        /// Well, not really a setting, but keeping track of what the user bought.
        /// This is all settings, so well.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public TList<int> UnlockedAvatarList;

        /// <summary>
        /// Number of casino plays so far.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public int NbCasinoPlays;

        /// <summary>
        /// Set once the user makes any purchase.
        /// </summary>
        [ODXPropertyOrField(IsMandatory=true)]
        public bool HasBoughtSomething;




        // Tutorials which have been skipped by the user

        [ODXPropertyOrField(IsMandatory = true)]
        public bool NoMoreSkillTuto;

        /// <summary>
        /// Each NoMore flag set to true skips that tutorial.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = true)]
        public bool NoMoreMapTuto;

        [ODXPropertyOrField(IsMandatory = true)]
        public bool NoMoreChickenTuto;

        [ODXPropertyOrField(IsMandatory = true)]
        public bool NoMoreSurvivalTuto;

        [ODXPropertyOrField(IsMandatory = true)]
        public bool NoMoreStunTuto;

        [ODXPropertyOrField(IsMandatory = true)]
        public bool NoMoreMezTuto;

        [ODXPropertyOrField(IsMandatory = true)]
        public bool NoMoreRootTuto;

        /// <summary>
        /// Language chosen by the user.
        /// </summary>
        [ODXPropertyOrField(IsMandatory = true)]
        public int IdLanguage;

        /// <summary>
        /// Returns false when the list is null, so a missing list means nothing is unlocked.
        /// </summary>
        public bool IsAvatarUnlocked(int idAvatarUnitType)
        {
            // Linear search over the unlocked ids.
            return (UnlockedAvatarList != null) && UnlockedAvatarList.Contains(idAvatarUnitType);
        }
    }
}
