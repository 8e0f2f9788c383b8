/*
 * Builds the daily challenges tab as a fixed set of controls, created once in the constructor.
 * There is a title, a subtitle, one row per daily achievement, and a final summary row. The
 * achievement rows are read from the daily list of the storage singleton, and each one is paired
 * with the user's progress record. The private row builder returns whether that achievement is
 * completed. The constructor counts those results to fill the summary row, which uses the same
 * shared row layout.
 */
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.Interface;
using Loader;
using Message.Ressource;
using Player.Avatar;
using System;
using UnityEngine;
using Player;

namespace Controls
{
    /// <summary>
    /// The daily achievements tab
    /// </summary>
    public class TAchievementDailyTab : TTab
    {
        /// <summary>
        /// Instantiate
        /// </summary>
        public TAchievementDailyTab(Rect rect)
            : base(rect)
        {
            AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rect, 0, 0, 1, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Challenges of the Day"), "BoldText"));
            AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rect, 0, 0.1f, 1, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Complete these challenges today to get Diamonds")));
            // Counts the completed achievements; the summary row shows this count.
            int line = 0;
            for (int i = 0; i < TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList.Count; ++i)
            {
                TAchievement achievement = TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList[i];
                TUserAchievement userAchievement = TStorageSingleton.GetSingleton().AchievementUserData.GetOrCreateUserAchievementDailyById(achievement.Id);
                // The 70% lower area is split into Count + 1 rows with a 0.02 gap, and achievement
                // i takes row i. For example, 4 achievements give 5 rows, and rows 0 to 3 hold
                // them.
                if (DrawLine(InGameGUI.THelperRect.GridRect(InGameGUI.THelperRect.SubRect(rect, 0, 0.3f, 1, 0.7f), 1, TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList.Count  + 1, 0.02f, 0, i), achievement, userAchievement))
                {
                    line++;
                }
            }

            // Takes the last row (index Count) of the same grid, which the loop above leaves free
            // for the summary.
            Rect rectLineTotal = InGameGUI.THelperRect.GridRect(InGameGUI.THelperRect.SubRect(rect, 0, 0.3f, 1, 0.7f), 1, TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList.Count + 1, 0.02f, 0, TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList.Count);

            // The summary row shows "completed/total" with a reward of 5 diamonds, and it is
            // checked only once every achievement is done. For example, 2 of 3 gives "2/3",
            // unchecked. An empty daily list gives "0/0", checked, because 0 >= 0.
            DrawLine(rectLineTotal, new TLabel(InGameGUI.THelperRect.SubRect(rectLineTotal, 0.1f, 0, 0.5f, 1), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Complete all Challenges of the Day")), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "{0}/{1}", I18NParameterList: new object[] { line, TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList.Count}), 5, line>= TStorageSingleton.GetSingleton().AchievementEngine.AchievementDailyList.Count);
        }

        /// <summary>
        /// Builds one achievement row and returns its completion state so the constructor can count
        /// it.
        /// </summary>
        private bool DrawLine(Rect rect, TAchievement achievement, TUserAchievement userAchievement)
        {
            double valCurrent;
            int valTotal;
            // IsCompleted is given the user's Done value and also returns the target total through
            // valTotal. The progress text below pairs Done with that total.
            bool isCompleted = achievement.IsCompleted(userAchievement.Done, out valCurrent, out valTotal);
            
            TControl controlOrNull = null;
            // The resource loader is passed for all three parameters. When GetDoc returns null,
            // the row is drawn without a description control.
            TInterfaceBuilder interfaceBuilder = achievement.GetDoc(TLoaderSingleton.GetSingleton().RessourceLoader, TLoaderSingleton.GetSingleton().RessourceLoader, TLoaderSingleton.GetSingleton().RessourceLoader);
            if (interfaceBuilder != null)
            {
                ConcreteInterfaceBuilder.TConcreteInterfaceBuilder concreteInterfaceBuilder = interfaceBuilder.CreateConcreteInterfaceBuilder<ConcreteInterfaceBuilder.TConcreteInterfaceBuilder>();
                controlOrNull = new TConcreteInterfaceBuilderViewer(InGameGUI.THelperRect.SubRect(rect, 0.1f, 0, 0.5f, 1), concreteInterfaceBuilder, interfaceBuilder, 1, false);
            }

            DrawLine(rect, controlOrNull, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "{0}/{1}", I18NParameterList: new object[] { userAchievement.Done, valTotal}), achievement.Diamond, isCompleted);
            return isCompleted;
        }

        /// <summary>
        /// Lays a row out left to right: the daily icon in the first 10%, the description at
        /// 10–60%, progress at 60–80%, the diamond reward at 80–90%, and a checked or unchecked
        /// mark in the last 10%.
        /// </summary>
        private void DrawLine(Rect rect, TControl controlOrNull, string avancement, int diamond, bool isCompleted)
        {
            AddControl(new TBox(rect));
            AddControl(new TImageViewer(InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.SubRect(rect, 0, 0, 0.1f, 1)), TConst.GetSingleton().Image.OutGameGUI.AchievementsDaily));
            // The description cell is left empty when no control was built for it.
            if (controlOrNull != null)
            {
                AddControl(controlOrNull);
            }
            AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rect, 0.6f, 0, 0.2f, 1), avancement));
            AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(rect, 0.8f, 0.2f, 0.1f, 0.6f), text: null, price: diamond, isDiamond: true));
            if (isCompleted)
            {
                AddControl(new TImageViewer(InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.SubRect(rect, 0.9f, 0, 0.1f, 1)), TConst.GetSingleton().Image.OutGameGUI.Checked));
            }
            else
            {
                AddControl(new TImageViewer(InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.SubRect(rect, 0.9f, 0, 0.1f, 1)), TConst.GetSingleton().Image.OutGameGUI.Unchecked));
            }
        }
    }
}
