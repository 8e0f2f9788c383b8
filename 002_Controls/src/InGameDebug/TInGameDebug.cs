/*
 * Describes one named section of the debug panel. Drawing is forwarded to a GUI callback, and the
 * optional switch callback is told whenever visibility is assigned.
 */
using Common.Base;
using System;

namespace InGameDebug
{
    public class TInGameDebug : TSuper
    {
        public readonly string Title;
        private bool m_IsVisible;
        private Func<float, float> m_ActionOnGUI;
        private Action<bool> m_ActionOnSwitchOrNull;

        public TInGameDebug(string title, bool isVisibleAtStart, Func<float, float> actionOnGUI, Action<bool> actionOnSwitchOrNull)
        {
            this.Title = title;
            this.m_IsVisible = isVisibleAtStart;
            this.m_ActionOnGUI = actionOnGUI;
            this.m_ActionOnSwitchOrNull = actionOnSwitchOrNull;
        }

        public bool IsVisible
        {
            get
            {
                return m_IsVisible;
            }
            // The switch callback runs on every assignment, even when the value is unchanged. The
            // panel assigns IsVisible on each GUI pass.
            set
            {
                m_IsVisible = value;
                if (m_ActionOnSwitchOrNull != null)
                {
                    m_ActionOnSwitchOrNull(m_IsVisible);
                }
            }
        }

        /// <summary>
        /// Returns the height used, in proportion of screen height
        /// </summary>
        /// <param name="topProportion"></param>
        /// <returns></returns>
        public float OnGUI(float topProportion)
        {
            // The callback gets the section's top as a proportion of screen height. It returns the
            // height it used, which the panel adds when stacking the next section.
            return m_ActionOnGUI(topProportion);
        }
    }
}
