/*
 * One clickable tile in a quick-buy list of products bought with real money, showing the title,
 * icon, an optional bonus artifact and the price. The static Draw does the layout and returns
 * whether the tile was clicked; OnGUI then passes the tile itself to the callback, and the caller
 * reads MsgStructProduct from it.
 */
using System;
using Controls.OutGame;
using InGameGUI;
using Loader;
using Message.Product;
using Player.Avatar;
using UnityEngine;

namespace Controls
{
	public class TFastBuyProductLine : TControl
	{
		/// <summary>
		/// Public so that the callback, which receives this tile, can tell which product was
		/// chosen.
		/// </summary>
		public readonly TMsgStructProduct MsgStructProduct;
		private TAvatarContainer m_AvatarContainer;
		private Action<TFastBuyProductLine> m_ActionOnSelectedProduct;
		//------------------------------------------------------------------------------------------
		//CONSTRUCTOR
		//------------------------------------------------------------------------------------------
		public TFastBuyProductLine(Rect rect, TMsgStructProduct msgStructProduct, Action<TFastBuyProductLine>  actionOnSelected) : base(rect)
		{
			MsgStructProduct = msgStructProduct;
			m_ActionOnSelectedProduct = actionOnSelected;
		}
		//------------------------------------------------------------------------------------------
		// SUBHELPER
		//------------------------------------------------------------------------------------------
		private static Rect RectTitle(Rect rect) { return THelperRect.SubRect(rect, 0, 0, 1, 0.15f); }
		/// <summary>
		/// The tile is split top to bottom into a 15% title, a 50% image, a 20% bonus band and a
		/// 15% price band.
		/// </summary>
		private static Rect RectImage(Rect rect) { return THelperRect.SquareCenter(THelperRect.SubRect(rect, 0, 0.15f, 1, 0.5f)); }
		private static Rect RectBonus(Rect rect) { return THelperRect.SubRect(rect, 0, 0.65f, 1, 0.20f); }
		private static Rect RectPrice(Rect rect) { return THelperRect.SubRect(rect, 0, 0.85f, 1, 0.15f); }
		//------------------------------------------------------------------------------------------
		// DRAW
		//------------------------------------------------------------------------------------------
		public static bool Draw(Rect rect, TMsgStructProduct msgStructProduct)
		{
			// A transparent full-tile button is drawn first, so a click anywhere on the tile
			// counts.
			bool l_Result = THelperGUI.Button(rect, string.Empty, "EmptyStyle");
			
			// The translated product name is converted to an integer and drawn as a diamond
			// amount.
			TTextAndPrice.Draw(RectTitle(rect), null, Convert.ToInt32(TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(msgStructProduct.Name)), true);
			THelperGUI.ImageWithHighlight(RectImage(rect), msgStructProduct.Icon, rect);
			
			// An id of zero means no bonus artifact; the bonus band then stays empty.
			if (msgStructProduct.IdArtifact != 0)
			{
				Common.Avatar.TArtifact l_Artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(msgStructProduct.IdArtifact, null);
				// The artifact is drawn only once the loader returns it, so it can appear in a
				// later frame.
				if (l_Artifact != null)
				{
					Rect l_RectArtifactViewer;
					// A "+" is drawn in the left half of the bonus band and the artifact in a
					// square at the left of the right half.
					TArtifactViewer.Draw(THelperRect.SubRectSquaredLeft(THelperRect.SubRect(RectBonus(rect), 0.5f, 0, 0.5f, 1), out l_RectArtifactViewer), new Common.Avatar.TArtifactInstance(msgStructProduct.IdArtifact), true);
					THelperGUI.Label(THelperRect.SubRect(RectBonus(rect), 0, 0, 0.5f, 1), "+");
				}
			}

			// For example, a price of 5 becomes 4.99 and is shown with two decimals.
			double l_PriceEuro = msgStructProduct.PriceEuro - 0.01;
			String l_PriceEuroString = l_PriceEuro.ToString("F2");
			TTextAndPrice.Draw(RectPrice(rect), null, l_PriceEuroString, false, true);
			
			return l_Result;
		}
		protected override void OnGUI()
		{
			if (Draw(MyRect, MsgStructProduct))
			{
				m_ActionOnSelectedProduct(this);
			}
		}
	}
}
