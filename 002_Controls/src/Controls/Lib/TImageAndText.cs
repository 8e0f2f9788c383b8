/*
 * Draws an image and a text side by side, and splits the control's rectangle so the image gets its
 * own part and the text gets its own part through the out parameter.
 */
using System;
using UnityEngine;
using Common.Geom;
using InGameGUI;

namespace Controls.Lib
{
    public class TImageAndText : TControl
    {
        private Int32 m_IdImageVer;
        private String m_Text;

        public TImageAndText(Rect rect, Int32 idImageVer, String text) : base(rect)
        {
            this.m_IdImageVer = idImageVer;
            this.m_Text = text;
        }

        protected override void OnGUI()
        {
            Rect textRect;
            // The image rectangle is computed first because the same call fills textRect, which
            // the label below needs.
            THelperGUI.Image(THelperRect.SubRectSquaredLeft(MyRect, out textRect), m_IdImageVer);
            THelperGUI.Label(textRect, m_Text);
        }
    }
}
