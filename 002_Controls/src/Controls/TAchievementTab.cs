/*
 * Builds a tab that places one viewer per achievement on a grid, using each achievement's X and Y
 * cell coordinates. Each viewer shows a coloured progress bar under a clickable icon, and clicking
 * the icon opens the achievement's detail dialog. The storage singleton provides the achievement
 * list and the user data, and the user record is created on demand when it is missing.
 */
using Common.Avatar;
using Loader;
using Message.User;
using Player;
using UnitTemplate.Achievement;
using UnityEngine;
using Common;
using InGameGUI;
using Common.Geom;

namespace Controls
{
    public class TAchievementTab : TTab
    {
        public TAchievementTab(Rect rect) : base(rect)
        {
            // First pass: the largest X and Y fix the grid size. With an empty list no viewer is
            // added.
            float maxY = 0;
            float maxX = 0;
            foreach(TMsgStructAchievement msgStructAchievement in TStorageSingleton.GetSingleton().AchievementEngine.MsgStructAchievementList)
            {
                if (msgStructAchievement.X > maxX) maxX = msgStructAchievement.X;
                if (msgStructAchievement.Y > maxY) maxY = msgStructAchievement.Y;
            }
            foreach (TMsgStructAchievement msgStructAchievement in TStorageSingleton.GetSingleton().AchievementEngine.MsgStructAchievementList)
            {
                TUserAchievement userAchievement = TStorageSingleton.GetSingleton().AchievementUserData.GetOrCreateUserAchievementById(msgStructAchievement.Achievement.Id);
                // Cells are 1/(max+1) of the rect, so with maxX 3 and maxY 1, achievement (2,1)
                // starts at (0.5, 0.5) and is 0.25 wide and 0.5 tall.
                Rect r = THelperRect.SubRect(rect, msgStructAchievement.X / (maxX+1), msgStructAchievement.Y / (maxY+1), 1.0f / (maxX + 1), 1.0f / (maxY + 1));
                AddControl(new TAchievementViewer(THelperRect.Grow(r, -1), msgStructAchievement, userAchievement));
            }
        }
    }

    public class TAchievementViewer : TControl
    {
        TMsgStructAchievement m_MsgStructAchievement;
        Common.Avatar.TUserAchievement m_UserAchievement;
        /// <summary>
        /// Set only in the constructor, so the bar keeps its colour and length while this viewer
        /// exists even if progress changes.
        /// </summary>
        double m_Proportion;
        public TAchievementViewer(Rect rect, TMsgStructAchievement msgStructAchievement, Common.Avatar.TUserAchievement userAchievement) : base(rect)
        {
            m_MsgStructAchievement = msgStructAchievement;
            m_UserAchievement = userAchievement;
            int todo;
            msgStructAchievement.Achievement.IsCompleted(userAchievement.Done, out m_Proportion, out todo);
        }

        protected override void OnGUI()
        {
            // 1.0 or more is green, exactly 0 is light gray, and anything in between is purple.
            // The bar takes the bottom tenth and the icon the rest.
            if (m_Proportion >= 1.0)
            {
                THelperGUI.ProportionBar(THelperRect.SubRect(MyRect, 0, 0.9f, 1, 0.1f), (float)m_Proportion, TColor.Green);
            }
            else if (m_Proportion == 0)
            {
                THelperGUI.ProportionBar(THelperRect.SubRect(MyRect, 0, 0.9f, 1, 0.1f), (float)m_Proportion, TColor.LightGray);
            }
            else
            {
                THelperGUI.ProportionBar(THelperRect.SubRect(MyRect, 0, 0.9f, 1, 0.1f), (float)m_Proportion, TColor.Purple);
            }

            if (THelperGUI.Button(THelperRect.SquareCenter(THelperRect.SubRect(MyRect, 0, 0, 1, 0.9f)), m_MsgStructAchievement.Icon))
            {
                // Opens a new detail dialog in the current scene on each click, using the
                // achievement data this viewer holds.
                new TAchievementDetailDialog(TScene.CurrentScene, m_MsgStructAchievement, m_UserAchievement);
            }
        }
    }
}
