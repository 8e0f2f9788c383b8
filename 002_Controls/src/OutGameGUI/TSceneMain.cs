/*
 * Shows the daily gift screen: a TGift panel built from the static ConsecutiveDaysCount and
 * GiftIndiceOrMinusOne, plus a quit button and a Continue button. The statics are shared with
 * other scenes, which read GiftIndiceOrMinusOne to decide whether to open this screen at all.
 */
using Client.Loader;
using Common.Avatar;
using Common.Geom;
using Controls;
using InGameGUI;
using Loader;
using Message.Ressource;
using OutGameGUI;
using Player;
using UnityEngine;
namespace OutGameGUI
{
	public class TSceneMain : TSceneOutGame
	{
		private bool m_IsKongregateDuringLoading;
		public static int ConsecutiveDaysCount;
		public static int GiftIndiceOrMinusOne;

		public TSceneMain()
		{

		}

		private void Draw()
		{
			bool mustShowGift = true;

			AddControl(new TButton(THelperRect.SubSquare2(THelperRect.FullWindow, 0.01f, 0f, 0.07f, 1f), TConst.GetSingleton().Image.InGameGUI.CloseIcon, OnQuit));
			AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.4f, 0.86f, 0.2f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Continue"),
				delegate 
				{
					// Resetting the index to -1 first makes later routing by other scenes skip
					// this screen and go to avatar choice.
					GiftIndiceOrMinusOne = -1;
					TScene.PushScene(new TSceneChooseAvatar());
				}
			));

			if (mustShowGift)
			{
				AddControl(new TGift(THelperRect.CreateRect(0.1f, 0.15f, 0.8f, 0.7f), ConsecutiveDaysCount, GiftIndiceOrMinusOne));
			}
		}

		public void OnQuit()
		{
			new TYesNoDialog(TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to quit application?"), false, 0, false, "OK", "Cancel", OnConfirmQuit);
		}
		private void OnConfirmQuit(bool isYes)
		{
			if (isYes)
			{
				Application.Quit();
			}
		}

		public override void OnShow()
		{
			base.OnShow();
			Draw();
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		public override void DoOnGUIWhenLoaded()
		{

		}

		public override void DoOnUpdate(Camera camera, double scale)
		{
			base.DoOnUpdate(camera, scale);
			// When the flag is set and the user id is no longer the anonymous one, both this flag
			// and the loader's flag are cleared. The scene is then rebuilt by hiding and showing
			// it again.
			if (m_IsKongregateDuringLoading && TStorageSingleton.GetSingleton().UserAuth.UserId != TUserConst.AnonymousUser)
			{
				m_IsKongregateDuringLoading = false;
				TLoaderSingleton.GetSingleton().AskForKongregateLogin = false;
				OnHide();
				OnShow();
			}
		}

		public override bool IsLoading
		{
			get
			{
				return m_IsKongregateDuringLoading;
			}
		}
	}
}
