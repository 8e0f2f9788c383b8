/*
 * Modal that shows a skill level's details with Upgrade and Cancel buttons. Upgrade changes the
 * characteristics object it was given, then runs the caller's callback and closes.
 */
using Common.Avatar;
using Common.Unit;
using Loader;
using Message.Ressource;
using Message.Unit;
using Player;
using System;

namespace Controls
{
    public class TSkillUpgradeDialog : TDialogModal
    {
		TCaracteristics m_Caracteristics;

		Action m_ActionOnUpgrade;
		TBonusAndSkillLevel m_BonusAndSkillLevel;
		int m_LevelToAdd;

		public TSkillUpgradeDialog (Player.TScene scene, TCaracteristics caracteristics, TBonusAndSkillType bonusAndSkillType, int skillLevel, TBonusAndSkillLevel bonusAndSkillLevel, int levelToAdd, Action actionOnUpgrade) : base (scene)
        {
			m_LevelToAdd = levelToAdd;
			m_ActionOnUpgrade = actionOnUpgrade;
			m_Caracteristics = caracteristics;
			m_BonusAndSkillLevel = bonusAndSkillLevel;

			TSkillDetail skillDetail;

            AddControl(skillDetail = new TSkillDetail(InGameGUI.THelperRect.CreateRect(0.3f, 0.2f, 0.6f, 0.3f), bonusAndSkillType, skillLevel));

            AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.CreateRect(0.35f, 0.55f, 0.19f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Upgrade"), OnUpgrade));
            AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.CreateRect(0.66f, 0.55f, 0.19f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue (true, "Cancel"), Close));

            Modal.CenterAllControl(true);

			skillDetail.Init ();
        }

        void OnUpgrade()
        {
			// The list is created here the first time, because a characteristics object may carry
			// a null SkillList.
			if (m_Caracteristics.SkillList == null) {
				m_Caracteristics.SkillList = new Common.Generic.TList<TBonusAndSkillLevel>();
			}

			// An entry is added to the list only at level 0, on its first purchase, so later
			// upgrades do not add it twice. For example, Level 0 plus 1 adds the entry and sets
			// Level to 1; the next upgrade just makes it 2.
			if (m_BonusAndSkillLevel.Level == 0) {
				m_Caracteristics.SkillList.Add (m_BonusAndSkillLevel);
			}
			m_BonusAndSkillLevel.Level += m_LevelToAdd;

			m_ActionOnUpgrade ();

            Close();
        }
    }
}
