/*
 * Shows an avatar's upper-cased translated name, a level and XP bar, and six characteristic rows
 * (life, mana, dexterity, damage, luck, wisdom), each with an intrinsic value and an equipment
 * bonus. The constructor reads the unit type's template data as IGetInitialCaracteristics and adds
 * the name label as a child control. OnGUI draws the children and the level bar. Only when
 * template data was found, it recomputes the charm dexterity bonus and then draws the rows.
 * Clicking any row icon opens an avatar help tab in a dialog.
 */
using System;
using Client.Loader;
using Common.Avatar;
using Common.Helper;
using Common.Unit;
using InGameGUI;
using Loader;
using Message.Ressource;
using Player;
using Player.Avatar;
using UnityEngine;

namespace Controls {
    public class TAvatarCaracteristics : TControlWithControlList {

        #region This
        private TAvatarContainer m_AvatarContainer;
        /// <summary>
        /// Null when the unit template data does not implement IGetInitialCaracteristics; OnGUI
        /// then skips all characteristic rows.
        /// </summary>
        private IGetInitialCaracteristics m_GetInitialCaracteristics;
        /// <summary>
        /// Sum of dexterity charm bonuses from learned skills, added to the intrinsic dexterity
        /// row.
        /// </summary>
        private Int32 m_CharmDexterityBonus;
        public TAvatarCaracteristics(Rect rect, TAvatarContainer avatarContainer) : base(rect) {
            m_AvatarContainer = avatarContainer;
            var unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer, null);
            m_GetInitialCaracteristics = unitTypeCacheElement.UnitTemplateData as IGetInitialCaracteristics;
            CalculateCharmBonus();
            
            AddControl(new TLabel(THelperRect.SubRect(MyRect, 0f, 0f, 1f, 0.15f), 
                TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(TLoaderSingleton.LANGUAGE_FOR_CARTOON,
                m_AvatarContainer.GetAvatarStaticInfo().NameToTranslate).ToUpperInvariant()));
        }

