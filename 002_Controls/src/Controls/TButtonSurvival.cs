/*
 * Draws a survival-mode button that opens the start-survival dialog for the stored avatar on the
 * map held in the static IdMapVer.
 */
using Common.Avatar;
using Loader;
using Message.Ressource;
using Player;
using UnityEngine;

namespace Controls
{
	public class TButtonSurvival : TControl
	{
		public TButtonSurvival(Rect rect, TAvatar avatar)
			: base(rect)
		{
			m_Avatar = avatar;
		}

		protected override void OnGUI()
		{
			Draw(MyRect, m_Avatar);
		}

		private void Draw(Rect rectWindow, TAvatar avatar)
		{
			// The button stays hidden until the avatar has at least one kill and IdMapVer has been
			// set to a positive value.
			if (avatar.Caracteristics != null && avatar.Caracteristics.UnitKilledList != null && avatar.Caracteristics.UnitKilledList.Count > 0 && IdMapVer > 0)
			{
				// x is 0.335 + 0.065 = 0.4, one 0.065-wide slot right of the bestiary button.
				Rect rectButton = InGameGUI.THelperRect.SubSquare2(rectWindow, 0.335f + TButtonRankings.DecalNotKongregate(), 0.005f, 0.065f, 1f);
				if (InGameGUI.THelperGUI.Button(rectButton, TConst.GetSingleton().Image.OutGameGUI.Survival))
				{
					new TStartSurvivalDialog(TScene.CurrentScene, m_Avatar, IdMapVer);
				}
			}
		}

		/// <summary>
		/// This field is static, so one value is shared by every survival button.
		/// </summary>
		public static int IdMapVer;

		private TAvatar m_Avatar;
	}
}
