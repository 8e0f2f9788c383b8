/*
 * Draws a label with empty text in the skin style named "Divider", so the style alone gives it its
 * look.
 */
using System;
using UnityEngine;

namespace Controls
{
    public class TDivider : TControl
    {
        public TDivider(Rect rect)
            : base(rect)
        {
        }

        protected override void OnGUI()
        {
            GUI.Label(MyRect, String.Empty, "Divider");
        }
    }
}
