/*
 * Modal dialog offering to unlock an avatar for diamonds, showing its translated name and price.
 * OnUnlock opens a yes/no confirmation when the balance covers the price, or a diamond purchase
 * dialog otherwise. OnConfirm performs the unlock and then runs the caller's callback.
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
using Message.Unit;
using Message.Ressource;
using Client.CommandRendering;
using Client.Loader;
using Controls;
using Player;
using InGameGUI;
using Loader;

namespace Controls
{
    public class TUnlockAvatarDialog : TDialogModal
    {
        private TAvatar m_Avatar;
        /// <summary>
        /// Invoked after a confirmed unlock; it is called without a null check, so a callback must
        /// be supplied.
        /// </summary>
        private Action m_ActionOnUnlock;

        public TUnlockAvatarDialog(TScene scene, TAvatar avatar, Action actionOnUnlock) : base(scene)
        {
            m_Avatar = avatar;
            m_ActionOnUnlock = actionOnUnlock;
            Rect rectGlobal = THelperRect.CreateRect(0.3f, 0.3f, 0.5f, 0.6f);
            Modal.AddControl(new TLabel(THelperRect.SubRect(rectGlobal, 0, 0, 1, 0.3f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Unlock {0}?", TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, m_Avatar.AvatarStaticInfo.NameToTranslate))));
            Modal.AddControl(new TTextAndPrice(THelperRect.SubRect(rectGlobal, 0, 0.3f, 1, 0.3f), null, m_Avatar.AvatarStaticInfo.Price, true, false));
            Modal.AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.SubRect(rectGlobal, 0, 0.85f, 0.48f, 0.15f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Unlock"), OnUnlock));
            Modal.AddButtonClose(THelperRect.CreateButtonRect(THelperRect.SubRect(rectGlobal, 0.52f, 0.85f, 0.48f, 0.15f)));
            Modal.CenterAllControl();
        }

        private void OnUnlock()
        {
            if (TStorageSingleton.GetSingleton().UserData.Diamond >= m_Avatar.AvatarStaticInfo.Price)
            {
                new TYesNoDialog(TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to unlock {0}?", TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, m_Avatar.AvatarStaticInfo.NameToTranslate)), true,
                    m_Avatar.AvatarStaticInfo.Price, true, "Unlock", "Cancel", OnConfirm);
            }
            else
            {
                // With too few diamonds the purchase dialog opens and this dialog stays open.
                new TBuyDiamondDialog(TScene.CurrentScene, new Player.Avatar.TAvatarContainer(m_Avatar), false);
            }
        }

        private void OnConfirm(bool isYes)
        {
            // The balance is checked again because it can change while the confirmation is open.
            // Answering no, or having too few diamonds by then, changes nothing.
            if (isYes && TStorageSingleton.GetSingleton().UserData.Diamond >= m_Avatar.AvatarStaticInfo.Price)
            {
                // The dialog closes before the unlock is requested and before the callback runs.
                this.Close();
                Player.Avatar.TAvatarManager avatarManager = new Player.Avatar.TAvatarManager(TLoaderSingleton.GetSingleton().RessourceLoader);
                avatarManager.UnlockAvatar(m_Avatar.AvatarStaticInfo.IdAvatarUnitType);
                m_ActionOnUnlock();
            }
        }
    }
}
