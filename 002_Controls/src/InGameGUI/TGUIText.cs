/*
 * A text element on the screen. It adds a GUIText component to the element's GameObject, picks the
 * normal or small font from the GUI manager script, and sets the text. Colours are applied by
 * swapping in a material from a cache that every text instance shares, keyed by colour.
 */
using Common.Geom;
using UnityEngine;
using Common.Generic;

namespace InGameGUI
{
    /// <summary>
    /// A text on the screen
    /// </summary>
    public class TGUIText : TGUIElement
    {
        public TGUIText(TGUIManager guiManager, Rect rect, float z, string text, bool isSmall, TextAnchor textAnchor)
            : base(guiManager, rect, z)
        {
            this.m_GUIText = m_GameObject.AddComponent<GUIText>();
            this.m_GUIText.anchor = textAnchor;
            this.m_GUIText.font = SGUIManagerScript.CurrentFont;
            if (isSmall)
            {
                this.m_GUIText.font = SGUIManagerScript.CurrentFontSmall;
            }

            this.SetText(text);
        }

        public TGUIText(TGUIManager guiManager, Rect rect, float z, string text, bool isSmall)
            : this(guiManager, rect, z, text, isSmall, TextAnchor.MiddleCenter)
        {
        }

        /// <summary>
        /// Because this is static, one material per colour serves all texts, and nothing in this
        /// class removes entries.
        /// </summary>
        private static readonly TDictionary<TColor, Material> DicoColorToMaterial = new TDictionary<TColor, Material>();

        /// <summary>
        /// Texts never follow the mouse, so they count the pointer as over the GUI unless
        /// SetCanClickUnder is called.
        /// </summary>
        public override bool IsAttachedToMouse()
        {
            return false;
        }
        public void SetText(string str)
        {
            // Skipping equal strings avoids rewriting the component's text when callers set the
            // same value every frame.
            if (str != this.m_Text)
            {
                this.m_Text = str;
                this.m_GUIText.text = str;
            }
        }

        public void SetColor(TColor color)
        {
            Material mat;
            if (!DicoColorToMaterial.TryGetValue(color, out mat))
            {
                // A new colour is written into a copy of this text's current material before it is cached,
                // so materials already cached under other colours keep their colour.
                mat = new Material(m_GUIText.material);
                mat.color = Canvas.THelperUnity.ConvertColor(color);
                this.m_GUIText.material = mat;
                DicoColorToMaterial[color] = mat;
            }
            else
            {
                this.m_GUIText.material = mat;
            }
        }

        private GUIText m_GUIText;
        private string m_Text;
    }
}
