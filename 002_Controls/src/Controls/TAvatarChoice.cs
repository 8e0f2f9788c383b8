/*
 * Panel for one avatar type on the choose-avatar page. The image and description scroll view are
 * built once, and the name, level and action buttons are drawn in immediate mode every frame.
 * SetAvatar must be called before the first frame, because OnGUI reads the static info
 * unconditionally. The avatar itself may be null when none exists yet. The buttons depend on
 * whether the type is unlocked and whether the avatar exists and has experience. They start the
 * campaign, create, reset or unlock the avatar, or open the diamond shop. Avatar-manager callbacks
 * return through ResetAvatar, which launches the campaign only when m_StartAfterAvatarCreation was
 * set before the request.
 */
using UnityEngine;

using Message.Ressource;

using Player;
using Loader;
using Common.Avatar;

namespace Controls
{
    public class TAvatarChoice : TControlWithControlList
    {
        /// <summary>
        /// Null until the user has an avatar of this type.
        /// </summary>
        private TAvatar m_Avatar;
        private TAvatarStaticInfo m_AvatarStaticInfo;

        private Player.Avatar.TAvatarManager m_AvatarManager;
        private TImageViewer m_ImageViewer;
        private TScrollViewText m_ScrollViewerText;
        private TLabel m_Label;

        /// <summary>
        /// Set by the actions that should go straight into the campaign once the manager calls
        /// back. ResetAvatar clears it when it launches.
        /// </summary>
        bool m_StartAfterAvatarCreation;

        public TAvatarChoice(Rect rect, Player.Avatar.TAvatarManager avatarManager)
            : base(rect)
        {
            m_AvatarManager = avatarManager;

            m_StartAfterAvatarCreation = false;
            
            Rect rectImage = InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.SubRect(MyRect, 0, 0.13f, 1, 0.57f));
            m_ImageViewer = new TImageViewer(rectImage, TImageConst.Transparent);
            AddControl(m_ImageViewer);

            Rect rectMargin = InGameGUI.THelperRect.Grow(MyRect, -5f);

            // Places the description at 72% of the height with a 16% height, inside a 5-pixel
            // margin.
            m_ScrollViewerText = new TScrollViewText(InGameGUI.THelperRect.SubRect(rectMargin, 0.1f, 0.80f * 0.9f, 0.9f, 0.2f * 0.8f));
            AddControl(m_ScrollViewerText);
        }

