/*
 * A control that draws a bar filled to a proportion in a colour. Both values are fixed in the
 * constructor and passed unchanged to THelperGUI.ProportionBar each frame.
 */
namespace Controls
{
    using Client;
    using Common;
    using Common.Geom;
    using InGameGUI;
    using Loader;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class TProportionBar : TControl
    {
        private float m_Proportion;
        private Common.Geom.TColor m_Color;

        public TProportionBar(Rect rect, float proportion, Common.Geom.TColor color) : base(rect)
        {
            this.m_Proportion = proportion;
            this.m_Color = color;
        }

        protected override void OnGUI()
        {
            THelperGUI.ProportionBar(this.MyRect, this.m_Proportion, this.m_Color);
        }
    }
}
