/*
 * Draws the player's diamond count in a small framed box at the top right of a window. An optional
 * plus button opens the diamond purchase dialog. Draw is static so it can be used without an
 * instance; OnGUI calls it with this control's rect.
 */
using Common.ODX;
using UnityEngine;
using Common.Helper;
using Common.Generic;
using Common.Unit;
using Common.CommandBase;
using Common.World;
using Common.Protocol;
using Common.Geom;
using Common.Avatar;
using Message.Unit;
using Message.Image;
using Message.Sound;
using Message.Avatar;
using Message.Unit;
using Message.Ressource;
using Client.CommandRendering;
using Client.Loader;
using Controls;
using Player;
using InGameGUI;
using Loader;

namespace Controls
{
    public class TUserDiamond : TUserGoldOrDiamond
    {
        public TUserDiamond(Rect rect, bool drawPlusButton)
            : base(rect, drawPlusButton)
        {
        }

        protected override void OnGUI()
        {
            Draw(MyRect, DrawPlusButton);
        }

        public static void Draw(Rect rectWindow, bool drawPlusButton)
        {
            // The box sits left of the free-diamonds area with a 0.01 gap; e.g. with both widths
            // 0.1 it starts at 1 - 0.21 = 0.79 of the window width.
            Rect rect = THelperRect.SubRect(rectWindow, 1 - (1 * TUserGoldOrDiamond.ProportionWidth + 0.01f + TFreeDiamonds.ProportionWidth),
                0.005f, TUserGoldOrDiamond.ProportionWidth, TUserGoldOrDiamond.ProportionHeight);
            THelperGUI.ColoredArea(THelperRect.Grow(rect, 2), TColor.Black);
            THelperGUI.Label(rect, "", "WindowBackground");

            Rect rect1 = THelperRect.Grow(rect, -5);
            THelperGUI.Image(TUserGoldOrDiamond.RectImage(rect1), TConst.GetSingleton().Image.Unit.DiamondIcon);
            THelperGUI.Label(TUserGoldOrDiamond.RectQuantity(rect, drawPlusButton),TStorageSingleton.GetSingleton().UserData.Diamond.ToString(), "LegendaryText");
            if(drawPlusButton)
            {
                THelperGUI.ImageWithHighlight(TUserGoldOrDiamond.RectButton(rect1), TConst.GetSingleton().Image.Unit.DiamondPlusIcon, rect);
                // A transparent button over the whole box makes all of it clickable, not just the
                // plus icon.
                if (THelperGUI.Button(rect, TImageConst.Transparent))
                {
                    new TBuyDiamondDialog(TScene.CurrentScene, null, true);
                }
            }
        }
    }
}
