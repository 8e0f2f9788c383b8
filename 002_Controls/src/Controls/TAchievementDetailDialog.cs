/*
 * Modal dialog describing one achievement. It is built entirely in the constructor as a stack of
 * four bands: an icon with the translated name, an optional description rendered from the
 * achievement's interface builder, a progress area with the bar, the percentage, an optional
 * done/to-do count and the diamond reward, and a Close button. Progress and the to-do count come
 * once from the achievement's IsCompleted, applied to the user's Done count. All controls are
 * centered together at the end.
 */
using System;
using Message.User;
using Player;
using Common.Avatar;
using Common.Interface;
using Common.Unit;
using ConcreteInterfaceBuilder;
using TConcreteInterfaceBuilder = ConcreteInterfaceBuilder.TConcreteInterfaceBuilder;
using UnityEngine;
using InGameGUI;
using Common.ODX;
using UnitTemplate.Achievement;
using Loader;
using Common;
using Common.Geom;

namespace Controls
{
    public class TAchievementDetailDialog : TDialogModal
    {
        Message.User.TMsgStructAchievement m_MsgStructAchievement;
        Common.Avatar.TUserAchievement m_UserAchievement;
        /// <summary>
        /// Progress filled by IsCompleted in the constructor and converted to a percentage for
        /// display.
        /// </summary>
        double m_Proportion;
        /// <summary>
        /// Target count from IsCompleted, shown as the denominator of the done/to-do label.
        /// </summary>
        int m_ToDo;
        public TAchievementDetailDialog(TScene scene, Message.User.TMsgStructAchievement msgStructAchievement, Common.Avatar.TUserAchievement userAchievement) : base(scene)
        {
            m_MsgStructAchievement = msgStructAchievement;
            m_UserAchievement = userAchievement;

            // Besides filling the two fields, the returned flag chooses the bar colour below:
            // green when complete, purple otherwise.
            bool isCompleted = msgStructAchievement.Achievement.IsCompleted(userAchievement.Done, out m_Proportion, out m_ToDo);
            Rect r = THelperRect.CreateRect(0, 0, 0.7f, 0.5f);
            // The bands take vertical fractions 0–0.25, 0.25–0.55, 0.55–0.90 (inset by 0.1 on each
            // side) and 0.90–1.0 of r.
            Rect line1 = THelperRect.SubRect(r, 0.0f, 0.0f, 1.0f, 0.25f);
            Rect line2 = THelperRect.SubRect(r, 0.0f, 0.25f, 1, 0.30f);
            Rect line3 = THelperRect.SubRect(r, 0.1f, 0.55f, 0.8f, 0.35f);
            Rect line4 = THelperRect.SubRect(r, 0.0f, 0.9f, 1.0f, 0.1f);

            Rect rest1;
            TImageViewer imageViewer = new TImageViewer(THelperRect.SubRectSquaredLeft(line1, out rest1), msgStructAchievement.Icon);
            AddControl(imageViewer);
            AddControl(new TLabel(rest1, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Achievement_" + msgStructAchievement.Name), "CursedText"));

            // The resource loader is passed for all three parameters. A null result adds no
            // description viewer and leaves line2 empty.
            TInterfaceBuilder interfaceBuilder = msgStructAchievement.Achievement.GetDoc(TLoaderSingleton.GetSingleton().RessourceLoader, TLoaderSingleton.GetSingleton().RessourceLoader, TLoaderSingleton.GetSingleton().RessourceLoader);
            if (interfaceBuilder != null)
            {
                TConcreteInterfaceBuilder concreteInterfaceBuilder = interfaceBuilder.CreateConcreteInterfaceBuilder<TConcreteInterfaceBuilder>();
                AddControl(new TConcreteInterfaceBuilderViewer(line2, concreteInterfaceBuilder, interfaceBuilder, 1, false));
            }

            if (isCompleted)
            {
                AddControl(new TProportionBar(THelperRect.SubRect(line3, 0, 0.6f, 0.45f, 0.2f), (float)m_Proportion, TColor.Green));
            }
            else
            {
                AddControl(new TProportionBar(THelperRect.SubRect(line3, 0, 0.6f, 0.45f, 0.2f), (float)m_Proportion, TColor.Purple));
            }
            // Math.Round rounds halves to even by default, so 0.456 shows 46, and 0.125 gives
            // 12.5, which rounds to 12.
            int proportion = (int)System.Math.Round(m_Proportion * 100);
            AddControl(new TLabel(THelperRect.SubRect(line3, 0, 0.2f, 0.45f, 0.4f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}%", proportion), "LeftAlignedText"));
            // Percent-completed achievements get no count label. For the others, this label shares
            // the percentage label's rect and is told apart only by its style.
            if (!(msgStructAchievement.Achievement is TAchievementPercentCompleted))
            {
                AddControl(new TLabel(THelperRect.SubRect(line3, 0, 0.2f, 0.45f, 0.4f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0}/{1}", m_UserAchievement.Done, m_ToDo), "RightAlignedText"));
            }
            AddControl(new TTextAndPrice(THelperRect.SubRect(line3, 0.55f, 0.2f, 0.45f, 0.6f), null, m_MsgStructAchievement.Diamond, true, false));

            // The Close button sits in the middle 60% of the bottom band and calls the dialog's
            // Close.
            AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.SubRect(line4, 0.2f, 0.0f, 0.6f, 1.0f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Close"), Close));
            
            // This runs after every control has been added, so the centering applies to the
            // complete set.
            Modal.CenterAllControl(true);
        }
    }
}
