/*
 * Base of every control here. It owns the rectangle, a hidden flag and an enabled flag. DoOnGUI is
 * the entry point containers call each frame: it skips OnGUI for hidden controls and greys out
 * disabled ones for just their own draw. OnAdd and OnRemove are hooks that container controls call
 * when a control is inserted or removed.
 */
using System;
using UnityEngine;
using Common.Geom;
using InGameGUI;

namespace Controls
{
    public abstract class TControl : TSuper
    {
        private Rect m_Rect;
        public Boolean IsHidden;
        public Boolean IsEnabled;

        protected abstract void OnGUI();

        public TControl(Rect rect)
        {
            this.m_Rect = rect;
            // Controls start enabled and visible, because IsHidden defaults to false.
            this.IsEnabled = true;
        }

        public Rect MyRect { get { return this.m_Rect; } }



        /// <summary>
        /// Virtual so controls holding other rectangles, such as TMinimap, can move those too.
        /// </summary>
        public virtual void Translate(Vector2 translate)
        {
            this.m_Rect = THelperRect.Translate(this.m_Rect, translate);
        }


        public void DoOnGUI()
        {
            // Records whether this call switched the GUI off, so only that case is undone. When
            // the GUI is already disabled by an outer scope, nothing is touched and that outer
            // state survives.
            Boolean oldIsEnabled = false;
            if (GUI.enabled && !this.IsEnabled)
            {
                oldIsEnabled = true;
                THelperGUI.SetIsEnabled(false);
            }
            if (!this.IsHidden)
            {
                this.OnGUI();
            }
            if (oldIsEnabled)
            {
                THelperGUI.SetIsEnabled(true);
            }
        }

        public virtual void OnAdd()
        {
        }

        public virtual void OnRemove()
        {
        }
    }
}
