/*
 * Draws a clickable lock badge for one avatar type in immediate mode. It picks the campaign's
 * unlocked or locked image by the same test used on the choose-avatar panel: the type is free or
 * listed in the user config. Either state opens the choose-avatar help in a tab dialog when
 * clicked.
 */
using UnityEngine;

using Message.Ressource;

using Player;
using Loader;
using Common.Avatar;
using OutGameGUI;
using Player.Avatar;

namespace Controls
{
    /// <summary>
    /// Shows whether an avatar is locked and opens the help
    /// </summary>
    public class TAvatarLock : TControl
    {
        private TAvatarStaticInfo m_AvatarStaticInfo;

        /// <summary>
        /// instantiate
        /// </summary>
        public TAvatarLock(Rect rect, TAvatarStaticInfo avatarStaticInfo)
            : base(rect)
        {
            m_AvatarStaticInfo = avatarStaticInfo;
        }

        protected override void OnGUI()
        {
            // A missing user config means any paid type is shown as locked.
            if (m_AvatarStaticInfo.Price == 0 || (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null && TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IsAvatarUnlocked(m_AvatarStaticInfo.IdAvatarUnitType)))
            {
                if (InGameGUI.THelperGUI.Button(MyRect, TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).AvatarUnlocked))
                {
                    // Both branches open the same help; only the badge image differs. Fill runs
                    // after the tab is placed in its dialog.
                    TTabHelp tabHelp = new TTabHelpChooseAvatar(InGameGUI.THelperRect.CreateRect(0.2f, 0.2f, 0.6f, 0.6f));
                    new TTabDialog(TScene.CurrentScene, tabHelp);
                    tabHelp.Fill();
                }
            }
            else
            {
                if (InGameGUI.THelperGUI.Button(MyRect, TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).AvatarLocked))
                {
                    TTabHelp tabHelp = new TTabHelpChooseAvatar(InGameGUI.THelperRect.CreateRect(0.2f, 0.2f, 0.6f, 0.6f));
                    new TTabDialog(TScene.CurrentScene, tabHelp);
                    tabHelp.Fill();
                }
            }

        }
    }
}
