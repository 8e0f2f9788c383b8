/*
 * A page container for tab viewers. Drawing it just draws its children, and OnShow is an empty
 * virtual hook that the viewer calls each time this page becomes selected.
 */
namespace Controls
{
    using Common.Generic;
    using Common.Geom;
    using InGameGUI;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class TTab : TControlWithControlList
    {
        public TTab(Rect rect) : base(rect)
        {
        }

        protected override void OnGUI()
        {
            base.DrawControls();
        }

        public virtual void OnShow()
        {
        }
    }
}
