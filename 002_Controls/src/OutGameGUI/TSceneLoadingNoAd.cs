/*
 * Black loading screen without an ad that waits 3 seconds from OnShow; because CanHide always
 * returns true, the base class can leave it without a tap.
 */
using Common.Geom;
using Controls;
using InGameGUI;
using OutGameGUI;
using Player;
using System;

namespace OutGameGUI
{
	public class TSceneLoadingNoAd : TAbstractSceneLoading
	{
		public TSceneLoadingNoAd(TScene sceneAfterOrNull)
			: base(sceneAfterOrNull)
		{
			m_Time = 3;
		}

		public override string SpecialSceneNameOrNull { get { return "sceneLoadingNoAd"; } }

		public override void OnShow()
		{
			AddControl(new TColoredArea(THelperRect.FullWindow, TColor.Black));
			m_DateStart = DateTime.UtcNow;
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		protected override bool CanHide()
		{
			return true;
		}
	}
}
