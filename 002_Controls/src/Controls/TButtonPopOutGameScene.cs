/*
 * Draws the back or close button of an out-of-game scene and pops the scene when the button is
 * used. In strong mode, the button shows a close icon and popping waits for a yes/no confirmation
 * handled by OnConfirm; otherwise, the scene pops at once. On Android, the Escape key also counts
 * as a click.
 */
using InGameGUI;
using Loader;
using Message.Ressource;
using Player;
using System;
using UnityEngine;

namespace Controls
{
	public class TButtonPopOutGameScene : TControl
	{
		public TButtonPopOutGameScene(Rect rect, bool isStrong)
			: base(rect)
		{
			m_IsStrong = isStrong;
		}

		protected override void OnGUI()
		{
			if (TButtonPopOutGameScene.Draw(MyRect, m_IsStrong))
			{
				if (m_IsStrong)
				{
					new TYesNoDialog(TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to go back to Avatar choice menu?", new object[0]), false, 0, false, "OK", "Cancel", new Action<bool>(OnConfirm));
				}
				else
					TScene.PopScene();
			}
		}

		/// <summary>
		/// Only a yes answer pops the scene; a no answer leaves it open.
		/// </summary>
		private void OnConfirm(bool isYes)
		{
			if (isYes)
			{               
                TScene.PopScene();
			}
		}

		public static bool Draw(Rect rectWindow, bool isStrong)
		{
			Rect rectButton = THelperRect.SubSquare2(rectWindow, 0.01f, 0.005f, 0.065f, 1f);
			bool result;
			if (isStrong)
            {
                result = THelperGUI.Button(rectButton, TConst.GetSingleton().Image.InGameGUI.CloseIcon);                
			}
			else            
                result = THelperGUI.Button(rectButton, TConst.GetSingleton().Image.InGameGUI.QuitIcon);            

			// GetKey stays true while Escape is held, so the static timestamp limits this to one
			// trigger per 0.5 s. The timestamp is shared by all instances and is set at type
			// initialization, so a press in the first half second after that is ignored. When
			// GUI.enabled is false, the key is blocked just as the button is.
			if (GUI.enabled && Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape) && DateTime.UtcNow.Subtract(TButtonPopOutGameScene.m_DateLastAndroidBackButtonPressed).TotalSeconds > 0.5)
			{
				result = true;
				TButtonPopOutGameScene.m_DateLastAndroidBackButtonPressed = DateTime.UtcNow;
			}
			return result;
		}

		private bool m_IsStrong;

		private static DateTime m_DateLastAndroidBackButtonPressed = DateTime.UtcNow;
	}
}
