/*
 * A record for one tab: its header value, its page, its header button (null until built), its
 * enabled flag and its width weight for proportional layout.
 */
namespace Controls
{
    public class TTabItem<T> : TSuper
    {
        public T m_T;
        public TTab m_Tab;
        public TControl m_Control;
        public bool m_IsEnabled;
        public int m_RelativeWidth;

        public TTabItem(T t, TTab tab, TControl control, bool isEnabled, int relativeWidth)
        {
            this.m_T = t;
            this.m_Tab = tab;
            this.m_Control = control;
            this.m_IsEnabled = isEnabled;
            this.m_RelativeWidth = relativeWidth;
        }
    }
}
