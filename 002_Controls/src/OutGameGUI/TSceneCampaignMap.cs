/*
 * Shows the campaign map for one avatar. OnShow adds the out-game buttons and a hidden tab viewer
 * that holds only the campaign tab, and the scene reports itself as loading until that tab has
 * loaded and the avatar's unit type resolves. While it is loading, a black screen with a timed
 * progress bar is drawn; once it has loaded, the remaining tabs are added as soon as the avatar
 * has equipment. m_BeginProportion links the two phases.
 */
using System;
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Loader;
using Message.Ressource;
using Player.Avatar;
using Platform.Kongregate;
using UnityEngine;


namespace OutGameGUI
{
    public class TSceneCampaignMap : TSceneOutGame
    {
        private TAvatar m_Avatar;
        private TAvatarContainer m_AvatarContainer;
        private Controls.TTabViewerString m_TabViewer;
        private Controls.TCampaignTab m_CampaignTab;
        private bool m_IsFirstShow;
        private DateTime m_DateShow;
        /// <summary>
        /// Sets the starting fill of the loading bar: 0 until the first loaded frame, then 0.9, so
        /// any later loading draw only animates the last tenth.
        /// </summary>
        private float m_BeginProportion;
        public TSceneCampaignMap(TAvatar avatar)
        {
            m_Avatar = avatar;
            m_AvatarContainer = new Player.Avatar.TAvatarContainer(avatar);

            m_IsFirstShow = true;
            m_BeginProportion = 0.0f;

            TKongregateStatistics.FireAvatarLevel(m_AvatarContainer);
        }

        public TAvatar Avatar { get { return m_Avatar; } }

        public override bool IsLoading
        {
            get
            {
                // Before OnShow creates the campaign tab this is always true; a null unit type
                // lookup also keeps the scene loading.
                return m_CampaignTab == null || m_CampaignTab.IsLoading || TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(m_Avatar.AvatarStaticInfo.IdUnitTypeVer) == null;
            }
        }

        public override void OnShow()
        {
            base.OnShow();
            // Sets the start time for the loading bar animation.
            m_DateShow = DateTime.UtcNow;

            AddControl(new Controls.TFreeDiamonds(InGameGUI.THelperRect.FullWindow));
            AddControl(new Controls.TUserDiamond(InGameGUI.THelperRect.FullWindow, true));

            var gold = new Controls.TAvatarGold(InGameGUI.THelperRect.FullWindow, true, m_AvatarContainer);
            AddControl(gold);

            AddControl(new Controls.TButtonPopOutGameScene(InGameGUI.THelperRect.FullWindow, true));
            AddControl(new Controls.TButtonAchievements(InGameGUI.THelperRect.FullWindow));
            AddControl(new Controls.TButtonBestiary(InGameGUI.THelperRect.FullWindow, m_AvatarContainer));
            AddControl(new Controls.TButtonAchievementsDaily(InGameGUI.THelperRect.FullWindow));
            AddControl(new Controls.TButtonRankings(InGameGUI.THelperRect.FullWindow));
            AddControl(new Controls.TButtonSurvival(InGameGUI.THelperRect.FullWindow, m_Avatar));

            // Controls

            m_TabViewer = new Controls.TTabViewerString(InGameGUI.THelperRect.OutGameBottomInternal(InGameGUI.THelperRect.FullWindow), true, (c) => { });
            AddControl(m_TabViewer);
            m_TabViewer.IsHidden = true;
            // Only the first OnShow passes true here, since the flag is cleared right after.
            m_CampaignTab = new Controls.TCampaignTab(m_TabViewer.TabRect, m_Avatar, m_IsFirstShow);
            m_TabViewer.AddTab(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Campaign"), m_CampaignTab, true);

            if (m_IsFirstShow)
            {
                m_IsFirstShow = false;
            }
        }

        protected override void DoOnGUIWhenLoading()
        {
            base.DoOnGUIWhenLoading();
            InGameGUI.THelperGUI.ColoredArea(InGameGUI.THelperRect.FullWindow, Common.Geom.TColor.Black);
            double secondsUp = (DateTime.UtcNow - m_DateShow).TotalSeconds;
            float proportion;

            // The first 4 seconds fill linearly to 0.8 (secondsUp/5), then 0.05 per second up to 1
            // at 8 seconds; at 6 seconds the proportion is 0.9.
            if (secondsUp <= 4)
            {
                proportion = (float)Math.Min(1.0, (secondsUp / 5.0));
            }
            else
            {
                proportion = (float)Math.Min(1.0, 0.80f + ((secondsUp - 4.0) / 20.0));

            }
            // Maps proportion into the range from m_BeginProportion to 1; with begin 0.9 and
            // proportion 0.9 the bar shows 0.99.
            TAbstractSceneLoading.DrawLoadingBar(m_BeginProportion + (1 - m_BeginProportion) * proportion);
            TAbstractSceneLoading.DrawSoonAvailable_IFN();
        }

        public override void DoOnGUIWhenLoaded()
        {
            m_BeginProportion = 0.9f;

            // TabCount is 1 only while the campaign tab is alone, so the five tabs are added once
            // per viewer; while equipment is null the viewer stays hidden and the test repeats
            // each call.
            if ((m_TabViewer.TabCount == 1) && (m_Avatar.Equipment != null))
            {
                m_TabViewer.IsHidden = false;
                m_TabViewer.AddTab(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Skills"), new Controls.TAvatarTab(m_TabViewer.TabRect, m_AvatarContainer), true);
                m_TabViewer.AddTab(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Equipment"), new Controls.TEquipmentTab(m_TabViewer.TabRect, m_AvatarContainer, true), true);
                m_TabViewer.AddTab(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Shop"), new Controls.TDealerTab(m_TabViewer.TabRect, m_AvatarContainer, 2), true);
                m_TabViewer.AddTab(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Lottery"), new Controls.TLotteryTab(m_TabViewer.TabRect, m_AvatarContainer, 2), true);
                m_TabViewer.AddTab(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Casino"), new Controls.TCasinoTab(m_TabViewer.TabRect, m_AvatarContainer), true);
            }


        }

    }
}
