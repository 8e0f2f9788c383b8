/*
 * Shows a black loading screen that displays an ad once. After m_Time seconds (10 here) it blinks
 * a prompt and waits for a tap before CanHide lets the base class leave it. The tap area is made
 * of four transparent buttons surrounding the rectangle from TapjoyButtonRect, so touches inside
 * that rectangle go to the other button.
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
using System;
using UnityEngine;

namespace OutGameGUI
{
	public class TSceneLoading : TAbstractSceneLoading
	{
		private bool m_CanHide;
		private bool m_AdDisplayed;

		public TSceneLoading(TScene sceneAfterOrNull)
			: base(sceneAfterOrNull)
		{
			m_Time = 10;
			m_CanHide = false;
		}

		public override string SpecialSceneNameOrNull { get { return "sceneLoading"; } }

		public override void OnShow()
		{
			AddControl(new TColoredArea(THelperRect.FullWindow, TColor.Black));
		}

		public override void DoOnGUI()
		{
			base.DoOnGUI();

			double dt = (DateTime.UtcNow - m_DateStart).TotalSeconds;

			// DoOnGUI runs every GUI pass, so the flag limits showAd to the first one.
			if (!m_AdDisplayed)
			{
				m_AdDisplayed = true;
				AdBuddizBinding.showAd();
			}

			if (dt >= m_Time)
			{
				// Shows the prompt for the first 0.7 of each second; for example, at dt 12.4 it is
				// drawn and at 12.8 it is not.
				if ((dt - Math.Floor(dt)) < 0.7)
					THelperGUI.Label(THelperRect.CreateRect(0.1f, 0.1f, 0.8f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Touch screen to start Mission"));


				bool isMainTouch;
				bool isTouchScreen;
				Vector2 posTouched = THelperGUI.GetMouseOrTouchPosition(out isMainTouch, out isTouchScreen);

				// Leave a button empty to let the tapjoy button capture a click
				Rect buttonRect = TapjoyButtonRect();

				// The four strips lie left, right, above and below the rectangle; the bottom strip
				// stops at 80% of screen height.
				if (THelperGUI.Button(new Rect(0, 0, buttonRect.xMin, Screen.height), TImageConst.Transparent) ||
					THelperGUI.Button(new Rect(buttonRect.xMax, 0, Screen.width - buttonRect.xMax, Screen.height), TImageConst.Transparent) ||
					THelperGUI.Button(new Rect(buttonRect.xMin, 0, buttonRect.width, buttonRect.yMin), TImageConst.Transparent) ||
					THelperGUI.Button(new Rect(buttonRect.xMin, buttonRect.yMax, buttonRect.width, 0.8f * Screen.height - buttonRect.yMax), TImageConst.Transparent))
				{
					m_CanHide = true;
				}
			}
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		protected override bool CanHide()
		{
			return m_CanHide;
		}
	}
}
