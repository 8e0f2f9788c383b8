/*
 * Small panel in the top-right corner that opens the Tapjoy offer wall and then refreshes the
 * user's diamond count. Clicking sets a flag, and the next OnGUI pass clears it and reloads the
 * diamonds once.
 */
using InGameGUI;
using Message.Ressource;
using Player;
using Common.Geom;
using UnityEngine;
using OutGameGUI;

namespace Controls
{
	public class TFreeDiamonds : TControl
	{
		/// <summary>
		/// Set by a click; the next GUI pass consumes it and reloads the diamonds.
		/// </summary>
		private bool m_IsArmed;
        public TFreeDiamonds(Rect rect) : base(rect)
		{

		}

		/// <summary>
		/// The panel width as a share of the control, used for the right-most 10%.
		/// </summary>
		public static float ProportionWidth
		{
			get {
				return  0.1f;//last 10%
			}
		}

		protected override void OnGUI()
		{
			// refresh ressource if needed
			if (m_IsArmed)
			{
				// Cleared before the reload, so the reload happens once per click.
				m_IsArmed = false;
				TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
			}

			//background
			Rect l_RectGrowBackgroundRessource = THelperRect.SubRect(MyRect, 1 - (ProportionWidth + 0.005f), 0.005f, ProportionWidth, TUserGoldOrDiamond.ProportionHeight);
			// A black area 2 pixels larger than the background is drawn under it to form a border.
			THelperGUI.ColoredArea(THelperRect.Grow(l_RectGrowBackgroundRessource, 2), TColor.Black);
			THelperGUI.Label(l_RectGrowBackgroundRessource, string.Empty, "WindowBackground");

			//content
			Rect l_RectContent = THelperRect.Grow(l_RectGrowBackgroundRessource, -5);

			// The Tapjoy logo goes in the squared left part, grown by 5, and the diamond icon is
			// centered in the rect returned through the out parameter.
			Rect l_RectIcon;
			THelperGUI.Image(THelperRect.Grow(THelperRect.SquareCenter(THelperRect.SubRectSquaredLeft(l_RectGrowBackgroundRessource, out l_RectIcon)),5), TAbstractSceneLoading.TapjoyLogo);
			THelperGUI.Image(THelperRect.SquareCenter(l_RectIcon), TConst.GetSingleton().Image.Unit.DiamondIcon);

			

			// The button covers the background shrunk by 5 pixels on each side.
			if (THelperGUI.Button(l_RectContent, TImageConst.Transparent))
			{
				Loader.TLoggerUnity.m_This.Log(-1, () => { return "Tapjoy.ShowOffers!"; });
				TapjoyPlugin.ShowOffers();				
				m_IsArmed = true;//refresh onGui since something could happens with application loose focus and throw exceptions
			}
		}
	}
}