        /// <summary>
        /// Sums the DexterityBonus of each dexterity charm granted by the avatar's skills. It first
        /// resets the total to 0, because OnGUI calls this on every draw and the loop accumulates
        /// with +=. Each skill level is matched to the unit type's bonus-and-skill tree by category
        /// and type name.
        /// </summary>
        private void CalculateCharmBonus() {
            m_CharmDexterityBonus = 0;
            var unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer, null);
            TBonusAndSkillArray bonusAndSkillArray;
            // IsAvatar is used only for the tree it writes to bonusAndSkillArray; its return value
            // is ignored.
            unitTypeCacheElement.GetOrCreateUnitType().IsAvatar(out bonusAndSkillArray);
            if (unitTypeCacheElement != null) {
                TCaracteristics caracteristics = m_AvatarContainer.Caracteristics;
                // With no caracteristics or no skill list, the bonus stays 0.
                if (caracteristics != null && caracteristics.SkillList != null) {
                    for (Int32 i = 0; i < bonusAndSkillArray.CategoryList.Count; i++) {
                        TBonusAndSkillCategory bonusAndSkillCategory = bonusAndSkillArray.CategoryList[i];
                        for (Int32 j = 0; j < bonusAndSkillCategory.TypeList.Count; j++) {
                            TBonusAndSkillType bonusAndSkillType = bonusAndSkillCategory.TypeList[j];
                            for (Int32 k = 0; k < caracteristics.SkillList.Count; k++) {
                                TBonusAndSkillLevel bonusAndSkillLevel = caracteristics.SkillList[k];
                                if (bonusAndSkillCategory.CategoryNameToTranslate == bonusAndSkillLevel.CategoryNameToTranslate
                                    && bonusAndSkillType.TypeNameToTranslate == bonusAndSkillLevel.TypeNameToTranslate) {
                                    // Levels are one-based: level L reads LevelList[L - 1], and
                                    // levels of 0 or above the list's count are skipped. A skill
                                    // at level 2 whose entry 1 is a TBonusCharm carrying a
                                    // dexterity charm of 5 adds 5.
                                    if (bonusAndSkillLevel.Level > 0 && bonusAndSkillLevel.Level <= bonusAndSkillType.LevelList.Count) {
                                        TBonus bonus = bonusAndSkillType.LevelList[bonusAndSkillLevel.Level - 1].GetBonus();
                                        if (bonus != null && bonus is TBonusCharm) {
                                            TCharmType charmType = (bonus as TBonusCharm).CharmType;
                                            if (charmType is UnitTemplate.Common.TCharmTypeDexterityBonus) {
                                                m_CharmDexterityBonus += (charmType as UnitTemplate.Common.TCharmTypeDexterityBonus).DexterityBonus;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Children such as the name label are drawn first, then the level bar in the 15–23% band;
        /// the rows fill the bottom 75%.
        /// </summary>
        protected override void OnGUI() {
            DrawControls();
            DrawLevel(THelperRect.SubRect(MyRect, 0.05f, 0.15f, 0.9f, 0.08f));
            if (m_GetInitialCaracteristics != null) {
                // Recomputed on every draw, so changes to the avatar's skills show without
                // rebuilding the control.
                CalculateCharmBonus();
                DrawCaracteristics(THelperRect.SubRect(MyRect, 0f, 0.25f, 1f, 0.75f));
            }
        }
        #endregion This
        /// <summary>
        /// Gets the level figures from the avatar's total XP. The bar fill is
        /// nextLevelMinXpCurLevel divided by its sum with remainingXpToNextLevel, capped at 1: 30
        /// and 70 give a 0.3 fill and the text "XP 30/100". The sum is a Double, so the division is
        /// not integer division.
        /// </summary>
        private void DrawLevel(Rect rect) {
            Int32 xp = m_AvatarContainer.GetXP();
            Int32 level;
            Int32 nextLevelMinXpCurLevel;
            Int32 remainingXpToNextLevel;
            THelperAvatar.RecalculateLevel(xp, out level, out nextLevelMinXpCurLevel, out remainingXpToNextLevel);
            Double curAndNextLevelXP = nextLevelMinXpCurLevel + remainingXpToNextLevel;

            THelperGUI.ProportionBar(rect, (Single)Math.Min(nextLevelMinXpCurLevel / curAndNextLevelXP, 1), Common.Geom.TColor.Purple);
            String text = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(TLoaderSingleton.LANGUAGE_FOR_CARTOON, "Level {0}, XP {1}/{2}", level, nextLevelMinXpCurLevel, curAndNextLevelXP);
            THelperGUI.Label(rect, text, "WhiteText");
        }

        /// <summary>
        /// Lays out one row: an icon button, the translated name in the first 60% of the text area,
        /// and the intrinsic value in the next 20%. The equipment bonus goes in the last 20%, with
        /// "+" when positive, as is when negative, and nothing when zero. F0 rounds both values to
        /// whole numbers.
        /// </summary>
        private void DrawCaracteristic(Rect rectLine, Int32 icon, String nameToTranslate, Double valueIntrinsec, Double valueEquiment) {
            Rect rectText;
            Rect rectIcon = THelperRect.SubRectSquaredLeft(rectLine, out rectText);
            if (THelperGUI.Button(rectIcon, icon)) {
                // The help tab is placed in a TTabDialog on the current scene before Fill is
                // called on it.
                TTabHelp tabHelp = new TTabHelpAvatarTab(THelperRect.CreateRect(0.1f, 0.2f, 0.8f, 0.6f), m_AvatarContainer);
                new TTabDialog(TScene.CurrentScene, tabHelp);
                tabHelp.Fill();
            }
            THelperGUI.Label(THelperRect.SubRect(rectText, 0f, 0f, 0.6f, 1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(TLoaderSingleton.LANGUAGE_FOR_CARTOON, nameToTranslate));
            THelperGUI.Label(THelperRect.SubRect(rectText, 0.6f, 0f, 0.2f, 1f), valueIntrinsec.ToString("F0"));
            if (valueEquiment > 0) {
                THelperGUI.Label(THelperRect.SubRect(rectText, 0.8f, 0f, 0.2f, 1f), "+" + valueEquiment.ToString("F0"));
            } else if (valueEquiment < 0) {
                THelperGUI.Label(THelperRect.SubRect(rectText, 0.8f, 0f, 0.2f, 1f), valueEquiment.ToString("F0"));
            }
        }

        /// <summary>
        /// Six rows of one sixth each. Life and mana scale the template maximum by a percentage per
        /// point: with P percent per point, Endurance 2 and PVMax 100 give 100 × (1 + 0.02 × P).
        /// Life and mana pass 0 as the equipment bonus, so no bonus is shown for them. Luck and
        /// wisdom show an intrinsic 0 plus only equipment bonuses, and dexterity adds the charm
        /// bonus.
        /// </summary>
        private void DrawCaracteristics(Rect rect) {
            Rect rectLine = THelperRect.SubRect(rect, 0f, 0 * 1f / 6, 1f, 1f / 6);
            DrawCaracteristic(rectLine, TConst.GetSingleton().Image.Unit.PVIcon, "Life", (1 + 0.01 * TCaracteristics.BONUS_ENDURANCE_PERCENT_PV * m_AvatarContainer.Caracteristics.Endurance) * m_GetInitialCaracteristics.GetPVMax(), 0f);
            rectLine = THelperRect.SubRect(rect, 0f, 1 * 1f / 6, 1f, 1f / 6);
            DrawCaracteristic(rectLine, m_AvatarContainer.GetAvatarStaticInfo().ManaIcon, m_AvatarContainer.GetAvatarStaticInfo().ManaName, (1 + 0.01 * TCaracteristics.BONUS_MANA_PERCENT_MANA * m_AvatarContainer.Caracteristics.Mana) * m_GetInitialCaracteristics.GetManaMax(), 0f);
            rectLine = THelperRect.SubRect(rect, 0f, 2 * 1f / 6, 1f, 1f / 6);
            DrawCaracteristic(rectLine, TConst.GetSingleton().Image.Unit.AgilityIcon, "Dexterity", m_AvatarContainer.Caracteristics.Agility + m_GetInitialCaracteristics.GetAgility() + m_CharmDexterityBonus, m_AvatarContainer.Equipment.BonusAgility(TLoaderSingleton.GetSingleton().RessourceLoader));
            rectLine = THelperRect.SubRect(rect, 0f, 3 * 1f / 6, 1f, 1f / 6);
            DrawCaracteristic(rectLine, m_AvatarContainer.GetAvatarStaticInfo().DamageIcon, m_AvatarContainer.GetAvatarStaticInfo().DamageName, m_AvatarContainer.Caracteristics.Damage + m_GetInitialCaracteristics.GetDamage(), m_AvatarContainer.Equipment.BonusDamage(TLoaderSingleton.GetSingleton().RessourceLoader));
            rectLine = THelperRect.SubRect(rect, 0f, 4 * 1f / 6, 1f, 1f / 6);
            DrawCaracteristic(rectLine, TConst.GetSingleton().Image.Unit.LuckIcon, "Luck", 0, m_AvatarContainer.Equipment.BonusLuck(TLoaderSingleton.GetSingleton().RessourceLoader));
            rectLine = THelperRect.SubRect(rect, 0f, 5 * 1f / 6, 1f, 1f / 6);
            DrawCaracteristic(rectLine, TConst.GetSingleton().Image.Unit.WisdomIcon, "Wisdom", 0, m_AvatarContainer.Equipment.BonusWisdom(TLoaderSingleton.GetSingleton().RessourceLoader));
        }

    }
}
