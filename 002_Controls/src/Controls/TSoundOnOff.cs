/*
 * Draws one toggle button that switches music when no world scene is active and sound effects
 * inside one. The static Draw works out the button rectangle from a window rectangle and draws it,
 * so it can be used without an instance; OnGUI does the same with the control's own rectangle.
 */
using Common.Geom;
using UnityEngine;
using InGameGUI;
using Message.Ressource;
using Canvas;
using Player;

namespace Controls
{
	public class TSoundOnOff : TControlWithControlList
	{
		public TSoundOnOff(Rect rect) : base(rect)
		{
		}

		protected override void OnGUI()
		{
			TSoundOnOff.Draw(this.MyRect);
		}

		public static void DrawWithRect(Rect rect)
		{
			bool flag = TSceneWorld.CurrentSceneWorld == null;
			if (flag)
			{
				// The getter reports true while music is on; the setter stores the inverse of the
				// new state into IsMusicOff.
				TToggleButton.Draw(rect, TConst.GetSingleton().Image.OutGameGUI.MusicOn, TConst.GetSingleton().Image.OutGameGUI.MusicOff, () => !TSoundEngineUnity.IsMusicOff, delegate(bool b)
				{
					TSoundEngineUnity.IsMusicOff = !b;
				});
			}
			else
			{
				// Inside a world scene, the toggle maps to IsSoundOff in the same way.
				TToggleButton.Draw(rect, TConst.GetSingleton().Image.OutGameGUI.SoundOn, TConst.GetSingleton().Image.OutGameGUI.SoundOff, () => !TSoundEngineUnity.IsSoundOff, delegate(bool b)
				{
					TSoundEngineUnity.IsSoundOff = !b;
				});
			}
		}

		public static Rect GetRect(Rect rectWindow)
		{
			return THelperRect.SubSquare2(rectWindow, 0.075f, 0.005f, 0.065f, 1f);
		}

		public static void Draw(Rect rectWindow)
		{
			Rect rect = TSoundOnOff.GetRect(rectWindow);
			TSoundOnOff.DrawWithRect(rect);
		}
	}
}
