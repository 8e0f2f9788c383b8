/*
 * Draws a GUI box filling the control's rectangle.
 */
using UnityEngine;
using Common.Geom;
using InGameGUI;

namespace Controls
{
    public class TBox : TControl
    {
        public TBox(Rect rect) : base(rect) { }

        protected override void OnGUI()
        {
            THelperGUI.Box(MyRect);
        }
    }
}
