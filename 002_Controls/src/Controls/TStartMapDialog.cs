/*
 * Modal dialog that lets the player pick a difficulty for one campaign map and then launch it. The
 * constructor lays out the map title, a fog-of-war preview, a three-row radio group with
 * completion icons, and a start button. A message label is added for the final map only. The
 * constructor then preselects the first difficulty not yet completed. OnSelected keeps
 * m_BoxMapDifficultyOrNull in step with the radio group and enables the start button from the
 * matching m_CanStart flag. StartMap reads that selection, works out the rewards and pushes a
 * loading scene for a solo game on this map.
 */
using System;
using Common.ODX;
using UnityEngine;
using Common.Helper;
using Common.Generic;
using Common.Unit;
using Common.CommandBase;
using Common.World;
using Common.Protocol;
using Common.Geom;
using Common.Avatar;
using Message.Unit;
using Message.Image;
using Message.Sound;
using Message.Avatar;
using Message.Ressource;
using Client.CommandRendering;
using Client.Loader;
using Controls;
using Controls.OutGame;
using Player;
using InGameGUI;
using Loader;

namespace Controls
{
    public class TStartMapDialog : TDialogModal
    {
        private TMsgStructCampaignMap m_MsgStructCampaignMap;
        /// <summary>
        /// The first flag goes into the campaign map configuration at start; the second decides
        /// whether the message label exists and gets warnings.
        /// </summary>
        private bool m_IsAttemptToCompleteCampaign, m_IsFinalMap;
        /// <summary>
        /// Per-difficulty permission to start; OnSelected copies the matching flag into
        /// m_ButtonStart.IsEnabled.
        /// </summary>
        private bool m_CanStartEasy, m_CanStartNormal, m_CanStartHard;

        /// <summary>
        /// Current selection. OnSelected sets it to null when the radio group reports no difficulty
        /// box, yet the constructor's switch and StartMap read it without a null check.
        /// </summary>
        private TBox<EMapDifficulty> m_BoxMapDifficultyOrNull = null;
        private TAvatar m_Avatar;
        private TButton m_ButtonStart;
        private TLabel m_LabelMessage;
        /// <summary>
        /// Copied into the static TSceneEndOfGame.IsAttemptToCompleteGiftiz when the map starts.
        /// </summary>
        private bool m_IsAttemptToCompleteGiftiz;

