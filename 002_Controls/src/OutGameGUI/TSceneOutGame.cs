/*
 * Base for out-of-game menu scenes. Each frame it paints a black background and frame artwork. It
 * calls DrawControls(false) and DoOnGUIWhenLoaded only when the scene is not loading, the GUI is
 * not disabled and the loader is ready and idle. Otherwise it calls DrawControls(true) and
 * DoOnGUIWhenLoading.
 */
using Canvas;
using Common.Geom;
using Controls;
using InGameGUI;
using Loader;
using OutGameGUI;
using Player;
using System;


namespace OutGameGUI
{
	public abstract class TSceneOutGame : TScene
	{
		public abstract void DoOnGUIWhenLoaded();

		public TSceneOutGame()
			: base()
		{
		}

		protected virtual void DoOnGUIWhenLoading()
		{

		}

		public override bool ShowCursor { get { return true; } }

		public override void DoOnUpdate(UnityEngine.Camera camera, double scale)
		{
			base.DoOnUpdate(camera, scale);

			// Restore SGUI manager
			if (!SGUIManagerScript.CurrentGUIManager.enabled)
				SGUIManagerScript.CurrentGUIManager.enabled = true;

			// Audio pause follows the music-off setting on every update, so a toggle takes effect
			// by the next frame.
			UnityEngine.AudioListener.pause = TSoundEngineUnity.IsMusicOff;
		}

		public override void OnShow()
		{
			AddControl(new TSoundOnOff(THelperRect.FullWindow));
		}

		public sealed override void DoOnGUI()
		{
			// The backdrop is painted before base.DoOnGUI and the controls, so they appear on top
			// of it.
			THelperGUI.ColoredArea(THelperRect.FullWindow, TColor.Black);
			THelperGUI.Label(THelperRect.OutGameTop(THelperRect.FullWindow), String.Empty, "BackgroundTop");
			THelperGUI.Label(THelperRect.OutGameBottom(THelperRect.FullWindow), String.Empty, "BackgroundBottom");
			THelperGUI.Label(THelperRect.Grow(THelperRect.OutGameSkull(THelperRect.FullWindow), 5), String.Empty, "IconFrame");
			THelperGUI.Label(THelperRect.OutGameSkull(THelperRect.FullWindow), String.Empty, "Skull");
			
			base.DoOnGUI();
			if (!IsLoading && !IsGUIDisabled && TLoaderSingleton.GetSingleton().IsReady &&
				!TLoaderSingleton.GetSingleton().RessourceLoader.IsDuringLoading(true, false))
			{
				DrawControls(false);
				OnGUIWhenLoaded();
			}
			else
			{
				DrawControls(true);
				OnGUIWhenLoading();
			}
		}

		protected void OnGUIWhenLoading()
		{
			DoOnGUIWhenLoading();
		}

		private void OnGUIWhenLoaded()
		{
			DoOnGUIWhenLoaded();
		}
	}
}
