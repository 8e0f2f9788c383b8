/*
 * Tab showing the daily login gifts for the current campaign as a two-row grid, marking gifts
 * already earned, the current one and those still to come. If a gift index is given, its detail
 * dialog opens at once. Clicking any gift opens its detail dialog. Nothing is built when the
 * campaign has no daily gift list.
 */
using System;
using Client.Particle;
using Common.Geom;
using Common.Generic;
using Loader;
using Message.Ressource;
using Message.User;
using Player;
using InGameGUI;
using UnityEngine;

namespace Controls
{
	public class TGift : TTab
	{
		/// <summary>
		/// Gray transform used to draw the icons of gifts already passed.
		/// </summary>
		private TColorTransform m_ColorTransformDisabled;
		public TGift(Rect rect, int consecutiveDaysCount, int giftIndiceOrMinusOne) : base(rect)
		{
			m_ColorTransformDisabled = new TColorTransformGray();
			// The gift list comes from the current campaign's constants; when it is null, the tab
			// stays empty.
			TList<TMsgStructUserGift> l_DailyGifts = TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).DailyGifts;
			if (l_DailyGifts != null)
			{
				AddControl(new TBox(THelperRect.SubRect(rect, 0, 0, 1, 0.7f)));

				Rect l_RectTitle = THelperRect.SubRect(rect, 0, 0, 1, 0.15f);
				Rect l_RectGiftList = THelperRect.SubRect(rect, 0.1f, 0.15f, 0.8f, 0.4f);
				Rect l_RectFooter = THelperRect.SubRect(rect, 0, 0.55f, 1, 0.15f);

				AddControl(new TLabel(l_RectTitle, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} Consecutive days logins", consecutiveDaysCount)));

				AddControl(new TLabel(l_RectFooter, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Login tomorrow to get a gift!")));

				// Index of the highlighted gift; indices below it count as done, and indices above
				// it are still to come.
				int l_CurrentSelectedGift;
				if (giftIndiceOrMinusOne >= 0)
				{
					String l_Title = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You have received a daily bonus for logging in {0} times in a row!", consecutiveDaysCount);
					// The index wraps around the list, so with 7 gifts, index 9 opens gift 2; the
					// list must be non-empty for this modulo.
					new TGiftDetailDialog(TScene.CurrentScene, l_DailyGifts[giftIndiceOrMinusOne % l_DailyGifts.Count], l_Title);
					l_CurrentSelectedGift = giftIndiceOrMinusOne % l_DailyGifts.Count;
				}else{//if already login, gift was already sent, we just display gift link to result of consecutivedayscount
					// Day 1 maps to index 0; with 7 gifts, day 8 maps back to 0. A count of 0
					// gives -1 in C#, which leaves no gift highlighted and all shown as still to
					// come.
					l_CurrentSelectedGift = (consecutiveDaysCount - 1) % l_DailyGifts.Count;
				}

				for (int l_Index = 0; l_Index < l_DailyGifts.Count; l_Index++)
				{
					TMsgStructUserGift msgStructUserGift = l_DailyGifts[l_Index];
					// Columns are half the gift count rounded up, so 7 gifts give 4 columns and
					// index 5 falls in column 1 of row 1.
					int l_CountCol = l_DailyGifts.Count / 2 + l_DailyGifts.Count % 2;
					Rect l_Rect = THelperRect.GridRect(l_RectGiftList, l_CountCol, 2, 0.01f, l_Index % l_CountCol, l_Index / l_CountCol);
					// The orange area is added before the black area shrunk by 2, so only a
					// 2-pixel orange frame stays visible around the current gift.
					if (l_CurrentSelectedGift == l_Index)
					{
						AddControl(new TColoredArea(l_Rect, TColor.Orange));
					}
					TColoredArea l_TColoredArea = new TColoredArea(THelperRect.Grow(l_Rect, -2), TColor.Black);
					l_TColoredArea.IsHighlightable = true;
					AddControl(l_TColoredArea);

					// The lambda captures the loop-local gift, so each button opens its own gift.
					AddControl(new TButton(THelperRect.Grow(l_Rect, -1), TImageConst.Transparent, () => { OnClick(msgStructUserGift); }));
					Rect l_ObjectiveLabelRect = THelperRect.SubRect(THelperRect.Grow(l_Rect, -2),0,0,1,0.3f);
					Rect l_FullObjectiveRect = THelperRect.SubRect(THelperRect.Grow(l_Rect, -2),0,0.3f,1,0.7f);
					if (l_CurrentSelectedGift < l_Index)
					{
						// A gift at index i is labelled i + 1 days, matching day 1 that maps to
						// index 0.
						AddControl(new TLabel(l_ObjectiveLabelRect,TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} Days", l_Index + 1), "SmallText"));
						AddControl(new TImageViewer(THelperRect.SquareCenter(l_FullObjectiveRect), msgStructUserGift.Icon));
					}else if(l_CurrentSelectedGift > l_Index){
						// Gifts before the current one are labelled "Done" and grayed out.
						AddControl(new TLabel(l_ObjectiveLabelRect,TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Done"), "SmallText"));
						AddControl(new TImageViewer(THelperRect.SquareCenter(l_FullObjectiveRect), msgStructUserGift.Icon, m_ColorTransformDisabled));
					}else{
						AddControl(new TLabel(l_ObjectiveLabelRect,TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} Days", l_Index + 1), "SmallText"));
						AddControl(new TImageViewer(THelperRect.SquareCenter(l_FullObjectiveRect), msgStructUserGift.Icon));
					}
				}
			}
		}
		private void OnClick(Message.User.TMsgStructUserGift msgStructUserGift)
		{
			new TGiftDetailDialog(TScene.CurrentScene, msgStructUserGift, null);
		}
	}
}
