/*
 * A container that draws its children inside a Unity scroll view. The content area is the union of
 * the children's rects, or the view's own rect when it is empty. Adding or removing a child
 * recomputes that area, and a moving first touch adds its vertical delta to the scroll position so
 * the view can be dragged.
 */
namespace Controls
{
    using Client;
    using InGameGUI;
    using UnityEngine;

    public class TScrollView : TControlWithControlList
    {
        private Rect m_InternalRect;
        private Vector2 m_ScrollPosition;

        public TScrollView(Rect rect) : base(rect)
        {
            this.m_ScrollPosition = Vector2.zero;
            this.UpdateInternalRect();
        }

        public override void AddControl(TControl control)
        {
            base.AddControl(control);
            this.UpdateInternalRect();
        }

        public override void RemoveControl(TControl control)
        {
            base.RemoveControl(control);
            this.UpdateInternalRect();
        }

        protected override void OnGUI()
        {
            this.m_ScrollPosition = GUI.BeginScrollView(base.MyRect, this.m_ScrollPosition, this.m_InternalRect);
            // Touch drag is applied after BeginScrollView, so the change shows from the next
            // frame.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    this.m_ScrollPosition.y += Input.GetTouch(0).deltaPosition.y;
                }
            }
            base.DrawControls();
            GUI.EndScrollView();
        }

        protected void UpdateInternalRect()
        {
            if (base.ControlList.Count > 0)
            {
                // Starting from the first child's rect means an empty origin point isn't included.
                // For example, children spanning y 40–90 and 60–300 give content 40–300.
                this.m_InternalRect = base.ControlList[0].MyRect;
                for (int i = 0; i < base.ControlList.Count; i++)
                {
                    TControl control = base.ControlList[i];
                    this.m_InternalRect = THelperRect.Merge(this.m_InternalRect, control.MyRect);
                }
            }
            else
            {
                this.m_InternalRect = base.MyRect;
            }
        }
    }
}
