/*
 * Base for controls that hold child controls. Children are added, inserted at the front, removed
 * or cleared through the virtual methods, which call each child's OnAdd or OnRemove hook and
 * refresh the bounding rectangle covering all children. DrawControls draws from a snapshot copy of
 * the list, so a child's click handler may add or remove controls during the draw.
 */
using System;
using System.Collections.Generic;
using Common.Geom;
using Common.Generic;
using UnityEngine;
using InGameGUI;

namespace Controls
{
    public abstract class TControlWithControlList : TControl
    {
        protected readonly TList<TControl> ControlList;
        /// <summary>
        /// Reused snapshot buffer for DrawControls, kept as a field so each frame does not allocate
        /// a new list.
        /// </summary>
        private TList<TControl> ControlList2;
        private Rect m_BoundingRect;
        public TControlWithControlList(Rect rect)
            : base(rect)
        {
            this.ControlList = new TList<TControl>();
            this.ControlList2 = new TList<TControl>();
        }

        protected Rect BoundingRect { get { return this.m_BoundingRect; } }

        public virtual void AddControl(TControl control)
        {
            ControlList.Add(control);
            control.OnAdd();
            UpdateBoundingRect();
        }

        //Add Item to Zero position
        public virtual void InsertControl(TControl control)
        {
            ControlList.Insert(0, control);
            control.OnAdd();
            UpdateBoundingRect();
        }

        protected void UpdateBoundingRect()
        {
            // When the list becomes empty, the previous bounds are kept unchanged.
            if (this.ControlList.Count > 0)
            {
                m_BoundingRect = ControlList[0].MyRect;
                for (Int32 i = 0; i < ControlList.Count; ++i)
                {
                    TControl control = this.ControlList[i];
                    m_BoundingRect = THelperRect.Merge(m_BoundingRect, control.MyRect);
                }
            }
        }

        public virtual void RemoveControl(TControl control)
        {
            ControlList.Remove(control);
            control.OnRemove();
            UpdateBoundingRect();
        }

        public virtual void ClearControls()
        {
            // Removes through RemoveControl, one at a time from the front, so every child gets
            // OnRemove and any override of RemoveControl still runs.
            while (ControlList.Count > 0)
            {
                this.RemoveControl(ControlList[0]);
            }
        }

        protected void DrawControls()
        {
            if (this.ControlList.Count > 0)
            {
                // Drawing from a copy means controls removed or added by a click during this loop
                // do not shift the indices being walked. They take effect on the next frame.
                ControlList2.Clear();
                ControlList2.AddRange(ControlList);
                for (Int32 i = 0; i < ControlList2.Count; ++i)
                {
                    TControl control = this.ControlList2[i];
                    control.DoOnGUI();
                }
            }
        }
    }
}
