/*
 * Shows a connection error screen whose text depends on whether the game had been connected
 * before; the error string passed to the constructor is not displayed.
 */
using Common.Generic;
using Common.Geom;
using Controls;
using InGameGUI;
using Loader;
using Player;

namespace OutGameGUI
{
	public class TSceneNoConnection : TScene
	{
		private bool m_HasBeenConnectedYet;

		public TSceneNoConnection(string error, bool hasBeenConnectedYet)
		{
			m_HasBeenConnectedYet = hasBeenConnectedYet;
		}

		public override void OnShow()
		{
			// The never-connected text is fixed English and bypasses the resource loader, while
			// the lost-connection text is looked up through GetI18NValue.
			if (!m_HasBeenConnectedYet)
			{
				TLabel labelMessage = new TLabel(THelperRect.CreateRect(0.25f, 0.25f, 0.5f, 0.5f), "Server is unreachable. Please check your Internet connection or try again later.", "WhiteText");
				AddControl(labelMessage);
			}
			else
			{
				TLabel labelMessage = new TLabel(THelperRect.CreateRect(0.25f, 0.25f, 0.5f, 0.5f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Internet connection lost. Please relaunch the game to reconnect."), "WhiteText");
				AddControl(labelMessage);								
			}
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
