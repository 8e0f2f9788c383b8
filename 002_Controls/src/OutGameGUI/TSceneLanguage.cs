/*
 * Builds the out-game start screen where the player picks an interface language, opens the credits
 * or moves on. OnShow sorts the loaded language ids and keeps only those marked in production. It
 * lays their images out as one row of a radio group and records in m_Dico which image stands for
 * which id. Picking an image sets the loader's current language and, when that differs from the
 * stored user config, saves a config copy with the new id. The Play button picks the next scene
 * from the first-login state, a loader flag and TSceneMain's static gift index.
 */
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.Interface;
using Common.ODX;
using Common.Protocol;
using ConcreteInterfaceBuilder;
using TConcreteInterfaceBuilder = ConcreteInterfaceBuilder.TConcreteInterfaceBuilder;
using Controls;
using InGameGUI;
using Loader;
using Message.I18N;
using Message.Ressource;
using Message.User;
using Player;
using Player.Avatar;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OutGameGUI
{
	public class TSceneLanguage : TSceneOutGame
	{
		private TRadioButtonGroup<TImageViewer> m_RadioButtonGroup;
		/// <summary>
		/// Maps each radio button image back to its language id; it is filled in OnShow and read in
		/// OnLangageSelected.
		/// </summary>
		private TDictionary<TImageViewer, int> m_Dico;

		public TSceneLanguage()
			: base()
		{
		}

		public override void OnShow()
		{
			base.OnShow();
			AddControl(new TImageViewer(THelperRect.SquareCenter(THelperRect.CreateRect(0.4f, 0.14f, 0.2f, 0.16f)), TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).LogoXPArena));

			TList<int> listId = new TList<int>();
			listId.AddRange(TLoaderSingleton.GetSingleton().RessourceLoader.DicoIdToLangage.Keys);
			// Sorting makes the button order follow ascending language id rather than dictionary
			// order.
			listId.Sort();

			// The in-production count is taken first because it sets the number of grid columns.
			// For example, with 3 of 5 languages in production the group's rect is split into 3
			// cells and crtIndex runs 0 to 2.
			int nInProd = 0;
			foreach (int langageId in listId)
				if (TLoaderSingleton.GetSingleton().RessourceLoader.DicoIdToLangage[langageId].IsInProd)
					nInProd++;

			m_Dico = new TDictionary<TImageViewer, int>();
			m_RadioButtonGroup = new TRadioButtonGroup<TImageViewer>(THelperRect.CreateRect(0.25f, 0.71f, 0.5f, 0.12f), OnLangageSelected);
			int crtIndex = 0;
			// Stays 0 when there is no user config or its language is not among the shown ones, so
			// the first button is selected.
			int selectedIndex = 0;
			foreach (int langageId in listId)
			{
				if (TLoaderSingleton.GetSingleton().RessourceLoader.DicoIdToLangage[langageId].IsInProd)
				{
					if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null &&
						TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IdLanguage == langageId)
					{
						selectedIndex = crtIndex;
					}

					TImageViewer toggle = new TImageViewer(THelperRect.SquareCenter(THelperRect.GridRect(m_RadioButtonGroup.MyRect, nInProd, 1, 0.01f, crtIndex, 0)), TLoaderSingleton.GetSingleton().RessourceLoader.DicoIdToLangage[langageId].IdImageVer);
					m_RadioButtonGroup.AddButton(toggle);
					m_Dico[toggle] = langageId;
					crtIndex++;
				}
			}

			// Selects by position among the shown buttons, not by language id.
			m_RadioButtonGroup.SelectByIndice(selectedIndex);

			AddControl(m_RadioButtonGroup);

			AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.8f, 0.86f, 0.15f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Credits"),
				delegate()
				{
					TGameCreditsTab tabCredits = new TGameCreditsTab(THelperRect.CreateRect(0.2f, 0.2f, 0.6f, 0.7f));
					new TTabDialog(TScene.CurrentScene, tabCredits);
				}
			));


			AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.4f, 0.86f, 0.2f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Play"),
				delegate()
				{
					// First-login players go to TSceneMain only when the loader flag is set,
					// otherwise to avatar choice. Returning players go to TSceneMain only while a
					// gift index of 0 or more is pending.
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
			));

			AddControl(new TButton(THelperRect.SubSquare2(THelperRect.FullWindow, 0.01f, 0f, 0.07f, 1f), TConst.GetSingleton().Image.InGameGUI.CloseIcon, OnQuit));

			if (TStorageSingleton.GetSingleton().MsgStructUserDetail != null &&
				TStorageSingleton.GetSingleton().MsgStructUserDetail.InfoList != null)
			{
				// Each info message gets one row of a vertical grid over the same band; with 2
				// messages, each gets about half of the 0.15-high area.
				for (int infoIndex = 0; infoIndex < TStorageSingleton.GetSingleton().MsgStructUserDetail.InfoList.Count; infoIndex++)
				{
					TMsgStructInfo msgStructInfo = TStorageSingleton.GetSingleton().MsgStructUserDetail.InfoList[infoIndex];
					TInterfaceBuilder interfaceBuilder = msgStructInfo.GetDoc(TLoaderSingleton.GetSingleton().RessourceLoader);
					TConcreteInterfaceBuilder concreteInterfaceBuilder = interfaceBuilder.CreateConcreteInterfaceBuilder<TConcreteInterfaceBuilder>();
					AddControl(new TConcreteInterfaceBuilderViewer(THelperRect.GridRect(THelperRect.CreateRect(0.1f, 0.3f, 0.8f, 0.15f), 1, TStorageSingleton.GetSingleton().MsgStructUserDetail.InfoList.Count, 0.001f, 0, infoIndex), concreteInterfaceBuilder, interfaceBuilder, 1, false));
				}
			}
		}

		/// <summary>
		/// Draws a black panel with a translated label and two platform logos stacked beneath it,
		/// each centred on the panel's horizontal middle.
		/// </summary>
		private void AddSoonAvailableControls()
		{
			AddControl(new TColoredArea(THelperRect.CreateRect(0.38f, 0.45f, 0.24f, 0.22f), TColor.Black));
			AddControl(new TLabel(THelperRect.CreateRect(0.38f, 0.45f, 0.24f, 0.06f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Soon available")));
			Rect rectLogoAndroid = THelperRect.CenterAt(THelperRect.CreateSquare(0.38f, 0.51f, 0.08f, 2.8444445f), 0.5f, 0.55f);
			AddControl(new TImageViewer(rectLogoAndroid, TConst.GetSingleton().Image.Editor.LogoAndroid));
			Rect rectLogoIOS = THelperRect.CenterAt(THelperRect.CreateSquare(0.38f, 0.59f, 0.08f, 2.8444445f), 0.5f, 0.63f);
			AddControl(new TImageViewer(rectLogoIOS, TConst.GetSingleton().Image.Editor.LogoIOS));
		}

		private void OnLangageSelected(TImageViewer imageViewer)
		{
			TLoaderSingleton.GetSingleton().RessourceLoader.CurrentLangageId = m_Dico[imageViewer];

			// The config is rewritten only when none exists or its language differs, so
			// reselecting the current language sends nothing.
			if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null ||
				TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IdLanguage != TLoaderSingleton.GetSingleton().RessourceLoader.CurrentLangageId)
			{
				TMsgStructUserConfig msgStructUserConfig;
				if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null)
				{
					msgStructUserConfig = new TMsgStructUserConfig();
				}
				else
				{
					// The stored config is cloned and the copy edited, leaving the stored object
					// untouched until SetMsgStructUserConfig replaces it.
					msgStructUserConfig = TODX.GetSingleton().Clone(TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull);
				}
				msgStructUserConfig.IdLanguage = TLoaderSingleton.GetSingleton().RessourceLoader.CurrentLangageId;
				TStorageSingleton.GetSingleton().SetMsgStructUserConfig(msgStructUserConfig);
			}
		}

		public override bool IsLoading { get { return false; } }
		public override void DoOnGUIWhenLoaded() { }

		public void OnQuit()
		{
			// Quits only after the player confirms in the yes/no dialog; OnConfirmQuit does
			// nothing on a no.
			new TYesNoDialog(TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to quit application?"), false, 0, false, "OK", "Cancel", OnConfirmQuit);
		}
		private void OnConfirmQuit(bool isYes)
		{
			if (isYes)
			{
				Application.Quit();
			}
		}
	}
}
