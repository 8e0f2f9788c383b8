/*
 * Draws a locked-flag button for an avatar. A click on the enabled button opens the unlock dialog
 * for that avatar and scene, and the stored callback is passed on to that dialog.
 */
using Common.Avatar;
using InGameGUI;
using Message.Ressource;
using Player;
using System;
using UnityEngine;

namespace Controls
{
	public class TButtonOpenUnlockAvatar : TControl
	{
		public TButtonOpenUnlockAvatar(Rect rect, TScene scene, TAvatar avatar, Action actionOnUnlock)
			: base(THelperRect.SquareCenter(rect))
		{
			m_Avatar = avatar;
			m_Scene = scene;
			m_ActionOnUnlock = actionOnUnlock;
		}

		protected override void OnGUI()
		{
			Rect position = THelperRect.Scale(MyRect, new Vector2(1.2f, 1.2f));
			// The image comes from the constants of the campaign whose id is held in the storage
			// singleton, so it changes with the active campaign.
			if (IsEnabled && THelperGUI.Button(position, TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).FlagLocked))
			{
				new TUnlockAvatarDialog(m_Scene, m_Avatar, m_ActionOnUnlock);
			}
		}

		private TAvatar m_Avatar;

		private TScene m_Scene;

		private Action m_ActionOnUnlock;
	}
}
