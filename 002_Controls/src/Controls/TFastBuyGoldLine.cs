/*
 * One clickable tile in a quick-buy list of server actions, showing a gold amount, the action icon
 * and its price. The static Draw does all layout and returns whether the tile was clicked, so it
 * can also be used without an instance. OnGUI wraps it and passes the stored action to the
 * selection callback.
 */
using System;
using Common.Geom;
using InGameGUI;
using Message.Action;
using Message.Ressource;
using Player.Avatar;
using UnityEngine;

namespace Controls
{
	internal class TFastBuyGoldLine : TControl
	{
		/// <summary>
		/// The action drawn by this tile and passed to the callback on click.
		/// </summary>
		private TServerAction m_ServerAction;
		/// <summary>
		/// Gold amount shown in the title band.
		/// </summary>
		private int m_GoldAmount;
		private Action<TServerAction> m_ActionOnSelectedServerAction;
		//------------------------------------------------------------------------------------------
		//CONSTRUCTOR
		//------------------------------------------------------------------------------------------
		public TFastBuyGoldLine(Rect rect, TServerAction serverAction, TAvatarContainer avatarContainer, Action<TServerAction> actionOnSelected, int goldAmount) : base(rect)
		{
			m_GoldAmount = goldAmount;
			m_ServerAction = serverAction;
			m_ActionOnSelectedServerAction = actionOnSelected;
		}
		//------------------------------------------------------------------------------------------
		// SUBHELPER
		//------------------------------------------------------------------------------------------
		private static Rect RectTitle(Rect rect) { return THelperRect.SubRect(rect, 0, 0, 1, 0.15f); }
		/// <summary>
		/// The tile is split top to bottom into a 15% title, a 70% area holding a centered square
		/// image, and a 15% price band.
		/// </summary>
		private static Rect RectImage(Rect rect) { return THelperRect.SquareCenter(THelperRect.SubRect(rect, 0, 0.15f, 1, 0.7f)); }
		private static Rect RectPrice(Rect rect) { return THelperRect.SubRect(rect, 0, 0.85f, 1, 0.15f); }
		//------------------------------------------------------------------------------------------
		// DRAW
		//------------------------------------------------------------------------------------------
		public static bool Draw(Rect rect, TServerAction serverAction, int goldAmount)
		{
			// The transparent button covers the whole tile and is drawn first, so a click anywhere
			// on the tile counts.
			bool l_Result = THelperGUI.Button(rect, string.Empty, "EmptyStyle");
			
			TTextAndPrice.Draw(RectTitle(rect), null, goldAmount, false);
			THelperGUI.ImageWithHighlight(RectImage(rect), serverAction.Icon, rect);

			// The diamond price takes precedence; the gold price is shown only when the diamond
			// price is zero.
			if(serverAction.PriceDiamond != 0){
				TTextAndPrice.Draw(RectPrice(rect), null, serverAction.PriceDiamond, true);
			}else{
				TTextAndPrice.Draw(RectPrice(rect), null, serverAction.PriceGold, false);
			}


			return l_Result;
		}
		protected override void OnGUI()
		{
			if (Draw(MyRect, m_ServerAction, m_GoldAmount))
			{
				// Runs during the same GUI pass in which the click is detected.
				m_ActionOnSelectedServerAction(m_ServerAction);
			}
		}
	}
}
