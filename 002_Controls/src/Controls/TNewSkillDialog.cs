/*
 * Lets the player spend available skill points in a modal dialog that works on a clone of the
 * avatar's characteristics. The skill array reports a clicked skill and level to OnSkillSelected.
 * OnSkillSelected opens an upgrade dialog if the remaining points allow it, or a detail dialog
 * otherwise, and hands it Draw for refreshing. OK copies the clone to the avatar container, and
 * Cancel closes without touching it. The points available are capped by the smaller of the avatar
 * level and the total skill level the avatar can reach.
 */
using InGameGUI;
using Loader;
using System;
using Player;
using Player.Avatar;
using Common.Avatar;
using UnityEngine;
using Common.Unit;
using Common.ODX;
using Client.Loader;

namespace Controls
{
    /// <summary>
    /// New skill dialog box.
    /// </summary>
    public class TNewSkillDialog : TDialogModal
    {
        #region Members
        private TAvatarContainer m_AvatarContainer;
        private TButton m_ButtonOk;
        private TButton m_ButtonCancel;
        /// <summary>
        /// Working copy that the skill array and the upgrade dialogs modify; committed only in
        /// OnOk.
        /// </summary>
        private TCaracteristics m_Caracteristics;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor of a new skill dialog box.
        /// </summary>
        public TNewSkillDialog(TScene scene, TAvatarContainer avatarContainer)
            : base(scene)
        {
            m_AvatarContainer = avatarContainer;
            m_Caracteristics = TODX.GetSingleton().Clone(m_AvatarContainer.Caracteristics);

            Draw();
        }
        #endregion

        #region Methods
        protected override void OnGUI()
        {
            base.OnGUI();
            // OK is enabled once the spent points reach either cap: with level 3 and a total
            // possible of 10, three spent points enable it.
            m_ButtonOk.IsEnabled = m_AvatarContainer.Level <= m_Caracteristics.SkillValuesAlreadyIncreased(true) || m_AvatarContainer.TotalSkillLevelPossible(TLoaderSingleton.GetSingleton().RessourceLoader) <= m_Caracteristics.SkillValuesAlreadyIncreased(true);
        }

