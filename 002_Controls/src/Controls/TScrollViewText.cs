/*
 * A scroll view that shows one wrapped text label. Its public AddControl and RemoveControl do
 * nothing, so the label is managed only through base calls and stays the only child. SetText drops
 * the current label and stores the text and style name. The next OnGUI builds a new label sized to
 * the text and adds it.
 */
namespace Controls
{
    using InGameGUI;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class TScrollViewText : TScrollView
    {
        private TLabel m_Label;
        private string m_GuiStyleNameOrNull;
        private string m_TextToScroll;

        public TScrollViewText(Rect rect) : base(rect)
        {
        }

        public override void AddControl(TControl control)
        {
        }

        protected override void OnGUI()
        {
            if (this.m_Label == null)
            {
                // The label is 90% of the view's width. Its height is the measured text height /
                // 0.9, placed 5% of that height down, giving about 5% margin above and below: a
                // measured 180 gives height 200 at y = 10.
                float width = base.MyRect.width * 0.9f;
                GUIStyle style;
                if (this.m_GuiStyleNameOrNull != null)
                {
                    // A string converts to a GUIStyle through Unity's lookup of that style name in
                    // the current skin.
                    style = (GUIStyle) this.m_GuiStyleNameOrNull;
                }
                else
                {
                    // Without a style name, the text is centred, word-wrapped and white.
                    style = new GUIStyle {
                        alignment = TextAnchor.MiddleCenter,
                        wordWrap = true
                    };
                    style.normal.textColor = (Color) Canvas.THelperUnity.ConvertColor(Common.Geom.TColor.White);
                }
                float height = style.CalcHeight(new GUIContent(this.m_TextToScroll), width) / 0.9f;
                Rect rect = new Rect(0f, height * 0.05f, width, height);
                this.m_Label = new TLabel(rect, this.m_TextToScroll, style);
                base.AddControl(this.m_Label);
            }
            base.OnGUI();
        }

        public override void RemoveControl(TControl control)
        {
        }

        public void SetText(string textToScroll, string guiStyleNameOrNull)
        {
            if (this.m_Label != null)
            {
                // The label is removed through the base class, because this class's own
                // RemoveControl ignores every call.
                base.RemoveControl(this.m_Label);
                this.m_Label = null;
            }
            this.m_TextToScroll = textToScroll;
            this.m_GuiStyleNameOrNull = guiStyleNameOrNull;
        }
    }
}
