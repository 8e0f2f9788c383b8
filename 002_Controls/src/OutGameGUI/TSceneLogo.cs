/*
 * Shows the startup logo over a white backdrop while resources load, then sets up dealers,
 * restores the saved language and replaces itself with the first real scene. While the loader is
 * not ready, it cycles a four-step dotted message by the current millisecond. Once the loader is
 * ready, it shows the unit type loader's progress as a percentage and a bar. DoOnGUIWhenLoaded
 * pops this scene and pushes TSceneMain or TSceneChooseAvatar by the same rules as the language
 * screen's Play button.
 */
using Client.Loader;
using Common.Avatar;
using Common.Geom;
using Controls;
using InGameGUI;
using Loader;
using Message.Ressource;
using Player;
using Player.Avatar;
using System;
using Common.Generic;
using Message.User;
using OutGameGUI;
using UnityEngine;

namespace OutGameGUI
{
	public class TSceneLogo : TSceneOutGame
	{
		private Texture2D m_BackgroundTexture;
		private int m_SoundLoadedStart;
		/// <summary>
		/// Starts at -1, meaning the loader has not yet been seen ready. On the first ready frame
		/// it becomes 0 and then, in the same frame, the count already loaded, so progress is
		/// measured from that point.
		/// </summary>
		private int m_UnitTypeLoadedStart;

		public TSceneLogo(Texture2D backgroundTexture)
		{
			m_BackgroundTexture = backgroundTexture;
			m_UnitTypeLoadedStart = -1;
		}

		protected override void DoOnGUIWhenLoading()
		{
			base.DoOnGUIWhenLoading();

			string loadMessage;
			if (!TLoaderSingleton.GetSingleton().IsReady)
			{
				if (DateTime.UtcNow.Millisecond < 250)
					loadMessage = "Loading";
				else if (DateTime.UtcNow.Millisecond < 500)
					loadMessage = ".Loading.";
				else if (DateTime.UtcNow.Millisecond < 750)
					loadMessage = "..Loading..";
				else
					loadMessage = "...Loading...";
			}
			else
			{
				double soundAdvance = 0;
				double entityTypeAdvance = 0;

				if (m_UnitTypeLoadedStart == -1)
					m_UnitTypeLoadedStart = 0;

				var soundAdvanceData = TLoaderSingleton.GetSingleton().RessourceLoader.SoundLoader.GetAdvance();
				if (m_SoundLoadedStart == 0)
					m_SoundLoadedStart = soundAdvanceData.Second;

				// Progress is counted from the baseline: baseline 40, loaded 70 and total 100 give
				// (70-40)/(100-40) = 0.5. The guard avoids dividing by zero when nothing is left
				// beyond the baseline.
				if (soundAdvanceData.Third > m_SoundLoadedStart)
					soundAdvance = ((double)(soundAdvanceData.Second - m_SoundLoadedStart)) / ((double)(soundAdvanceData.Third - m_SoundLoadedStart));

				var entityTypeAdvanceData = TLoaderSingleton.GetSingleton().RessourceLoader.UnitTypeLoader.GetAdvance();
				if (m_UnitTypeLoadedStart == 0)
					m_UnitTypeLoadedStart = entityTypeAdvanceData.Second;

				if (entityTypeAdvanceData.Third > m_UnitTypeLoadedStart)
					entityTypeAdvance = ((double)(entityTypeAdvanceData.Second - m_UnitTypeLoadedStart)) / ((double)(entityTypeAdvanceData.Third - m_UnitTypeLoadedStart));

				// Only the unit type progress drives the shown percentage and bar.
				double advance = entityTypeAdvance;

				// The cast truncates, so an advance of 0.499 shows 49%.
				loadMessage = "Loading " + ((int)(advance * 100)).ToString() + "%";

				loadMessage += Environment.NewLine + "(First time downloads can take time)";
				THelperGUI.ProportionBar(THelperRect.CreateRect(0.25f, 0.62f, 0.50f, 0.03f), (float)advance, new TColor(255, 102, 183, 232));
			}

			THelperGUI.Label(THelperRect.CreateRect(0.1f, 0.7f, 0.8f, 0.15f), loadMessage, "LegendaryText");

			// Memory warning
			if (SystemInfo.systemMemorySize < 512) // Less than 512M
			{
				string message = "WARNING: Not enough system memory, the game might not run properly (512 Mbytes needed)";
				THelperGUI.Label(THelperRect.CreateRect(0.2f, 0.15f, 0.6f, 0.15f), message, "WarningText");
			}
		}

		public override void OnShow()
		{
			// A plain white texture fills the window first, so the centred background sits on
			// white wherever it is smaller than the screen.
			IApplyTexture2D colorTexture = ((TImageLoaderUnity)TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader).GetColorTexture(TColor.White);
			AddControl(new TImageViewer(THelperRect.FullWindow, colorTexture.GetTexture2D()));

			// Centred at native pixel size; for example, a 1024-wide image on a 1280-wide screen
			// starts at x = 128.
			TImageViewer imageBackgound = new TImageViewer(new Rect(0.5f * (Screen.width - m_BackgroundTexture.width), 0.5f * (Screen.height - m_BackgroundTexture.height), m_BackgroundTexture.width, m_BackgroundTexture.height), m_BackgroundTexture);
			AddControl(imageBackgound);
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		public override void DoOnGUIWhenLoaded()
		{
			// Add Auto Dealers
			TStorageSingleton.GetSingleton().DealerDataDico[2] = new TDealerData(TLoaderSingleton.GetSingleton().RessourceLoader);
			TStorageSingleton.GetSingleton().DealerDataDico[2].Init(2, delegate { });
			TStorageSingleton.GetSingleton().DealerDataDico[3] = new TDealerData(TLoaderSingleton.GetSingleton().RessourceLoader);
			TStorageSingleton.GetSingleton().DealerDataDico[3].Init(3, delegate { });
			TStorageSingleton.GetSingleton().DealerDataDico[4] = new TDealerData(TLoaderSingleton.GetSingleton().RessourceLoader);
			TStorageSingleton.GetSingleton().DealerDataDico[4].Init(4, delegate { });
			TStorageSingleton.GetSingleton().DealerDataDico[5] = new TDealerData(TLoaderSingleton.GetSingleton().RessourceLoader);
			TStorageSingleton.GetSingleton().DealerDataDico[5].Init(5, delegate { });

			// A language id of 0 counts as unset and leaves the loader's current language as it
			// is.
			if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null &&
				TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IdLanguage != 0)
			{
				TLoaderSingleton.GetSingleton().RessourceLoader.CurrentLangageId = TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IdLanguage;
			}

			// This scene is popped before the next is pushed, so the logo scene does not stay
			// beneath it.
			TScene.PopScene();
			if (TStorageSingleton.GetSingleton().MsgStructUserDetail != null &&
				TStorageSingleton.GetSingleton().MsgStructUserDetail.IsFirstLogin)
			{
				if(TLoaderSingleton.GetSingleton().AskForKongregateLogin)
					TScene.PushScene(new TSceneMain());
				else
					TScene.PushScene(new TSceneChooseAvatar());
			}
			else
			{
				if (TSceneMain.GiftIndiceOrMinusOne >= 0)
					TScene.PushScene(new TSceneMain());
				else
					TScene.PushScene(new TSceneChooseAvatar());
			}
		}

		public override bool IsLoading
		{
			get
			{
				return false;
			}
		}
	}
}