        /// <summary>
        /// Draw the controls.
        /// </summary>
        private void Draw()
        {
            Modal.ClearControls();

            Rect parentRect = THelperRect.CreateRect(0.2f, 0.0f, 0.5f, 0.75f);
            AddControl(new TLabel(THelperRect.SubRect(parentRect, 0.0f, 0.0f, 1.0f, 0.06f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Upgrade one of your skills")));

            Rect linesRect = THelperRect.SubRect(parentRect, 0.0f, 0.15f, 1.0f, 0.7f);

            Rect labelRect = THelperRect.SubRect(parentRect, 0.0f, 0.07f, 1f, 0.78f);
            // Box behind the left two thirds, under the Active header; the Passive header covers
            // the remaining third.
            AddControl(new TBox(THelperRect.SubRect(labelRect, 0f, 0f, 0.6667f, 1f)));
            AddControl(new TLabel(THelperRect.SubRect(parentRect, 0.0f, 0.07f, 0.6667f, 0.06f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Active")));
            AddControl(new TLabel(THelperRect.SubRect(parentRect, 0.6667f, 0.07f, 0.3333f, 0.06f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Passive")));
            AddControl(new TSkillArray(linesRect, m_AvatarContainer, m_Caracteristics, OnSkillSelected, true));

            // Remaining choices are min(level, total possible) minus points spent, so level 4, a
            // total of 10 and 1 spent shows 3. This count passes IsArcadeMode, while OnGUI and
            // OnSkillSelected pass true.
            AddControl(new TLabel(THelperRect.SubRect(parentRect, 0.0f, 0.9f, 0.4f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Choose {0} Skill(s)", Math.Min(m_AvatarContainer.Level, m_AvatarContainer.TotalSkillLevelPossible(TLoaderSingleton.GetSingleton().RessourceLoader)) - m_Caracteristics.SkillValuesAlreadyIncreased(TStorageSingleton.GetSingleton().IsArcadeMode))));

            m_ButtonOk = new TButton(THelperRect.SubRect(parentRect, 0.5f, 0.9f, 0.24f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "OK"), OnOk);
            AddControl(m_ButtonOk);

            m_ButtonCancel = new TButton(THelperRect.SubRect(parentRect, 0.75f, 0.9f, 0.24f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Cancel"), OnCancel);
            AddControl(m_ButtonCancel);

            Modal.CenterAllControl(true);
        }

        /// <summary>
        /// On skill selected.
        /// </summary>
        /// <param name="bonusAndSkillType">Selected skill type.</param>
        /// <param name="skillLevel">Selected skill level.</param>
        private void OnSkillSelected(TBonusAndSkillType bonusAndSkillType, int skillLevel)
        {
            TBonusAndSkillArray bonusAndSkillArray = null;
            TUnitTypeCacheElement unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer);
            // Fills bonusAndSkillArray with the skill categories of the avatar's unit type; the
            // returned flag is not read.
            bool isAvatar = unitTypeCacheElement.GetOrCreateUnitType().IsAvatar(out bonusAndSkillArray);
            int oldLevel = 0;
            TBonusAndSkillLevel bonusAndSkillLevel = null;

            // Finds the category containing the clicked type, then the clone's entry for that
            // category and type, to learn its current level.
            foreach (TBonusAndSkillCategory bonusAndSkillCategory in bonusAndSkillArray.CategoryList)
            {
                if (bonusAndSkillCategory.TypeList.Contains(bonusAndSkillType))
                {
                    if (m_Caracteristics.SkillList != null)
                    {
                        foreach (TBonusAndSkillLevel bonusAndSkillLevelLoop in m_Caracteristics.SkillList)
                        {
                            if (bonusAndSkillLevelLoop.CategoryNameToTranslate == bonusAndSkillCategory.CategoryNameToTranslate && bonusAndSkillLevelLoop.TypeNameToTranslate == bonusAndSkillType.TypeNameToTranslate)
                            {
                                bonusAndSkillLevel = bonusAndSkillLevelLoop;
                                oldLevel = bonusAndSkillLevel.Level;
                            }
                        }
                    }
                    // Without an existing entry, a new level-0 entry is made; it goes to the
                    // upgrade dialog and is not added to SkillList here.
                    if (bonusAndSkillLevel == null)
                    {
                        bonusAndSkillLevel = new TBonusAndSkillLevel();
                        bonusAndSkillLevel.CategoryNameToTranslate = bonusAndSkillCategory.CategoryNameToTranslate;
                        bonusAndSkillLevel.TypeNameToTranslate = bonusAndSkillType.TypeNameToTranslate;
                        bonusAndSkillLevel.Level = 0;
                    }
                }
            }

            // Upgrades only when the clicked level is not below the current one and the extra
            // points stay under the cap. With cap 5, 2 spent, old level 1 and clicked level 2, 5 >
            // 2+2-1 = 3, so the upgrade dialog opens with 1+2-1 = 2; clicking level 0 instead
            // opens the details.
            if (oldLevel <= skillLevel && Math.Min(m_AvatarContainer.Level, m_AvatarContainer.TotalSkillLevelPossible(TLoaderSingleton.GetSingleton().RessourceLoader)) > m_Caracteristics.SkillValuesAlreadyIncreased(true) + skillLevel - oldLevel)
            {
                // Draw is passed as the last argument; invoking it rebuilds this dialog from the
                // clone.
                new TSkillUpgradeDialog(TScene.CurrentScene, m_Caracteristics, bonusAndSkillType, skillLevel, bonusAndSkillLevel, 1 + skillLevel - oldLevel, Draw);
            }
            else
            {
                new TSkillDetailDialog(TScene.CurrentScene, bonusAndSkillType, skillLevel);
            }
        }

        /// <summary>
        /// On OK button clicked.
        /// </summary>
        private void OnOk()
        {
            // Commits the clone, including every change made through the upgrade dialogs.
            m_AvatarContainer.SetCaracteristics(m_Caracteristics);
            Close();
        }

        /// <summary>
        /// On Cancel button clicked.
        /// </summary>
        private void OnCancel()
        {
            Close();
        }
        #endregion
    }
}
