/*
 * Draws the avatar's gold count in a bordered box near the top of a rect, with a gold icon and an
 * optional plus button that opens a gold-buying dialog; instances keep the avatar container and
 * call the static Draw from OnGUI.
 */
using Message.Ressource;
using UnityEngine;

namespace Controls {
	public class TAvatarGold : TUserGoldOrDiamond {
		Player.Avatar.TAvatarContainer m_AvatarContainer;
	
		public TAvatarGold (Rect rect, bool drawPlusButton, Player.Avatar.TAvatarContainer avatarContainer) : base (rect, drawPlusButton) {
			m_AvatarContainer = avatarContainer;
		}
		protected override void OnGUI () {
			Draw (MyRect, DrawPlusButton, m_AvatarContainer);
		}
		public static void Draw (Rect rectWindow, bool drawPlusButton, Player.Avatar.TAvatarContainer avatarContainer) {
			// The box sits 0.005 from the top, and its x leaves room on the right for two widths
			// of this control, TFreeDiamonds' width and a 0.015 gap.
			Rect r_back = InGameGUI.THelperRect.SubRect (rectWindow, 1 - (2 * ProportionWidth + 0.015f + TFreeDiamonds.ProportionWidth), 0.005f, ProportionWidth, ProportionHeight);
			InGameGUI.THelperGUI.ColoredArea (InGameGUI.THelperRect.Grow (r_back, 2), Common.Geom.TColor.Black);
			InGameGUI.THelperGUI.Label (r_back, string.Empty, "WindowBackground");
			Rect rBack = InGameGUI.THelperRect.Grow (r_back, -5);
			InGameGUI.THelperGUI.Image (RectImage (rBack), TConst.GetSingleton ().Image.Unit.GoldIcon);
			// Without equipment, only the frame and the icon are drawn.
			if (avatarContainer.Equipment != null) {
				InGameGUI.THelperGUI.Label (RectQuantity (r_back, drawPlusButton), avatarContainer.Equipment.Gold.ToString (), "CursedText");
				if (drawPlusButton) {
					InGameGUI.THelperGUI.ImageWithHighlight (RectButton (rBack), TConst.GetSingleton ().Image.Unit.GoldPlusIcon, r_back);
					// The transparent button covers the whole box, so a click anywhere on it opens
					// the dialog.
					if (InGameGUI.THelperGUI.Button (r_back, TImageConst.Transparent)) {
						var d = new TBuyGoldDialog (Player.TScene.CurrentScene, avatarContainer, true);
					}
				}
			}
		}
	}
}