        /// <summary>
        /// Immediate-mode drawing: buttons are tested for clicks on each call, so every branch
        /// below runs every frame.
        /// </summary>
        protected override void OnGUI()
        {
            InGameGUI.THelperGUI.Box(MyRect);
            Rect rectMargin = InGameGUI.THelperRect.Grow(MyRect, -5f);

            DrawControls();

            InGameGUI.THelperGUI.Label(InGameGUI.THelperRect.SubRect(rectMargin, 0, 0, 1, 0.1f * 0.5f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: m_AvatarStaticInfo.NameToTranslate), style: "BoldText");
            if (m_Avatar != null)
            {
                InGameGUI.THelperGUI.Label(InGameGUI.THelperRect.SubRect(rectMargin, 0, 0.1f* 0.5f, 1, 0.1f * 0.5f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Level {0}", I18NParameterList: new object[] { m_Avatar.Level }), style: "BoldText");
            }


            // The type counts as unlocked when it is free or when the user config lists it. A
            // missing user config leaves a paid type locked.
            if (m_AvatarStaticInfo.Price == 0 || (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null && TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IsAvatarUnlocked(m_AvatarStaticInfo.IdAvatarUnitType)))
            {

                if (m_Avatar != null)
                {
                    // An avatar with XP above zero offers Continue and Reset. One with no XP only
                    // offers Start.
                    if (m_Avatar.XP > 0)
                    {
                        if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectMargin, 0.02f, 0.9f, 0.5867f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Continue")))
                        {
                            LaunchCampaign();
                        }
                        if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectMargin, 0.6467f, 0.9f, 0.3333f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Reset")))
                        {
                            // A reset needs confirmation. OnResetConfirm does the work only on a
                            // yes answer.
                            new TYesNoDialog(TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Are you sure you want to reset your {0}?", I18NParameterList: new object[] { TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: m_AvatarStaticInfo.NameToTranslate) }), false, 0, false, "Reset", "Cancel",OnResetConfirm);
                        }
                    }
                    else
                    {
                        if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectMargin, 0.02f, 0.9f, 0.96f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Start")))
                        {
                            LaunchCampaign();
                        }
                    }
                }
                else
                {
                    // No avatar yet: create one and launch the campaign from the ResetAvatar
                    // callback.
                    if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectMargin, 0.02f, 0.9f, 0.96f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Start")))
                    {
                        m_StartAfterAvatarCreation = true;
                        m_AvatarManager.CreateAvatar(m_AvatarStaticInfo.IdAvatarUnitType, ResetAvatar);
                    }
                }
            }
            else
            {
                // Locked type: shows its diamond price and an Unlock button, and keeps a narrower
                // Continue or Try button on the left.
                TTextAndPrice.Draw(InGameGUI.THelperRect.SubRect(rectMargin, 0.6667f, 0.9f, 0.3133f, 0.1f), text: null, price: m_AvatarStaticInfo.Price, isDiamond: true);
                if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectMargin, 0.38f, 0.9f, 0.2867f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "UnLock")))
                {
                    // With enough diamonds, a priced yes/no confirmation opens. Otherwise the
                    // diamond purchase dialog opens.
                    if (TStorageSingleton.GetSingleton().UserData.Diamond >= m_AvatarStaticInfo.Price)
                    {
                        new TYesNoDialog(TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Are you sure you want to unlock {0}?", I18NParameterList: new object[] { TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: m_AvatarStaticInfo.NameToTranslate) }), true, m_AvatarStaticInfo.Price, true, "Unlock", "Cancel", OnConfirmUnlock);
                    }
                    else
                    {
                        new TBuyDiamondDialog(TScene.CurrentScene);
                    }
                }
                if (m_Avatar != null)
                {
                    if (m_Avatar.XP > 0)
                    {
                        if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectMargin, 0.02f, 0.9f, 0.3f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Continue")))
                        {
                            LaunchCampaign();
                        }
                    }
                    else
                    {
                        if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectMargin, 0.02f, 0.9f, 0.3f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Try")))
                        {
                            LaunchCampaign();
                        }
                    }
                }
                else
                {
                    if (InGameGUI.THelperGUI.Button(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rectMargin, 0.02f, 0.9f, 0.3f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Try")))
                    {
                        m_StartAfterAvatarCreation = true;
                        m_AvatarManager.CreateAvatar(m_AvatarStaticInfo.IdAvatarUnitType, ResetAvatar);
                    }
                }
            }

            // Draws tutorial step 2 of the choose-avatar page over the button area when that step
            // applies.
            Controls.Help.TTutorialTip.OnGUI_IFN(InGameGUI.THelperRect.CreateButtonRect(rectMargin), "Start Game", "PageChooseAvatar", 2, true);

            Rect rectDescription = InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.SubRect(MyRect, 0, 0.13f, 1, 0.37f));
            bool isLeftClick;
            bool isRightClick;
            Vector2 mousePos = InGameGUI.THelperGUI.GetMouseOrTouchPosition(out isLeftClick, out isRightClick);
        }

        /// <summary>
        /// Cancels the same tutorial step before pushing the campaign map scene for the current
        /// avatar.
        /// </summary>
        void LaunchCampaign()
        {
            Controls.Help.TTutorialTip.Cancel_IFN("PageChooseAvatar", 2);
            TScene.PushScene(new OutGameGUI.TSceneCampaignMap(m_Avatar));
        }
        
        /// <summary>
        /// Checks the diamond balance again, since it can change while the dialog is open. The flag
        /// stays set until ResetAvatar next runs.
        /// </summary>
        void OnConfirmUnlock(bool isYes)
        {
            if (isYes && TStorageSingleton.GetSingleton().UserData.Diamond >= m_AvatarStaticInfo.Price)
            {
                m_StartAfterAvatarCreation = true;
                m_AvatarManager.UnlockAvatar(m_AvatarStaticInfo.IdAvatarUnitType);
            }
        }

        /// <summary>
        /// Clears the flag so that a confirmed reset refreshes the panel without starting the
        /// campaign.
        /// </summary>
        void OnResetConfirm(bool isYes)
        {
            if(isYes)
            {
                m_StartAfterAvatarCreation = false;
                m_AvatarManager.ResetAvatar(m_Avatar, ResetAvatar);
            }
        }

        /// <summary>
        /// Callback for avatar creation and reset: refreshes the panel, then launches once if a
        /// start was pending.
        /// </summary>
        void ResetAvatar(TAvatar avatar)
        {
            SetAvatar(avatar, avatar.AvatarStaticInfo);
            if(m_StartAfterAvatarCreation)
            {
                m_StartAfterAvatarCreation = false;
                LaunchCampaign();
            }
        }

        //avatar can be null is not created
        internal void SetAvatar(TAvatar avatar, TAvatarStaticInfo avatarStaticInfo )
        {
            // Refreshes the image and description only when the avatar or type changes. The avatar
            // may be null, but the static info is dereferenced and must not be.
            if (m_Avatar != avatar || m_AvatarStaticInfo != avatarStaticInfo)
            {
                m_Avatar = avatar;
                m_AvatarStaticInfo = avatarStaticInfo;
                m_ImageViewer.IdImageVer = m_AvatarStaticInfo.IdImageVer;

                // The description key is the type's name key with "_Doc" appended.
                string text = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: m_AvatarStaticInfo.NameToTranslate + "_Doc");

                m_ScrollViewerText.SetText(text, null);
            }
        }
    }
}
