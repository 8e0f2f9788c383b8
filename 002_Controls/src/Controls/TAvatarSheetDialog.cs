/*
 * Shows a modal avatar sheet with Minimap, Skills and Equipment tabs and a Close button. The tab
 * selected when the dialog closes is stored in a static field and selected again the next time the
 * dialog is built.
 */
using Client.Loader;
using Common.Avatar;
using Player.Avatar;
using UnityEngine;
using Loader;

namespace Controls
{
	public class TAvatarSheetDialog : TDialogModal
	{
		private TAvatarContainer m_AvatarContainer;
		/// <summary>
		/// Static, so it is shared by every instance of the dialog; it starts at 0, the Minimap
		/// tab.
		/// </summary>
		private static int m_LastSelectedIndice=0;
		private TTabViewerString m_TabViewer;
		
		public TAvatarSheetDialog(Player.TScene scene, TAvatarContainer avatarContainer) : base( scene, EQuantityStyle.WithPlus, EQuantityStyle.WithPlus, true, true, avatarContainer)
		{
			m_AvatarContainer = avatarContainer;
			Rect rect = InGameGUI.THelperRect.CreateRect(0.0f, 0.1f, 0.85f, 0.75f);
			m_TabViewer = new TTabViewerString(rect, true, delegate (TControl thisControl)
						           {
										return;
						           });
			AddControl(m_TabViewer);
			Modal.CenterAllControl(true);
			AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.CreateRect(0.35f, 0.895f, 0.3f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Close"), Close));
			
			m_TabViewer.AddTab(Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Minimap"), new TMinimapTab(m_TabViewer.TabRect), true);
			m_TabViewer.AddTab(Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Skills"), new TAvatarTab(m_TabViewer.TabRect, m_AvatarContainer), true);
			
			m_TabViewer.AddTab(Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Equipment"), new TEquipmentTab(m_TabViewer.TabRect, m_AvatarContainer, false), true);
			
			// Must follow the AddTab calls so that the restored index refers to an existing tab.
			m_TabViewer.SelectedIndice=m_LastSelectedIndice;
		}

		internal override void OnClose()
		{
			base.OnClose();
			// Saved when closing, so the next dialog opens on the same tab.
			m_LastSelectedIndice=m_TabViewer.SelectedIndice;
		}
	}
}