        public TStartMapDialog(TScene scene, TMsgStructCampaignMap msgStructCampaignMap, TAvatar avatar, bool isFinalMap, bool isAttemptToCompleteCampaign,
            bool canStartEasy, bool canStartNormal, bool canStartHard, bool isAttemptToCompleteGiftiz)
            : base(scene)
        {
            m_IsAttemptToCompleteCampaign = isAttemptToCompleteCampaign;
            m_IsFinalMap = isFinalMap;
            m_CanStartEasy = canStartEasy;
            m_CanStartNormal = canStartNormal;
            m_CanStartHard = canStartHard;
            m_IsAttemptToCompleteGiftiz = isAttemptToCompleteGiftiz;
            m_Avatar = avatar;
            m_MsgStructCampaignMap = msgStructCampaignMap;

            // Every control below is placed by fractions of this region: title in the top fifth,
            // preview left and difficulty choice right in the middle band, buttons along the
            // bottom.
            Rect rectGlobal = THelperRect.CreateRect(0.3f, 0.2f, 0.5f, 0.6f);
            AddControl(new TLabel(THelperRect.SubRect(rectGlobal, 0, 0, 1, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(m_MsgStructCampaignMap.IdI18NKeyName), "BoldText"));
            Rect rectFow = THelperRect.SquareCenter(THelperRect.SubRect(rectGlobal, 0, 0.25f, 0.45f, 0.5f));
            AddControl(new TBox(THelperRect.Grow(rectFow, 5f)));
            TFogOfWarViewer fow = new TFogOfWarViewer(rectFow, m_MsgStructCampaignMap);
            AddControl(fow);

            TRadioButtonGroup<TBox<EMapDifficulty>> radioButton = new TRadioButtonGroup<TBox<EMapDifficulty>>(THelperRect.SubRect(rectGlobal, 0.55f, 0.25f, 0.45f, 0.5f), OnSelected);
            AddControl(radioButton);

            m_ButtonStart = new TButton(THelperRect.CreateButtonRect(THelperRect.SubRect(rectGlobal, 0, 0.85f, 0.48f, 0.15f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Start Map"), StartMap);
            AddControl(m_ButtonStart);
            Modal.AddButtonClose(THelperRect.CreateButtonRect(THelperRect.SubRect(rectGlobal, 0.52f, 0.85f, 0.48f, 0.15f)));

            if (isFinalMap)
            {
                // Created only for the final map; OnSelected touches it only under m_IsFinalMap,
                // so it stays null otherwise.
                m_LabelMessage = new TLabel(THelperRect.CreateRect(0.3f, 0.8f, 0.5f, 0.1f), "", "SmallText");
                AddControl(m_LabelMessage);
            }

            Modal.CenterAllControl();

            fow.Init();

            // The default starts at Easy, and the checks below move it up one step per completed
            // level, in order.
            m_BoxMapDifficultyOrNull = new TBox<EMapDifficulty>(EMapDifficulty.Easy);

            // Each row shows a completion icon in its left 30 percent and the radio button in the
            // other 70 percent; rows start at 0, 0.35 and 0.7 of the group's height.
            if (m_MsgStructCampaignMap.CompletedEasy)
            {
                AddControl(new TImageViewer(THelperRect.SubRect(radioButton.MyRect, 0f, 0f, 0.3f, 0.3f), TConst.GetSingleton().Image.OutGameGUI.CompletedEasy));
                // Buttons are added Easy, Normal, Hard, so their indices are 0, 1 and 2, which the
                // final switch relies on.
                radioButton.AddButton(new TBox<EMapDifficulty>(EMapDifficulty.Easy), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Easy"), THelperRect.SubRect(radioButton.MyRect, 0.3f, 0f, 0.7f, 0.3f));
                m_BoxMapDifficultyOrNull = new TBox<EMapDifficulty>(EMapDifficulty.Normal);
            }
            else
            {
                AddControl(new TImageViewer(THelperRect.SubRect(radioButton.MyRect, 0f, 0f, 0.3f, 0.3f), TConst.GetSingleton().Image.OutGameGUI.CompletedNot));
                radioButton.AddButton(new TBox<EMapDifficulty>(EMapDifficulty.Easy), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Easy"), THelperRect.SubRect(radioButton.MyRect, 0.3f, 0f, 0.7f, 0.3f));
            }

            if (m_MsgStructCampaignMap.CompletedNormal)
            {
                AddControl(new TImageViewer(THelperRect.SubRect(radioButton.MyRect, 0f, 0.35f, 0.3f, 0.3f), TConst.GetSingleton().Image.OutGameGUI.CompletedNormal));
                radioButton.AddButton(new TBox<EMapDifficulty>(EMapDifficulty.Normal), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Normal"), THelperRect.SubRect(radioButton.MyRect, 0.3f, 0.35f, 0.7f, 0.3f));

                // Moves to Hard only when the default already became Normal. Example: Easy and
                // Normal completed gives Hard. Easy not completed but Normal completed leaves
                // Easy.
                if (m_BoxMapDifficultyOrNull != null)
                {
                    if (m_BoxMapDifficultyOrNull.Object == EMapDifficulty.Normal)
                    {
                        m_BoxMapDifficultyOrNull = new TBox<EMapDifficulty>(EMapDifficulty.Hard);
                    }
                }
            }
            else
            {
                AddControl(new TImageViewer(THelperRect.SubRect(radioButton.MyRect, 0f, 0.35f, 0.3f, 0.3f), TConst.GetSingleton().Image.OutGameGUI.CompletedNot));
                radioButton.AddButton(new TBox<EMapDifficulty>(EMapDifficulty.Normal), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Normal"), THelperRect.SubRect(radioButton.MyRect, 0.3f, 0.35f, 0.7f, 0.3f));
            }

            if (m_MsgStructCampaignMap.CompletedHard)
            {
                AddControl(new TImageViewer(THelperRect.SubRect(radioButton.MyRect, 0f, 0.7f, 0.3f, 0.3f), TConst.GetSingleton().Image.OutGameGUI.CompletedHard));
                radioButton.AddButton(new TBox<EMapDifficulty>(EMapDifficulty.Hard), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Hard"), THelperRect.SubRect(radioButton.MyRect, 0.3f, 0.7f, 0.7f, 0.3f));
            }
            else
            {
                AddControl(new TImageViewer(THelperRect.SubRect(radioButton.MyRect, 0f, 0.7f, 0.3f, 0.3f), TConst.GetSingleton().Image.OutGameGUI.CompletedNot));
                radioButton.AddButton(new TBox<EMapDifficulty>(EMapDifficulty.Hard), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Hard"), THelperRect.SubRect(radioButton.MyRect, 0.3f, 0.7f, 0.7f, 0.3f));
            }

            // Only the Easy case calls OnSelected directly here, which sets the start button and
            // any final-map warning for Easy; the Normal and Hard cases only set the selected
            // index.
            switch (m_BoxMapDifficultyOrNull.Object)
            {
                case EMapDifficulty.Easy: radioButton.SelectedIndice = 0; OnSelected(m_BoxMapDifficultyOrNull); break;
                case EMapDifficulty.Normal: radioButton.SelectedIndice = 1; break;
                case EMapDifficulty.Hard: radioButton.SelectedIndice = 2; break;
            }
        }

        /// <summary>
        /// Clears any earlier warning, then stores the chosen difficulty and enables the start
        /// button only if that difficulty is allowed. On the final map a refused difficulty also
        /// shows a translated warning. For example, Hard with m_CanStartHard false disables the
        /// button and fills {0} with the translated "Hard".
        /// </summary>
        private void OnSelected(TBox<EMapDifficulty> boxMapDifficulty)
        {
            if (m_IsFinalMap)
            {
                m_LabelMessage.Text = "";
            }
            // Also false for null, so a cleared radio selection reaches the else branch, which
            // drops the selection and disables starting.
            if (boxMapDifficulty is TBox<EMapDifficulty>)
            {
                m_BoxMapDifficultyOrNull = boxMapDifficulty;

                switch (m_BoxMapDifficultyOrNull.Object)
                {
                    case EMapDifficulty.Easy:
                        m_ButtonStart.IsEnabled = m_CanStartEasy;
                        if (m_IsFinalMap && m_CanStartEasy == false)
                        {
                            m_LabelMessage.Text = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Please complete all other missions in {0} mode before starting final mission in this mode", TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Easy"));
                        }
                        break;
                    case EMapDifficulty.Normal:
                        m_ButtonStart.IsEnabled = m_CanStartNormal;
                        if (m_IsFinalMap && m_CanStartNormal == false)
                        {
                            m_LabelMessage.Text = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Please complete all other missions in {0} mode before starting final mission in this mode", TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Normal"));
                        }
                        break;
                    case EMapDifficulty.Hard:
                        m_ButtonStart.IsEnabled = m_CanStartHard;
                        if (m_IsFinalMap && m_CanStartHard == false)
                        {
                            m_LabelMessage.Text = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Please complete all other missions in {0} mode before starting final mission in this mode", TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Hard"));
                        }
                        break;
                }
            }
            else
            {
                m_BoxMapDifficultyOrNull = null;
                m_ButtonStart.IsEnabled = false;
            }
        }

        /// <summary>
        /// Closes the dialog first, then builds the solo scene from the stored selection, which
        /// must be set by this point.
        /// </summary>
        private void StartMap()
        {
            Close();

            int expGained = 0;
            int favoriteUnitTypeGained = 0;

            // XP is granted only while the map is not in the FINISHED state, so replaying a
            // finished map passes 0.
            if (m_MsgStructCampaignMap.IdCampaignMapState != TCampaignMapStateConst.FINISHED)
            {
                expGained = m_MsgStructCampaignMap.XP;
            }

            // The favourite-unit reward is 1, 2 or 3 for Easy, Normal or Hard. It is given only
            // when neither this avatar nor another avatar of the same type has completed that
            // difficulty. Example: Normal with both flags false gives 2, otherwise 0.
            switch (m_BoxMapDifficultyOrNull.Object)
            {
                case EMapDifficulty.Easy:
                    if (m_MsgStructCampaignMap.CompletedEasy == false && m_MsgStructCampaignMap.AlreadyCompletedEasyByOtherAvatarOfSameType == false)
                    {
                        favoriteUnitTypeGained = 1;
                    }
                    break;
                case EMapDifficulty.Normal:
                    if (m_MsgStructCampaignMap.CompletedNormal == false && m_MsgStructCampaignMap.AlreadyCompletedNormalByOtherAvatarOfSameType == false)
                    {
                        favoriteUnitTypeGained = 2;
                    }
                    break;
                case EMapDifficulty.Hard:
                    if (m_MsgStructCampaignMap.CompletedHard == false && m_MsgStructCampaignMap.AlreadyCompletedHardByOtherAvatarOfSameType == false)
                    {
                        favoriteUnitTypeGained = 3;
                    }
                    break;
            }

            TLoaderSingleton.GetSingleton().RessourceLoader.GetMap_IFP(m_MsgStructCampaignMap.IdMapVer, null);
            // Static state read by the end-of-game scene, so it is set before the solo scene is
            // built and pushed.
            OutGameGUI.TSceneEndOfGame.IsAttemptToCompleteGiftiz = m_IsAttemptToCompleteGiftiz;
            // The campaign configuration carries the XP, reward tier and campaign-completion flag
            // computed above, alongside the map's persistent world data.
            TSceneSolo sceneSolo = new TSceneSolo(m_MsgStructCampaignMap.IdMapVer, m_BoxMapDifficultyOrNull.Object,
                m_Avatar, m_MsgStructCampaignMap.IdCampaignMap, m_MsgStructCampaignMap.IdI18NKeyName, true,
                new TMapConfigurationCampaign(expGained, favoriteUnitTypeGained, m_IsAttemptToCompleteCampaign), m_MsgStructCampaignMap.WorldPersistentData);

            if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null && TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.HasBoughtSomething)
            {
                TScene.PushScene(new OutGameGUI.TSceneLoading(sceneSolo));
            }
            else
            {
                TScene.PushScene(new OutGameGUI.TSceneLoading(sceneSolo));
            }
        }
    }
}
