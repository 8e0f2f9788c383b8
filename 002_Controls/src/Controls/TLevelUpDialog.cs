/*
 * Lets the player spend pending level-up points on Endurance (life) or Mana inside a modal dialog.
 * The dialog edits a clone of the avatar's characteristics. Each Upgrade click bumps one value on
 * the clone and rebuilds every control through Draw. OK copies the clone back to the avatar
 * container and reports the level, while Cancel just closes and discards the clone. Base values
 * come from the template of the avatar's unit type, and Upgrade buttons appear only while points
 * remain.
 */
using InGameGUI;
using Loader;
using System;
using Player;
using Player.Avatar;
using Common.Avatar;
using UnityEngine;
using Common.ODX;
using Client.Loader;
using Common.World;
using Common.Protocol;
using Message.Ressource;
using Platform.Kongregate;

namespace Controls
{
    /// <summary>
    /// Level up dialog box.
    /// </summary>
    public class TLevelUpDialog : TDialogModal, IOnMessageReceived
    {
        #region Members
        private TAvatarContainer m_AvatarContainer;
        /// <summary>
        /// Unit template cast to IGetInitialCaracteristics; supplies the base PV and mana maxima
        /// that both rows scale from.
        /// </summary>
        private IGetInitialCaracteristics m_GetInitialCaracteristics;
        /// <summary>
        /// Recreated by every Draw; OnGUI reads it, so Draw has to run in the constructor before
        /// the first OnGUI.
        /// </summary>
        private TButton m_ButtonOk;
        private TButton m_ButtonCancel;
        /// <summary>
        /// Working copy edited by the Upgrade buttons; the avatar's own characteristics change only
        /// in OnOk.
        /// </summary>
        private TCaracteristics m_Caracteristics;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor of a level up dialog box.
        /// </summary>
        public TLevelUpDialog(TScene scene, TAvatarContainer avatarContainer)
            : base(scene)
        {
            m_AvatarContainer = avatarContainer;
            TUnitTypeCacheElement unitTypeCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_AvatarContainer.GetAvatarStaticInfo().IdUnitTypeVer);
            m_GetInitialCaracteristics = unitTypeCacheElement.UnitTemplateData as IGetInitialCaracteristics;
            // Cloning means Cancel leaves the avatar container untouched.
            m_Caracteristics = TODX.GetSingleton().Clone(m_AvatarContainer.Caracteristics);

            Draw();
        }
        #endregion

        #region Methods
        protected override void OnGUI()
        {
            base.OnGUI();
            // Evaluated every frame: with level 5 and 4 points spent, OK stays disabled; once the
            // fifth point is spent, 5 <= 5 enables it.
            m_ButtonOk.IsEnabled = m_AvatarContainer.Level <= m_Caracteristics.LevelValuesAlreadyIncreased();
        }

