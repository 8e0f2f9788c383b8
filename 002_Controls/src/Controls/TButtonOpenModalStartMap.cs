/*
 * Draws a campaign map as an icon button that opens the start-map dialog, with three badges above
 * it that show whether the map is completed on each difficulty. Both constructors fill the same
 * fields and square the rect. The first is for an ordinary map: every difficulty is startable and
 * the campaign and final-map flags are off. The second sets the final-map, campaign and
 * per-difficulty flags and leaves the other attempt flag at its default of false. Every drawn rect
 * is derived from MyRect on each frame.
 */
using Controls.Help;
using InGameGUI;
using Message.Avatar;
using Message.Ressource;
using Player;
using UnityEngine;

namespace Controls
{
	public class TButtonOpenModalStartMap : TControl
	{
		public TButtonOpenModalStartMap(Rect rect, Common.Avatar.TAvatar avatar, TScene scene, TMsgStructCampaignMap msgStructCampaignMap, bool isAttemptToCompleteGiftiz)
			: base(THelperRect.SquareCenter(rect))
		{
			m_Avatar = avatar;
			m_Scene = scene;
			m_IsAttemptToCompleteGiftiz = isAttemptToCompleteGiftiz;
			m_MsgStructCampaignMap = msgStructCampaignMap;
			// These defaults describe an ordinary map: it is not part of a campaign-completion
			// attempt, it is not the final map, and no difficulty is locked.
			m_IsAttemptToCompleteCampaign = false;
			m_IsFinalMap = false;
			m_CanStartEasy = true;
			m_CanStartNormal = true;
			m_CanStartHard = true;
		}

		public TButtonOpenModalStartMap(Rect rect, Common.Avatar.TAvatar avatar, TScene scene, TMsgStructCampaignMap msgStructCampaignMap, bool isFinalMap, bool isAttemptToCompleteCampaign, bool canStartEasy, bool canStartNormal, bool canStartHard)
			: base(THelperRect.SquareCenter(rect))
		{
			m_Avatar = avatar;
			m_Scene = scene;
			m_MsgStructCampaignMap = msgStructCampaignMap;
			m_IsAttemptToCompleteCampaign = isAttemptToCompleteCampaign;
			m_IsFinalMap = isFinalMap;
			m_CanStartEasy = canStartEasy;
			m_CanStartNormal = canStartNormal;
			m_CanStartHard = canStartHard;
		}

		protected override void OnGUI()
		{
			// The button is 1.3 times the square and is shifted up by a quarter of the control's
			// height; for a 100-pixel square, the shift is 25.
			Rect rectButton = THelperRect.Translate(THelperRect.Scale(MyRect, new Vector2(1.3f, 1.3f)), new Vector2(0f, -0.25f * MyRect.height));
            // When the control is disabled, the && skips the Button call, so the icon is not drawn
            // at all; the badges below are still drawn.
            if (IsEnabled && THelperGUI.Button(rectButton, m_MsgStructCampaignMap.Icon))
			{
				// The campaign-page tutorial tip is cancelled before the dialog opens.
				TTutorialTip.Cancel_IFN("PageCampaign", 0);
                new TStartMapDialog(m_Scene, m_MsgStructCampaignMap, m_Avatar, m_IsFinalMap, m_IsAttemptToCompleteCampaign, m_CanStartEasy, m_CanStartNormal, m_CanStartHard, m_IsAttemptToCompleteGiftiz);
			}

			// Badges are 0.4 of the square. For a 100 by 100 control, the offsets are (-40, -36.7)
			// for easy, (0, -65.3) for normal and (40, -36.7) for hard, so the normal badge sits
			// highest.
			Rect rect = THelperRect.Scale(MyRect, new Vector2(0.4f, 0.4f));
			Rect imageRect = THelperRect.Translate(rect, new Vector2(0.8f * (-MyRect.width / 2f), 1.1f * (-MyRect.height / 3f)));
			// Each badge shows its difficulty's image when that difficulty is completed, and the
			// shared not-completed image otherwise.
			if (m_MsgStructCampaignMap.CompletedEasy)
			{
                THelperGUI.Image(imageRect, TConst.GetSingleton().Image.OutGameGUI.CompletedEasy);
			}
			else
            {
                THelperGUI.Image(imageRect, TConst.GetSingleton().Image.OutGameGUI.CompletedNot);
			}
			imageRect = THelperRect.Translate(rect, new Vector2(0f, 0.98f * (-2f * MyRect.height / 3f)));
			if (m_MsgStructCampaignMap.CompletedNormal)
			{
                THelperGUI.Image(imageRect, TConst.GetSingleton().Image.OutGameGUI.CompletedNormal);
			}
			else
            {
                THelperGUI.Image(imageRect, TConst.GetSingleton().Image.OutGameGUI.CompletedNot);
			}
			imageRect = THelperRect.Translate(rect, new Vector2(0.8f * (MyRect.width / 2f), 1.1f * (-MyRect.height / 3f)));
			if (m_MsgStructCampaignMap.CompletedHard)
			{
                THelperGUI.Image(imageRect, TConst.GetSingleton().Image.OutGameGUI.CompletedHard);
			}
			else
            {
                THelperGUI.Image(imageRect, TConst.GetSingleton().Image.OutGameGUI.CompletedNot);
			}
		}

		private Common.Avatar.TAvatar m_Avatar;

		private TScene m_Scene;

		private TMsgStructCampaignMap m_MsgStructCampaignMap;

		private bool m_IsAttemptToCompleteCampaign;

		private bool m_IsFinalMap;

		private bool m_CanStartEasy;

		private bool m_CanStartNormal;

		private bool m_CanStartHard;

		private bool m_IsAttemptToCompleteGiftiz;
	}
}
