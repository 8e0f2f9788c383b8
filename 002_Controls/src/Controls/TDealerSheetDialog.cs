/*
 * Opens a dealer's modal sheet with four tabs, Equipment, Shop, Lottery and Casino. All four are
 * built for the same avatar, and the dealer id goes to the Shop and Lottery tabs.
 */
using Player.Avatar;
using Player;
using UnityEngine;
using Loader;
using InGameGUI;

namespace Controls
{
    public class TDealerSheetDialog : TDialogModal
	{
        private TAvatarContainer m_AvatarContainer;

		private TTabViewerString m_TabViewer;

		public TDealerSheetDialog(TScene scene, TAvatarContainer avatarContainer, int dealerId)
			: base(scene, EQuantityStyle.WithPlus, EQuantityStyle.WithPlus, true, true, avatarContainer)
		{
			m_AvatarContainer = avatarContainer;

			Rect tempRect = THelperRect.CreateRect (0, .1f, .85f, .75f);

			// The tab viewer is given an empty tab-change callback.
			m_TabViewer = new TTabViewerString(tempRect, true, delegate (TControl c) {});

			AddControl (m_TabViewer);

			Modal.CenterAllControl ();

			// close button
			AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(.35f, .895f, .3f,.1f)), TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Close"), base.Close));

			m_TabViewer.AddTab (TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Equipment"), new TEquipmentTab (m_TabViewer.TabRect, m_AvatarContainer, true), true);
			m_TabViewer.AddTab (TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Shop"), new TDealerTab (m_TabViewer.TabRect, m_AvatarContainer, dealerId), true);
			m_TabViewer.AddTab (TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Lottery"), new TLotteryTab (m_TabViewer.TabRect, m_AvatarContainer, dealerId), true);
			// Each opening builds a fresh casino tab; its line table request is sent only while no
			// table has been cached.
			m_TabViewer.AddTab (TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Casino"), new TCasinoTab (m_TabViewer.TabRect, m_AvatarContainer), true);

			// Selects index 1, which counting from zero is the Shop tab.
			m_TabViewer.SelectedIndice = 1;

		}
	}
}
