/*
 * Text label whose style is chosen each frame: a GUIStyle object first, then a style name, then
 * the default.
 */
using System;
using Common.Geom;
using UnityEngine;
using InGameGUI;

namespace Controls
{
    public class TLabel : TControl
    {
        /// <summary>
        /// Public and read on every draw, so changing it updates the label on the next frame.
        /// </summary>
        public String Text;
        private String m_GUIStyleName;
        private GUIStyle m_GUIStyle;
        

        /// <summary>
        /// The cast picks the String overload, because a bare null would match both the String and
        /// the GUIStyle constructors and fail to compile.
        /// </summary>
        public TLabel(Rect rect, String text)
            : this(rect, text, (String)null)
        {
            
        }

        public TLabel(Rect rect, String text, String guiStyle)
            : base(rect)
        {
            this.Text = text;
            this.m_GUIStyleName = guiStyle;
        }

        public TLabel(Rect rect, String text, GUIStyle guiStyle)
            : base(rect)
        {
            this.Text = text;
            this.m_GUIStyle = guiStyle;
        }

        protected override void OnGUI()
        {
            if (this.m_GUIStyle != null)
            {
                THelperGUI.Label(MyRect, Text, this.m_GUIStyle);
            }
            else if (this.m_GUIStyleName != null)
            {
                THelperGUI.Label(MyRect, Text, this.m_GUIStyleName);
            }
            else
            {
                THelperGUI.Label(MyRect, Text);
            }
        }
    }
}
