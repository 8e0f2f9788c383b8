// Stands in for the Unity engine: immediate-mode GUI (draws nothing; buttons answer queued clicks).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Where a text sits in its rectangle.</summary>
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    /// <summary>A font, known by name.</summary>
    public class Font : Object
    {
    }

    /// <summary>Background and text colour of one state of a style.</summary>
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    /// <summary>The look of a GUI element.</summary>
    public class GUIStyle
    {
        public string name = string.Empty;
        public TextAnchor alignment;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            normal = other.normal;
            active = other.active;
        }

        /// <summary>A style that draws nothing.</summary>
        public static GUIStyle none
        {
            get { return new GUIStyle(); }
        }

        /// <summary>Height of a text at a fixed 20 pixels a line of roughly 10-pixel characters.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            int charsPerLine = System.Math.Max(1, (int)(width / 10));
            int lines = 0;
            foreach (string line in (content.text ?? string.Empty).Split('\n'))
            {
                lines += wordWrap ? 1 + line.Length / charsPerLine : 1;
            }
            return lines * 20;
        }

        /// <summary>The style of that name in the current skin.</summary>
        public static implicit operator GUIStyle(string name)
        {
            return GUI.skin.GetStyle(name);
        }
    }

    /// <summary>A text to show.</summary>
    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    /// <summary>A set of named styles.</summary>
    public class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>();

        /// <summary>The style of that name, made on first use.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!m_Styles.TryGetValue(styleName, out style))
            {
                style = new GUIStyle();
                style.name = styleName;
                m_Styles[styleName] = style;
            }
            return style;
        }
    }

    /// <summary>
    /// The GUI calls. Nothing is drawn; a button answers true once for each click that the host has
    /// queued in <see cref="QueuedClicks"/> on its rectangle (GUI space: y downwards).
    /// </summary>
    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static bool enabled = true;

        /// <summary>Click points queued by the host or a test, taken by the first enabled button they fall in.</summary>
        public static readonly List<Vector2> QueuedClicks = new List<Vector2>();

        /// <summary>
        /// Told of each text drawn (label, box, text area, button) with its rectangle in screen GUI
        /// space and whether it is a button that takes clicks; set by the host to follow the GUI.
        /// </summary>
        public static System.Action<Rect, string, bool> Drawn;

        private static readonly Stack<Vector2> m_ScrollOffsets = new Stack<Vector2>();
        private static Vector2 m_Offset;

        private static void OnDrawn(Rect position, string text, bool isClickable)
        {
            Drawn?.Invoke(new Rect(position.x + m_Offset.x, position.y + m_Offset.y, position.width, position.height), text, isClickable);
        }

        public static bool Button(Rect position, string text)
        {
            return Button(position, text, skin.GetStyle("button"));
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            OnDrawn(position, text, enabled);
            if (!enabled)
            {
                return false;
            }
            for (int i = 0; i < QueuedClicks.Count; i++)
            {
                Vector2 click = new Vector2(QueuedClicks[i].x - m_Offset.x, QueuedClicks[i].y - m_Offset.y);
                if (position.Contains(click))
                {
                    QueuedClicks.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public static void Label(Rect position, string text)
        {
            OnDrawn(position, text, false);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            OnDrawn(position, text, false);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            OnDrawn(position, text, false);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static string TextArea(Rect position, string text)
        {
            OnDrawn(position, text, false);
            return text;
        }

        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            OnDrawn(position, text, false);
            return text;
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return Button(position, text) ? !value : value;
        }

        /// <summary>Starts a scrolled area: positions inside are relative to viewRect, moved by the scroll position.</summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            m_ScrollOffsets.Push(m_Offset);
            m_Offset = new Vector2(m_Offset.x + position.x - scrollPosition.x, m_Offset.y + position.y - scrollPosition.y);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            m_Offset = m_ScrollOffsets.Pop();
        }
    }

    /// <summary>Base of the screen-space GUI components.</summary>
    public class GUIElement : Behaviour
    {
    }

    /// <summary>A text drawn in screen space.</summary>
    public class GUIText : GUIElement
    {
        private string m_Text;

        /// <summary>
        /// The text; each new one is told to GUI.Drawn, at the place its object's transform gives
        /// it (position: centre, localScale: size, both in screen proportions, y upwards).
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
                Vector3 center = transform.position;
                Vector3 size = transform.localScale;
                GUI.Drawn?.Invoke(new Rect((center.x - size.x / 2) * Screen.width, (1 - center.y - size.y / 2) * Screen.height, size.x * Screen.width, size.y * Screen.height), value, false);
            }
        }
        public Font font;
        public TextAnchor anchor;
        public Material material = new Material(Shader.Find("GUI/Text Shader"));
    }

    /// <summary>A texture drawn in screen space.</summary>
    public class GUITexture : GUIElement
    {
        public Texture texture;
    }
}
