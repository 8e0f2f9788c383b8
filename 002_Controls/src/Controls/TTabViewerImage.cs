/*
 * A tab viewer whose headers are int image identifiers. Each button is a square centred in its
 * layout rect, and the selected one uses a shared halo colour transform. The button's enabled flag
 * follows the tab's.
 */
namespace Controls
{
    using Client.Particle;
    using Common.Geom;
    using InGameGUI;
    using System;
    using UnityEngine;

    public class TTabViewerImage : TAbstractTabViewer<int>
    {
        public TTabViewerImage(Rect rect, bool isHorizontal, Action<TControl> actionOnTabSelected) : base(rect, isHorizontal, actionOnTabSelected)
        {
        }

        public TTabViewerImage(Rect rect, Rect specificButtonRect, int nbColumn, Action<TControl> actionOnTabSelected) : base(rect, specificButtonRect, nbColumn, actionOnTabSelected)
        {
        }

        protected override TControl CreateButton(Rect rect, int t, bool isEnabled, bool isSelected, Action actionOnClick)
        {
            TButton button;
            if (isSelected)
            {
                button = new TButton(THelperRect.SquareCenter(rect), t, m_ColorTransformSelected, actionOnClick);
            }
            else
            {
                button = new TButton(THelperRect.SquareCenter(rect), t, actionOnClick);
            }
            button.IsEnabled = isEnabled;
            return button;
        }

        /// <summary>
        /// Being static, this one transform is shared by every instance.
        /// </summary>
        private static TColorTransform m_ColorTransformSelected = new TColorTransformHalo(Common.Geom.TColor.Diamond, 20, false);
    }
}
