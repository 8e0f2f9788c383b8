/*
 * Draws an image button whose state is held by the caller, read through a function and written
 * through an action, so the control stores none itself.
 */
using System;
using UnityEngine;

namespace Controls
{
    /// <summary>
    /// A toggle button
    /// </summary>
    public class TToggleButton : TControl
    {
        private int m_IdImageVerOn;
        private int m_IdImageVerOff;
        private Func<bool> m_FuncIsOn;
        private Action<bool> m_ActionSetIsOn;

        /// <summary>
        /// instantiate
        /// </summary>
        public TToggleButton(Rect rect, int idImageVerOn, int idImageVerOff, Func<bool> funcIsOn, Action<bool> actionSetIsOn)
            : base(rect)
        {
            m_IdImageVerOn = idImageVerOn;
            m_IdImageVerOff = idImageVerOff;
            m_FuncIsOn = funcIsOn;
            m_ActionSetIsOn = actionSetIsOn;
        }

        protected override void OnGUI()
        {
            Draw(MyRect, m_IdImageVerOn, m_IdImageVerOff, m_FuncIsOn, m_ActionSetIsOn);
        }

        /// <summary>
        /// Reads the state on every call, shows the matching image, and on a click writes the
        /// opposite value. For example, when it is on, a click calls the setter with false.
        /// </summary>
        public static void Draw(Rect rect, int idImageVerOn, int idImageVerOff, Func<bool> funcIsOn, Action<bool> actionSetIsOn)
        {
            if (funcIsOn())
            {
                if (InGameGUI.THelperGUI.Button(rect, idImageVerOn))
                {
                    actionSetIsOn(false);
                }
            }
            else
            {
                if (InGameGUI.THelperGUI.Button(rect, idImageVerOff))
                {
                    actionSetIsOn(true);
                }
            }
        }
    }
}
