/*
 * Clickable button in one of three looks, chosen each frame from the fields set by the constructor
 * used. With no text, a non-transparent colour gives a framed image button. Without a colour, the
 * image is drawn with or without a colour transform. With text, the button uses a named style if
 * one was given, the default style when the GUI is enabled, and the "DisabledButton" style
 * otherwise. In every branch the stored action runs on the frame the helper reports a click.
 */
using System;
using UnityEngine;
using Common.Geom;
using InGameGUI;
using Client.Particle;
using Message.Ressource;

namespace Controls
{
    public class TButton : TControl
    {
        /// <summary>
        /// Left at 0 by the text constructors, because it is only read when m_Text is null.
        /// </summary>
        private Int32 m_IdImageVer;
        private TColorTransform m_ColorTransform;
        private String m_Text;
        private Action m_ActionOnClick;
        private String m_GUIStyleName;
        /// <summary>
        /// TColor.Transparent here means the colour constructor was not used, and OnGUI tests for
        /// it to choose the framed look.
        /// </summary>
        private TColor m_Color;

        public TButton(Rect rect, Int32 idImageVer, Action onClick)
            : base(rect)
        {
            this.m_IdImageVer = idImageVer;
            this.m_ActionOnClick = onClick;
            this.m_Text = null;

            this.m_Color = TColor.Transparent;
        }

        /// <summary>
        /// Uses the transparent image id, so only the frame drawn in OnGUI gives the button its
        /// look.
        /// </summary>
        public TButton(Rect rect, TColor color, Action onClick)
            : base(rect)
        {
            this.m_IdImageVer = TImageConst.Transparent;
            this.m_ActionOnClick = onClick;
            this.m_Text = null;

            this.m_Color = color;
        }

        public TButton(Rect rect, Int32 idImageVer, TColorTransform colorTransform, Action onClick) : base(rect)
        {
            this.m_IdImageVer = idImageVer;
            this.m_ColorTransform = colorTransform;
            this.m_ActionOnClick = onClick;
            this.m_Text = null;

            this.m_Color = TColor.Transparent;
        }

        public TButton(Rect rect, String text, Action onClick)
            : base(rect)
        {
            this.m_Text = text;
            this.m_ActionOnClick = onClick;

            this.m_Color = TColor.Transparent;
        }

        public TButton(Rect rect, String text, Action onClick, String guiStyle) : base(rect)
        {
            this.m_Text = text;
            this.m_ActionOnClick = onClick;
            this.m_GUIStyleName = guiStyle;

            this.m_Color = TColor.Transparent;
        }

        /// <summary>
        /// Six percent of the current screen height, read anew on each access.
        /// </summary>
        public static float MinHeight { get { return 0.06f * Screen.height; } }

        protected override void OnGUI()
        {
            if (m_Text == null)
            {
                // A non-transparent colour selects a yellow hover outline under a black fill inset
                // by one unit on each side, and the image button is drawn over both.
                if (!m_Color.IsEqual(TColor.Transparent))
                {
                    //If mouse is on the button
                    if (THelperGUI.IsAreaHighlighted(MyRect))
                    {
                        THelperGUI.ColoredArea(MyRect, TColor.Yellow);
                    }
                    THelperGUI.ColoredArea(THelperRect.Grow(MyRect, -1.0f), TColor.Black);
                    if (THelperGUI.Button(MyRect, this.m_IdImageVer))
                    {
                        m_ActionOnClick(); //Call action
                    }
                }
                else
                {
                    if (this.m_ColorTransform != null)
                    {
                        if (THelperGUI.Button(MyRect, this.m_IdImageVer, this.m_ColorTransform))
                        {
                            m_ActionOnClick(); //Call action
                        }
                    }
                    else
                    {
                        if (THelperGUI.Button(MyRect, m_IdImageVer))
                        {
                            m_ActionOnClick(); //Call action
                        }
                    }
                }
            }
            else
            {
                if (m_GUIStyleName != null)
                {
                    if (THelperGUI.Button(MyRect, m_Text, m_GUIStyleName))
                    {
                        m_ActionOnClick(); //Call action
                    }
                }
                else
                {
                    // With the GUI disabled, the text button is drawn in the "DisabledButton"
                    // style so it looks inactive, yet a reported click still runs the action.
                    if (GUI.enabled)
                    {
                        if (THelperGUI.Button(MyRect, m_Text))
                        {
                            m_ActionOnClick(); //Call action
                        }
                    }
                    else
                    {
                        if (THelperGUI.Button(MyRect, m_Text, "DisabledButton"))
                        {
                            m_ActionOnClick(); //Call action
                        }
                    }
                }
            }
        }
    }
}
