/*
 * Builds the out-game screen where the player picks a character and an interface language. OnShow
 * creates a fresh avatar manager whose asynchronous load calls OnAvatarListLoaded, and it also
 * requests the campaign images, which OnMessageReceived loads on reply. OnAvatarListLoaded
 * rebuilds the controls, sorts the in-production avatars by price and then id, and computes a
 * three-column grid. DoOnGUIWhenLoaded reuses that grid every frame to draw and hit-test the
 * thumbnails. m_SelectedIndice links the build step, the per-frame drawing and the detail panel,
 * and choosing a new language persists it in the user config and rebuilds the whole screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Controls;
using Common.Generic;
using Common.World;
using Common.Avatar;
using Common.Protocol;
using InGameGUI;
using Player.Avatar;
using Message.Avatar;
using Player;
using Message.Ressource;
using Loader;
using Message.I18N;
using Common.Interface;
using Message.User;
using Message.Image;
using Common.Helper;
using Controls.Help;
using Message.Unit;
using Common.Unit;
using Client.Loader;
using Common.ODX;

namespace OutGameGUI
{
	public class TSceneChooseAvatar : TSceneOutGame, IOnMessageReceived, IComparer<TMsgStructAvatar>, IComparer<TAvatarStaticInfo>
	{
		const string c_BookMark = "PageChooseAvatar";

		/// <summary>
		/// Static, so it outlives each scene instance: the selection reset and the Kongregate
		/// statistics calls happen only on the first show in the process.
		/// </summary>
		static bool s_IsNotFirstTime = false;

		/// <summary>
		/// Starts at construction time, so an Escape press in the first 500 ms of the scene does
		/// not open the quit dialog.
		/// </summary>
		DateTime m_DateLastAndroidBackButtonPressed = DateTime.UtcNow;

		public override bool AddGiftiz
		{
			get
			{
				// True only once the avatar list is built and no modal is open, and then only if
				// tutorial step 1 (character) is cancelled or step 0 (language) is not.
				return m_AvatarStaticInfoList != null
					&& ModalStack.Count == 0
					&& (TTutorialTip.IsCancelled(c_BookMark, 1) == true
					|| TTutorialTip.IsCancelled(c_BookMark, 0) == false);
			}
		}

		TAvatarChoice m_AvatarChoice = null;
		TAvatarManager m_AvatarManager = null;
		TList<TAvatarStaticInfo> m_AvatarStaticInfoList = null;
		Rect m_RectAvatarImages;

		/// <summary>
		/// Position in the sorted m_AvatarStaticInfoList of the avatar shown in m_AvatarChoice and
		/// drawn with the highlight overlay.
		/// </summary>
		int m_SelectedIndice = 0;
		int m_NbColumn = 0;
		int m_NbLine = 0;

		TRadioButtonGroup<TImageViewer> m_RadioButtonGroupLanguage = null;
		/// <summary>
		/// Maps each flag button back to its language id for OnLangageSelected.
		/// </summary>
		TDictionary<TImageViewer, int> m_DicoLanguage;

		public override void OnShow()
		{
			base.OnShow();

			if (s_IsNotFirstTime == false)
			{
				m_SelectedIndice = 0;
				s_IsNotFirstTime = true;

                Platform.Kongregate.TKongregateStatistics.FireNbAchievements();
                Platform.Kongregate.TKongregateStatistics.FireValue("CampaignComplete", 0);
			}

			// A new manager on each show; OnHide drops it, and IsLoading reads it until Load
			// completes and calls OnAvatarListLoaded.
			m_AvatarManager = new TAvatarManager(TLoaderSingleton.GetSingleton().RessourceLoader);
			m_AvatarManager.Load(OnAvatarListLoaded);

			TMessageGetCampaignImages message = new TMessageGetCampaignImages();
			message.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
			message.OnlyInProd = true;

			TStorageSingleton.GetSingleton().SendDataAsync(this, message);
		}

		public override bool IsLoading
		{
			get
			{
				return m_AvatarManager.IsLoading;
			}
		}

		void OnAvatarListLoaded()
		{
			// Also reached again from OnLangageSelected, so the old controls are cleared first and
			// rebuilt with translated texts instead of being duplicated.
			ClearControls();
			AddControl(new TSoundOnOff(THelperRect.FullWindow));

			Rect rectAvatar = THelperRect.SubRect(
				THelperRect.OutGameBottomInternal(THelperRect.FullWindow),
				1f/2f, 0f, 45f/100f, 100f/100f);

			m_AvatarChoice = new TAvatarChoice(rectAvatar, m_AvatarManager);

			AddControl(m_AvatarChoice);

			AddControl(new TLabel(
				THelperRect.SubRect(
				THelperRect.OutGameBottomInternal(THelperRect.FullWindow),
				1/100f, 0f, 48/100f, 20f/100f),
				TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Choose a Character")));

			// Keeps only avatars that the manager loaded and that are flagged in production.
			m_AvatarStaticInfoList = new TList<TAvatarStaticInfo>();

			foreach (int idAvatarUnitType in m_AvatarManager.Dico.Keys)
			{
				TAvatarStaticInfo avatarStaticInfo = TLoaderSingleton.GetSingleton().RessourceLoader.DicoIdToAvatarStaticInfo[idAvatarUnitType];

				if (avatarStaticInfo.IsInProd == true) {
					m_AvatarStaticInfoList.Add (avatarStaticInfo);
				}
			}

			// Uses Compare(TAvatarStaticInfo, TAvatarStaticInfo): cheapest first, ties broken by
			// unit type id.
			m_AvatarStaticInfoList.Sort(this);

			m_NbColumn = 3;
			// Ceiling division: 7 avatars give 7/3 = 2 lines, and the remainder of 1 bumps this to
			// 3.
			m_NbLine = m_AvatarStaticInfoList.Count / m_NbColumn;

			if (m_AvatarStaticInfoList.Count %  m_NbColumn != 0)
			{
				m_NbLine++;
			}

			Rect rectG = THelperRect.SubRect(
				THelperRect.OutGameBottomInternal(THelperRect.FullWindow),
				1/100f, 20/100f, 48/100f, 80/100f);

			// Height is width × lines / columns, so cells stay as tall as wide; with 3 lines and a
			// width of 300 the grid is 300 high.
			m_RectAvatarImages = new Rect(rectG.xMin, rectG.yMin, 
				rectG.width, rectG.width * m_NbLine / m_NbColumn);

			// Only pushes the selected avatar into the detail panel; if m_SelectedIndice is past
			// the end, nothing is set.
			for (int iter = 0; iter < m_AvatarStaticInfoList.Count; iter++)
			{
				TAvatarStaticInfo currentAvatarStaticInfo = m_AvatarStaticInfoList[iter];

				if (iter == m_SelectedIndice)
				{
					m_AvatarChoice.SetAvatar(m_AvatarManager.Dico[currentAvatarStaticInfo.IdAvatarUnitType], currentAvatarStaticInfo);
				}
			}
				
			AddControl(new TButton(
				THelperRect.SubSquare2(
				THelperRect.FullWindow,
				1/100f, 0.5f/100f, 65/1000f, 1f),
				TConst.GetSingleton().Image.InGameGUI.CloseIcon,
				OnQuit));
				
			AddControl(new TButtonAchievements(THelperRect.FullWindow));
			AddControl(new TButtonAchievementsDaily(THelperRect.FullWindow));
            AddControl(new TButtonRankings(THelperRect.FullWindow));
			AddControl(new TButtonHelp(THelperRect.FullWindow, CreateTabHelp));

            #region LANGAGE

			TList<int> langageIdList = new TList<int>();
			langageIdList.AddRange(TLoaderSingleton.GetSingleton().RessourceLoader.DicoIdToLangage.Keys);
			langageIdList.Sort();

			int realNbLanguage = 0;

			foreach (int idLangage in langageIdList)
			{
				TMsgLangage msgLangage = TLoaderSingleton.GetSingleton().RessourceLoader.DicoIdToLangage[idLangage];
				if (msgLangage.IsInProd == true) {
					realNbLanguage++;
				}
			}

			m_DicoLanguage = new TDictionary<TImageViewer, int>();

			// Top-right strip, twice as wide as the gold or diamond widget.
			m_RadioButtonGroupLanguage = new TRadioButtonGroup<TImageViewer>(
				THelperRect.SubRect(
				THelperRect.FullWindow,
				1 - TUserGoldOrDiamond.ProportionWidth * 2f  - 1f/100f,
				0.5f/100f,
				TUserGoldOrDiamond.ProportionWidth * 2f, 
				TUserGoldOrDiamond.ProportionHeight),
				OnLangageSelected);

			int numChild = 0;
			int selectedIndice = -1;

			Rect rectLanguage = m_RadioButtonGroupLanguage.MyRect;

			// Reversed so the highest id is placed first; each SubRectSquaredRight call writes the
			// remaining area back into rectLanguage for the next flag.
			langageIdList.Reverse();

			foreach (int idLangage in langageIdList)
			{
				TMsgLangage msgLangage = TLoaderSingleton.GetSingleton().RessourceLoader.DicoIdToLangage[idLangage];
				if (msgLangage.IsInProd == false) {
					continue;
				}

				// numChild counts only in-production languages, so it matches the button's
				// position in the group.
				if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null)
				{
					if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IdLanguage == idLangage)
					{
						selectedIndice = numChild;
					}
				}

				TImageViewer imageViewer = new TImageViewer(
					THelperRect.SubRectSquaredRight(rectLanguage, out rectLanguage),
					msgLangage.IdImageVer);

				m_RadioButtonGroupLanguage.AddButton(imageViewer);
				m_DicoLanguage[imageViewer] = idLangage;
				numChild++;
			}

			if (selectedIndice >= 0)
			{
				m_RadioButtonGroupLanguage.SelectByIndice(selectedIndice);
			}
			else
			{
				// Without a saved language that is still in production, the last button is
				// selected; after the reversal, that is the lowest in-production id.
				m_RadioButtonGroupLanguage.SelectByIndice(m_RadioButtonGroupLanguage.Count - 1);
			}

			AddControl(m_RadioButtonGroupLanguage);

			#endregion
		}

		/// <summary>
		/// Switches the loader language if it differs and cancels tutorial step 0. It then saves
		/// the id into the user config when that config is missing or holds another id. Cloning
		/// keeps the other config fields. A rebuild follows only on a real change.
		/// </summary>
		void OnLangageSelected(TImageViewer imageViewer)
		{
			bool isLanguageUpdated = false;

			if (TLoaderSingleton.GetSingleton().RessourceLoader.CurrentLangageId != m_DicoLanguage[imageViewer])
			{
				TLoaderSingleton.GetSingleton().RessourceLoader.CurrentLangageId = m_DicoLanguage[imageViewer];
				isLanguageUpdated = true;

				TTutorialTip.Cancel_IFN (c_BookMark, 0);
			}

			if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull == null 
				|| TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull.IdLanguage 
					!= TLoaderSingleton.GetSingleton().RessourceLoader.CurrentLangageId)
			{
				TMsgStructUserConfig msgStructUserConfig;

				if (TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null) {
					msgStructUserConfig = TODX.GetSingleton().Clone(
						TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull);
				} else {
					msgStructUserConfig = new TMsgStructUserConfig();
				}

				msgStructUserConfig.IdLanguage = TLoaderSingleton.GetSingleton().RessourceLoader.CurrentLangageId;
				TStorageSingleton.GetSingleton().SetMsgStructUserConfig(msgStructUserConfig);
			}

			if (isLanguageUpdated == true)
			{
				OnAvatarListLoaded();
			}
		}

		public void OnQuit()
		{
			// Asks for confirmation; OnConfirmQuit receives the answer.
			new TYesNoDialog (TScene.CurrentScene,
				TLoaderSingleton.GetSingleton ().RessourceLoader.GetI18NValue (true, "Are you sure you want to quit application?"), false,
				0, false,
				"OK",
				"Cancel",
				OnConfirmQuit);
		}

		void OnConfirmQuit(bool isYes)
		{
			if (isYes)
			{
				Application.Quit();
			}
		}

		public override void DoOnGUIWhenLoaded()
		{
			// On Android, Escape is the back key. GetKey stays true while held, so the 500 ms
			// throttle stops a dialog from opening every frame.
			if (Application.platform == RuntimePlatform.Android && GUI.enabled == true && Input.GetKey (KeyCode.Escape) == true) {
				if (m_DateLastAndroidBackButtonPressed < DateTime.UtcNow.AddMilliseconds (-500)) {
					OnQuit ();
					m_DateLastAndroidBackButtonPressed = DateTime.UtcNow;
				}
			}

			// Thumbnails are not drawn or clickable while a modal dialog is open.
			if (m_AvatarStaticInfoList != null && ModalStack.Count == 0)
			{
				for (int iter = 0; iter < m_AvatarStaticInfoList.Count; iter++)
				{
					TAvatarStaticInfo avatarStaticInfo = m_AvatarStaticInfoList[iter];

					// Column is iter % 3 and row is iter / 3, so iter 4 lands in column 1, row 1,
					// with a 3% gap.
					Rect rect = THelperRect.GridRect(m_RectAvatarImages, m_NbColumn, m_NbLine, 3/100f, iter % m_NbColumn, iter / m_NbColumn);
			
					THelperGUI.Image(rect, avatarStaticInfo.IdImageVer);
					
					if (iter == m_SelectedIndice)
					{
						// The selected cell gets the overlay and no button, so clicking it again
						// does nothing.
						THelperGUI.Image(rect, TConst.GetSingleton().Image.OutGameGUI.BonusPermanent);
					}
					else
					{
						// An invisible button over the thumbnail does the hit-testing. A click
						// moves the selection, updates the panel and cancels tutorial step 1.
						if (THelperGUI.Button(rect, TImageConst.Transparent))
						{
							m_SelectedIndice = iter;
							m_AvatarChoice.SetAvatar(m_AvatarManager.Dico[avatarStaticInfo.IdAvatarUnitType], avatarStaticInfo);
							TTutorialTip.Cancel_IFN(c_BookMark, 1);
						}

						bool isMouseOrTouch; bool isTouch;
						Vector2 positionMouseOrTouch = THelperGUI.GetMouseOrTouchPosition(out isMouseOrTouch, out isTouch);

						// Hover feedback: non-selected cells under the pointer get the same
						// overlay as the selected one.
						if (isMouseOrTouch == true && rect.Contains(positionMouseOrTouch))
						{
							THelperGUI.Image(rect, TConst.GetSingleton().Image.OutGameGUI.BonusPermanent);
						}
					}
				}

				// Drawn after the grid so the tips appear on top of it.
				TTutorialTip.OnGUI_IFN(m_RadioButtonGroupLanguage.BoundingRect(), "Choose a Language", c_BookMark, 0, true);
				TTutorialTip.OnGUI_IFN(m_RectAvatarImages, "Choose a Character", c_BookMark, 1, true);
			}
		}

		#region IOnMessageReceived implementation

		/// <summary>
		/// Only the campaign image reply is handled, and an empty image list triggers no load.
		/// </summary>
		public void OnMessageReceived(TMessage message)
		{
			if (message is TMessageGetCampaignImages)
			{
				TList<int> imageIdVerList = THelperIntList.ConvertToIntList(
					(message as TMessageGetCampaignImages).ImageIdVerList);
				
				if (imageIdVerList.Count > 0)
				{
					TLoaderSingleton.GetSingleton().RessourceLoader.LoadImageList(
						imageIdVerList, TMsgStructImage.LIMIT_PIXEL);
				}
			}
		}

		#endregion


		#region IComparer implementation

		/// <summary>
		/// Orders by unit type id; the avatar grid sort in this class uses the other overload.
		/// </summary>
		public int Compare(TMsgStructAvatar x, TMsgStructAvatar y)
		{
			return x.AvatarStaticInfo.IdAvatarUnitType.CompareTo(y.AvatarStaticInfo.IdAvatarUnitType);
		}

		/// <summary>
		/// Releases the manager and the detail panel's controls; the next OnShow builds new ones.
		/// </summary>
		public override void OnHide()
		{
			base.OnHide ();

			m_AvatarManager = null;
			m_AvatarChoice.ClearControls ();
			m_AvatarChoice = null;
		}

		/// <summary>
		/// Prices 100 and 100 with ids 5 and 3 compare by id, so id 3 sorts first.
		/// </summary>
		public int Compare(TAvatarStaticInfo x, TAvatarStaticInfo y)
		{
			int result = x.Price.CompareTo(y.Price);

			if (result == 0) {
				result = x.IdAvatarUnitType.CompareTo(y.IdAvatarUnitType);
			}

			return result;
		}

		#endregion
		#region ITutorial implementation

		TTabHelp CreateTabHelp()
		{
			// Help tab covering the central 60% of the window.
			return new TTabHelpChooseAvatar(THelperRect.CreateRect(0.2f, 0.2f, 0.6f, 0.6f));
		}

        #endregion
	}
}
