/*
 * Base class for screen-space GUI pieces. Each one registers with the manager, owns a hidden
 * GameObject placed from a pixel rectangle, and destroys that object when it is killed. Subclasses
 * add the visual component and their per-frame behaviour through OnUpdate.
 */
using Client;
using UnityEngine;

namespace InGameGUI
{
    /// <summary>
    /// Base class for GUI elements
    /// </summary>
    public abstract class TGUIElement : TKillable
    {
        protected readonly GameObject m_GameObject;

        private Rect m_Rect;
        private float m_Z;
        private bool m_CanClickUnder;

        /// <summary>
        /// Creates a new GUI element
        /// </summary>
        /// <param name="rect">The rectangle which defines its dimensions</param>
        public TGUIElement(TGUIManager guiManager, Rect rect, float z)
        {
            guiManager.Register(this);

            this.m_Z = z;
            this.m_GameObject = new GameObject("GUIElement");
            // The heap counter is raised here and lowered in OnKilled, so it only balances once
            // every element has been killed.
            TSuper.IncHeapCounter(m_GameObject);
            this.m_GameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.DontSave | HideFlags.NotEditable;

            this.SetRect(rect);
        }

        public Rect Rect { get { return m_Rect; } }

        public bool CanClickUnder { get { return m_CanClickUnder; } }
        public void SetCanClickUnder() { m_CanClickUnder = true; }

        public void SetRect(Rect rect)
        {
            this.m_Rect = rect;
            // Pixels become 0 to 1 screen fractions with y flipped, because the rectangle's y
            // grows downward. Example: on an 800x600 screen, a 200x100 rect centred at (400, 150)
            // is placed at (0.5, 0.75) with scale (0.25, 0.1667).
            this.m_GameObject.transform.position = new Vector3(Rect.center.x / Screen.width, 1.0f - Rect.center.y / Screen.height, m_Z);
            this.m_GameObject.transform.localScale = new Vector3(Rect.width / Screen.width, Rect.height / Screen.height, 0);
        }

        protected override void OnKilled()
        {
            base.OnKilled();
            GameObject.Destroy(m_GameObject);
            TSuper.DecHeapCounter(typeof(GameObject));
        }

        public virtual void OnUpdate(Vector2 mousePosition, bool isValid, bool isStaticEnoughForHint)
        {
        }

        public bool IsMouseOrTouchInside(Vector2 mousePosition, bool isValid)
        {
            return isValid && Rect.Contains(mousePosition);
        }

        public abstract bool IsAttachedToMouse();
    }
}
