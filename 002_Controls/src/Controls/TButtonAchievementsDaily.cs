/*
 * Draws the daily achievements icon each frame and opens the daily challenges tab either when the
 * icon is clicked or when newly completed dailies have been recorded in the storage singleton.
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
    /// A button opening the daily achievements
    /// </summary>
    public class TButtonAchievementsDaily : TControl
    {
        public static int IdMapVer = 0;

        /// <summary>
        /// instantiate
        /// </summary>
        public TButtonAchievementsDaily(Rect rect)
            : base(rect)
        {
        }

        protected override void OnGUI()
        {
            Draw(MyRect);
        }

        public static void Draw(Rect rectWindow)
        {
            // Uses the slot just right of the achievements button, at 20.5% instead of 14% with
            // the same width.
            Rect rect = THelperRect.SubSquare2(rectWindow, 0.205f, 0.005f, 0.065f, 1f);
            if (THelperGUI.Button(rect, TConst.GetSingleton().Image.OutGameGUI.AchievementsDaily))
            {
                TAchievementDailyTab tab = new TAchievementDailyTab(THelperRect.CreateRect(0.1f, 0.2f, 0.8f, 0.7f));
                new TTabDialog(TScene.CurrentScene, tab);
            }
            else if (TStorageSingleton.GetSingleton().AchievementUserData.CompletedDailyList.Count > 0)
            {
                TStorageSingleton.GetSingleton().AchievementUserData.CompletedDailyList.Clear();
                TAchievementDailyTab tab = new TAchievementDailyTab(THelperRect.CreateRect(0.1f, 0.2f, 0.8f, 0.7f));
                new TTabDialog(TScene.CurrentScene, tab);
            }
        }
    }
}
