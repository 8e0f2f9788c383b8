/*
 * Completes when the avatar, or one of its weapon categories, reaches a target Level. Done holds
 * the highest level reported so far, because ReturnCommonMax overwrites it only with a larger
 * value; IsMax is true to match. A null WeaponXPCategory makes avatar level-ups count. A set
 * category makes only weapon level-ups of that category count.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Achievement
{
    [ODXDoc(Name = "Avatar Level", Tip = "Avatar Level.")]
    public class TAchievementAvatarLevel : TAchievementCommon
    {
        /// <summary>
        /// Level
        /// </summary>
        [ODXAttribute, ODXConstraintIsIntStrictlyPositive(Tip = "Level Reached.")]
        public int Level;

        /// <summary>
        /// Weapon Level
        /// </summary>
        [ODXAttribute, ODXConstraintIsObjectNullOrConstraintOK(Tip = "Weapon type or null.")]
        public TWeaponXPCategory WeaponXPCategory;

        /// <summary>
        /// Constructor of <c>TAchievementAvatarLevel</c>
        /// </summary>
        public TAchievementAvatarLevel()
        {
        }

        public override bool IsMax()
        {
            return true;
        }

        public override bool IsCompleted(int done, out double proportionDone, out int toDo)
        {
            // calculate proportion
            proportionDone = CalculateProportionDone(done, Level);
            toDo = Level;
            return done >= Level;
        }

        public override bool OnAvatarLevelUp(TUserAchievement userAchievement, int newLevel)
        {
            // When a category is configured, avatar level-ups are ignored; the && short-circuits,
            // so no progress message is sent.
            return WeaponXPCategory == null && ReturnCommonMax(userAchievement, newLevel);
        }

        public override bool OnAvatarWeaponLevelUp(TUserAchievement userAchievement, TWeaponXPCategory weaponXPCategory, int newLevel)
        {
            // Categories are compared with ==. When they differ, ReturnCommonMax is never reached,
            // so Done stays as it was and nothing is sent.
            return WeaponXPCategory == weaponXPCategory && ReturnCommonMax(userAchievement, newLevel);
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, global::Common.Unit.IGetUnitTypeById getUnitTypeById, IGetArtifactById getArtifactById)
        {
            if (WeaponXPCategory == null)
            {
                return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Reach Level {0}", Level), true);
            }

            // The category's text is first looked up through getI18NValue and then placed into the
            // outer format.
            return new TInterfaceBuilderNotTranslatedText(getI18NValue.GetI18NValue(true, "Reach {0} Level {1}", getI18NValue.GetI18NValue(true, WeaponXPCategory.Text()), Level), true);
        }
    }
}
