/*
 * Shared layout for the gold and diamond counters: a fixed height of 0.08 of the parent rect, plus
 * sub-rects for the icon, the quantity text and the plus button.
 */
namespace Controls {
	public abstract class TUserGoldOrDiamond : TControl {
		bool m_DrawPlusButton;
		public TUserGoldOrDiamond (UnityEngine.Rect rect, bool drawPlusButton) : base (rect) {
			m_DrawPlusButton = drawPlusButton;
		}
		protected bool DrawPlusButton { get { return m_DrawPlusButton; } }
		public static float ProportionHeight { get { return 0.08f; } }
		/// <summary>
		/// Scaled by the screen aspect so the box is three times as wide as tall in pixels when the
		/// parent is the full screen; at 1920x1080 the width is 0.08·3·1080/1920 = 0.135.
		/// </summary>
		public static float ProportionWidth { get { return ProportionHeight * WidthDividedByHeight * UnityEngine.Screen.height / UnityEngine.Screen.width; } }
		public static float WidthDividedByHeight { get { return 3; } }
		protected static UnityEngine.Rect RectImage (UnityEngine.Rect rect) {
			return InGameGUI.THelperRect.SquareCenter (InGameGUI.THelperRect.SubRect (rect, 0, 0, 0.25f, 1));
		}
		protected static UnityEngine.Rect RectQuantity (UnityEngine.Rect rect, bool drawPlusButton) {
			if (drawPlusButton)
				return InGameGUI.THelperRect.SubRect (rect, 0, 0, 1, 1);
			return InGameGUI.THelperRect.SubRect (rect, 0.1f, 0, 0.75f, 1);
		}
		protected static UnityEngine.Rect RectButton (UnityEngine.Rect rect) {
			return InGameGUI.THelperRect.SquareCenter (InGameGUI.THelperRect.SubRect (rect, 0.75f, 0.2f, 0.25f, 0.6f));
		}
	}
}
