/*
 * Shows a fixed, untranslated message that the game no longer matches the server version, with the
 * cursor visible. It offers no control to leave, and DoOnGUI is sealed.
 */
using Common.Generic;
using Common.Geom;
using Controls;
using InGameGUI;
using Player;

namespace OutGameGUI
{
	public class TSceneNewVersionNeeded : TScene
	{
		public TSceneNewVersionNeeded()
		{
		}

		public override void OnShow()
		{
			TLabel labelMessage = new TLabel(THelperRect.CreateRect(0.25f, 0.25f, 0.5f, 0.5f), "Your version of the Game is no more compatible with server version. Please install the latest version of the Game");
			AddControl(labelMessage);
		}

		public override bool ShowCursor { get { return true; } }

		public sealed override void DoOnGUI()
		{
			base.DoOnGUI();

			DrawControls(false);
		}

		public override bool IsLoading { get { return false; } }
	}
}