        /// <summary>
        /// Draw the controls.
        /// </summary>
        private void Draw()
        {
            // Draw runs again after every upgrade, so the previous controls are removed first to
            // keep them from stacking.
            Modal.ClearControls();

            AddControl(new TLabel(THelperRect.CreateRect(0.1f, 0.1f, 0.8f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Upgrade one of your characteristics")));

            Rect parentRect = THelperRect.CreateRect(0.1f, 0.2f, 0.8f, 0.5f);
            Rect headerRect = THelperRect.SubRect(parentRect, 0.0f, 0.0f, 1.0f, 0.1f);
            AddControl(new TLabel(THelperRect.SubRect(headerRect, 0.5f, 0.0f, 0.1f, 1.0f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Base")));
            AddControl(new TLabel(THelperRect.SubRect(headerRect, 0.6f, 0.0f, 0.1f, 1.0f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Level")));
            AddControl(new TLabel(THelperRect.SubRect(headerRect, 0.7f, 0.0f, 0.1f, 1.0f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Value")));

            Rect linesRect = THelperRect.SubRect(parentRect, 0.0f, 0.1f, 1.0f, 0.5f);

            Rect lineRect = THelperRect.SubRect(linesRect, 0.0f, 0.0f, 1.0f, 0.5f);
            // The hint shows BONUS_ENDURANCE_PERCENT_PV percent of base PV as an integer, and the
            // current value is base PV times (1 + bonus% x Endurance). With base 200, a bonus of
            // 10 and Endurance 3, the hint reads 20 and the current column 260.
            DrawLine(lineRect, TConst.GetSingleton().Image.Unit.PVIcon, "Life", TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} more Life Points per Level.", (int)(TCaracteristics.BONUS_ENDURANCE_PERCENT_PV * m_GetInitialCaracteristics.GetPVMax() / 100)), m_GetInitialCaracteristics.GetPVMax(), m_Caracteristics.Endurance, (1 + 0.01 * TCaracteristics.BONUS_ENDURANCE_PERCENT_PV * m_Caracteristics.Endurance) * m_GetInitialCaracteristics.GetPVMax(), delegate
            {
                // Increments the clone, then Draw rebuilds the dialog so the level column, current
                // value and Upgrade buttons all reflect it.
                m_Caracteristics.Endurance++;
                Draw();
            });

            lineRect = THelperRect.SubRect(linesRect, 0.0f, 0.5f, 1.0f, 0.5f);
            // Same formulas for mana with BONUS_MANA_PERCENT_MANA; the icon and name come from the
            // avatar's static info, and the name is translated for the hint.
            DrawLine(lineRect, m_AvatarContainer.GetAvatarStaticInfo().ManaIcon, m_AvatarContainer.GetAvatarStaticInfo().ManaName, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} more {1} per Level.", (int)(TCaracteristics.BONUS_MANA_PERCENT_MANA * m_GetInitialCaracteristics.GetManaMax() / 100), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, m_AvatarContainer.GetAvatarStaticInfo().ManaName)), m_GetInitialCaracteristics.GetManaMax(), m_Caracteristics.Mana, (1 + 0.01 * TCaracteristics.BONUS_MANA_PERCENT_MANA * m_Caracteristics.Mana) * m_GetInitialCaracteristics.GetManaMax(), delegate
            {
                m_Caracteristics.Mana++;
                Draw();
            });

            m_ButtonOk = new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.15f, 0.6f, 0.3f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "OK"), OnOk);
            AddControl(m_ButtonOk);

            m_ButtonCancel = new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.55f, 0.6f, 0.3f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Cancel"), OnCancel);
            AddControl(m_ButtonCancel);

            Modal.CenterAllControl(true);
        }

        /// <summary>
        /// On OK button clicked.
        /// </summary>
        private void OnOk()
        {
            // Commits the edited clone to the container before the avatar level is reported to the
            // platform statistics.
            m_AvatarContainer.SetCaracteristics(m_Caracteristics);

            //Fire Kongregate
            TKongregateStatistics.FireAvatarLevel(m_AvatarContainer);

            Close();
        }

        /// <summary>
        /// On Cancel button clicked.
        /// </summary>
        private void OnCancel()
        {
            Close();
        }

        /// <summary>
        /// Draw one line in the dialog.
        /// </summary>
        private void DrawLine(Rect lineRect, int icon, string nameToTranslate, string translatedHint,
                              double initial, int level, double current, Action actionOnClick)
        {
            Rect textRect;
            // Splits the left half of the line into a square icon on its left and textRect
            // covering the rest.
            AddControl(new TImageViewer(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(lineRect, 0.0f, 0.0f, 0.5f, 1.0f), out textRect), icon));
            AddControl(new TLabel(THelperRect.SubRect(textRect, 0.0f, 0.0f, 0.4f, 0.4f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, nameToTranslate), "LeftAlignedText"));
            AddControl(new TLabel(THelperRect.SubRect(textRect, 0.0f, 0.4f, 1.0f, 0.6f), translatedHint, "ItalicText"));
            // Base, level and current columns sit at 50%, 60% and 70% of the line, matching the
            // header labels placed in Draw.
            AddControl(new TLabel(THelperRect.SubRect(lineRect, 0.5f, 0.2f, 0.1f, 1.0f), initial.ToString()));
            AddControl(new TLabel(THelperRect.SubRect(lineRect, 0.6f, 0.2f, 0.1f, 1.0f), level.ToString()));
            // F0 rounds the computed double to a whole number for display.
            AddControl(new TLabel(THelperRect.SubRect(lineRect, 0.7f, 0.2f, 0.1f, 1.0f), current.ToString("F0")));
            // Upgrade shows only while the level exceeds the points spent on the clone, so the
            // buttons vanish on the redraw after the last point is used.
            if (m_AvatarContainer.Level > m_Caracteristics.LevelValuesAlreadyIncreased())
            {
                AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.SubRect(lineRect, 0.8f, 0.0f, 0.2f, 1.0f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Upgrade"), actionOnClick));
            }
        }
        #endregion

        #region IOnMessageReceived members
        /// <summary>
        /// Callback on message received.
        /// </summary>
        public void OnMessageReceived(TMessage message)
        {
        }
        #endregion
    }
}
