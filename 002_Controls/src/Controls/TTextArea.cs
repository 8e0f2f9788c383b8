/*
 * Wraps Unity's immediate-mode text area so that the edited text persists between frames.
 */
using UnityEngine;

namespace Controls
{
    /// <summary>
    /// A TextArea
    /// </summary>
    public class TTextArea : TControl
    {
        private string m_Text;

        /// <summary>
        /// instantiate
        /// </summary>
        public TTextArea(Rect rect, string text)
            : base(rect)
        {
            m_Text = text;
        }

        public string Text { get { return m_Text; } }

        protected override void OnGUI()
        {
            // GUI.TextArea returns the possibly edited text, and storing it is what keeps the
            // user's typing.
            m_Text = GUI.TextArea(MyRect, m_Text);
        }
    }
}
