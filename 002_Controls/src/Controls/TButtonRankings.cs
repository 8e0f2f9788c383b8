/*
 * Draws a rankings button that opens a rankings tab in a dialog. It also supplies the fixed 0.065
 * offset that the bestiary and survival buttons add to their x positions.
 */
using InGameGUI;
using Loader;
using Message.Ressource;
using Player;
using UnityEngine;

namespace Controls
{
	public class TButtonRankings : TControl
	{
		public TButtonRankings(Rect rect)
			: base(rect)
		{
		}

		public static float DecalNotKongregate()
		{
			return 0.065f;
		}

		protected override void OnGUI()
		{
			TButtonRankings.Draw(MyRect);
		}

		public static void Draw(Rect rectWindow)
		{
			// The offset is the constant 0.065, so this test always passes and the button is
			// always drawn.
			if (DecalNotKongregate() > 0f)
			{
				Rect rectButton = THelperRect.SubSquare2(rectWindow, 0.27f, 0.005f, 0.065f, 1f);
				if (THelperGUI.Button(rectButton, TConst.GetSingleton().Image.Unit.Human))
				{
					Controls.OutGame.TRankingsTab tabRankings = new Controls.OutGame.TRankingsTab(THelperRect.CreateRect(0.1f, 0.2f, 0.8f, 0.7f));
					TTabDialog tabDialog = new TTabDialog(TScene.CurrentScene, tabRankings);
					// This is set after the dialog exists, so the tab can close its own dialog.
					tabRankings.ActionToClose = new System.Action(tabDialog.Close);
				}
			}
		}
	}
}
