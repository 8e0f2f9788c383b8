/*
 * Draws the achievements icon button each frame. When clicked, it opens the achievements tab in a
 * tab dialog.
 */
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.Interface;
using InGameGUI;
using Loader;
using Message.Ressource;
using Player.Avatar;
using UnityEngine;
using Player;

namespace Controls
{
    /// <summary>
    /// A button opening the achievements
    /// </summary>
    public class TButtonAchievements : TControl
    {
        /// <summary>
        /// instantiate
        /// </summary>
        public TButtonAchievements(Rect rect)
            : base(rect)
        {
        }

        protected override void OnGUI()
        {
            Draw(MyRect);
        }

        /// <summary>
        /// Static so the icon can be drawn straight into another window's rect. It takes a fixed
        /// square slot near the top of that rect, 14% from the left.
        /// </summary>
        public static void Draw(Rect rectWindow)
        {
            Rect rect = THelperRect.SubSquare2(rectWindow, 0.14f, 0.005f, 0.065f, 1f);
            if (THelperGUI.Button(rect, TConst.GetSingleton().Image.OutGameGUI.Achievements))
            {
                TAchievementTab tab = new TAchievementTab(THelperRect.CreateRect(0.1f, 0.2f, 0.8f, 0.7f));
                new TTabDialog(TScene.CurrentScene, tab);
            }
        }
    }
}
