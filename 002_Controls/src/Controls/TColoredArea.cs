/*
 * Fills the control's rectangle with a fixed colour. When IsHighlightable is set, it adds a yellow
 * border while the mouse is over it.
 */
using System;
using UnityEngine;
using Common.Geom;
using InGameGUI;

namespace Controls
{
    public class TColoredArea : TControl
    {
        private TColor m_Color;

        public bool IsHighlightable;

        public TColoredArea(Rect rect, TColor color)
            : base(rect)
        {
            m_Color = color;
        }

        protected override void OnGUI()
        {
            // A highlight needs all of these: highlighting on, input from a mouse (touch never
            // highlights), the pointer inside the rectangle, and the GUI enabled.
            if (this.IsHighlightable)
            {
                Boolean isMouse, isTouch;
                Vector2 mouseOrTouchPosition = THelperGUI.GetMouseOrTouchPosition(out isMouse, out isTouch);
                if (isMouse)
                {
                    if (this.MyRect.Contains(mouseOrTouchPosition) && GUI.enabled)
                    {
                        // Yellow fills the whole rectangle first, then the colour is drawn inset
                        // by 2 on each side, leaving a 2-unit yellow border.
                        THelperGUI.ColoredArea(this.MyRect, TColor.Yellow);
                        THelperGUI.ColoredArea(THelperRect.Grow(MyRect, -2.0f), this.m_Color);
                    }
                    else
                    {
                        THelperGUI.ColoredArea(MyRect, this.m_Color);
                    }
                }
                else
                {
                    THelperGUI.ColoredArea(MyRect, this.m_Color);
                }
            }
            else
            {
                THelperGUI.ColoredArea(MyRect, this.m_Color);
            }
        }
    }
}
