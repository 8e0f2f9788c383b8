/*
 * Holds every registered GUI element and drives them once per frame. OnUpdate reads the pointer,
 * decides whether it is over any blocking element, and then updates each live element. Clear kills
 * all registered elements.
 */
using Common.Generic;
using Loader;
using System.Collections.Generic;

using UnityEngine;

namespace InGameGUI
{
    /// <summary>
    /// GUI manager for server auth game mode.
    /// </summary>
    public class TGUIManager : TSuper
    {
        public TGUIManager()
        {
            m_GUIElementList = new TKillableList<TGUIElement>();
            this.m_TempList = new Common.Generic.TList<TGUIElement>();
            this.m_IsMouseOnGUI = false;
        }

        public bool IsMouseOnGUI { get { return m_IsMouseOnGUI; } }
        public void OnUpdate()
        {
            // The flag is rebuilt from scratch each frame. It becomes true only when the pointer
            // is inside an element that neither allows clicks under it nor follows the mouse.
            this.m_IsMouseOnGUI = false;
            bool isValid, isStaticEnoughForHint;
            Vector2 mousePosition = THelperGUI.GetMouseOrTouchPosition(out isValid, out isStaticEnoughForHint);

            // Looping over a snapshot keeps both loops steady if an element registers or kills
            // others while it updates. The snapshot is cleared at the end of the frame.
            m_TempList.AddRange(m_GUIElementList);

            // store m_IsMouseOnGUI if one of the gui is under
            for (int i = 0; i < m_TempList.Count; i++)
            {
                var gui = m_TempList[i];
                if (!gui.CanClickUnder
                    && !gui.IsAttachedToMouse()
                    && gui.IsMouseOrTouchInside(mousePosition, isValid))
                {
                    this.m_IsMouseOnGUI = true;
                }
            }

            for (int i = 0; i < m_TempList.Count; i++)
            {
                var g = m_TempList[i];
                // Elements killed earlier in this same pass are still in the snapshot, so they are
                // skipped here.
                if (!g.Killed)
                {
                    g.OnUpdate(mousePosition, isValid, isStaticEnoughForHint);
                }
            }
            m_TempList.Clear();
        }

        /// <summary>
        /// Clears all GUI elements
        /// </summary>
        public void Clear()
        {
            this.m_GUIElementList.KillAllElements();
        }

        public void Register(TGUIElement guiElement)
        {
            m_GUIElementList.Add(guiElement);
        }

        private TKillableList<TGUIElement> m_GUIElementList;
        private Common.Generic.TList<TGUIElement> m_TempList;
        private bool m_IsMouseOnGUI;
    }
}
