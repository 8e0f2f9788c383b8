/*
 * Draws a bestiary button for an avatar and, when it is clicked, opens a tab dialog about that
 * avatar's kills. The static Draw holds all the logic, so callers can draw the button without
 * creating a control; OnGUI only forwards the stored container.
 */
using Loader;
using Message.Ressource;
using Player;
using Player.Avatar;
using UnityEngine;

namespace Controls
{
    public class TButtonBestiary : TControl
    {
        private TAvatarContainer m_AvatarContainer;

        public TButtonBestiary(Rect rect, TAvatarContainer avatarContainer)
            : base(rect)
        {
            m_AvatarContainer = avatarContainer;
        }

        protected override void OnGUI()
        {
            Draw(MyRect, m_AvatarContainer);
        }

        public static void Draw(Rect rectWindow, TAvatarContainer avatarContainer)
        {
            // The button appears only once at least one kill is recorded; a null characteristics
            // object or a null kill list hides it as well.
            if (avatarContainer.Caracteristics != null && avatarContainer.Caracteristics.UnitKilledList != null && avatarContainer.Caracteristics.UnitKilledList.Count > 0)
            {
                // With the fixed 0.065 offset from TButtonRankings, x is 0.27 + 0.065 = 0.335, the
                // slot just right of the rankings button.
                Rect rectButton = InGameGUI.THelperRect.SubSquare2(rectWindow, 0.27f + TButtonRankings.DecalNotKongregate(), 0.005f, 0.065f, 1f);
                if (InGameGUI.THelperGUI.Button(rectButton, TConst.GetSingleton().Image.OutGameGUI.Bestiary))
                {
                    var tabBestiary = new TBestiaryTab(InGameGUI.THelperRect.CreateRect(0.1f, 0.2f, 0.8f, 0.7f), avatarContainer);
                    new TTabDialog(TScene.CurrentScene, tabBestiary);
                }
            }
        }
    }
}
