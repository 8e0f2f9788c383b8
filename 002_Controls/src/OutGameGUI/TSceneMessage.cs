/*
 * Full-screen scene that shows only the text passed to its constructor, with the cursor visible
 * and no loading state; DoOnGUI is sealed, so subclasses cannot change how it draws.
 */
using Common.Generic;
using Common.Geom;
using Controls;
using InGameGUI;
using Player;

namespace OutGameGUI
{
	public class TSceneMessage : TScene
	{
		private string m_Message;

		public TSceneMessage(string message)
		{
			m_Message = message;
		}

		public override void OnShow()
		{
			TLabel labelMessage = new TLabel(THelperRect.CreateRect(0.25f, 0.25f, 0.5f, 0.5f), m_Message, "WhiteText");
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
