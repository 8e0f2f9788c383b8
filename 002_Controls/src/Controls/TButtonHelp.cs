/*
 * Draws a help button that builds its help tab only when clicked. A null factory hides the button,
 * and a factory that returns null opens nothing. A created tab is wrapped in a tab dialog on the
 * current scene and filled only after that dialog exists.
 */
using InGameGUI;
using Loader;
using Message.Ressource;
using System;
using UnityEngine;

namespace Controls
{
    public class TButtonHelp : TControl
    {
        Func<TTabHelp> m_FuncCreateHelpTab;

        public TButtonHelp(Rect rect, Func<TTabHelp> funcCreateHelpTab) : base(rect)
        {
            m_FuncCreateHelpTab = funcCreateHelpTab;
        }

        protected override void OnGUI()
        {
            Draw(MyRect, m_FuncCreateHelpTab);
        }

        public static void Draw(Rect rectWindow, Func<TTabHelp> funcCreateHelpTabOrNull)
        {
            if (funcCreateHelpTabOrNull != null)
            {
                // The button is placed left of the gold/diamond widget: with ProportionWidth 0.1,
                // the left edge is 1 - (0.27 + 0.03) = 0.7 of the window width.
                Rect rectButton = THelperRect.SquareCenter(THelperRect.SubRect(rectWindow, 1f - (2.7f * TUserGoldOrDiamond.ProportionWidth + 0.03f), 0.005f, TUserGoldOrDiamond.ProportionWidth, TUserGoldOrDiamond.ProportionHeight));
                if (THelperGUI.Button(rectButton, TConst.GetSingleton().Image.OutGameGUI.Help))
                {
                    var tab = funcCreateHelpTabOrNull();
                    if (tab != null)
                    {
                        new TTabDialog(Player.TScene.CurrentScene, tab);
                        tab.Fill();
                    }
                }
            }
        }
    }
}
