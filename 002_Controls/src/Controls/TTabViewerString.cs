/*
 * A tab viewer with text headers. Each button fills its layout rect, and its GUI style depends on
 * the tab's state.
 */
namespace Controls
{
    using Client;
    using InGameGUI;
    using System;
    using UnityEngine;

    public class TTabViewerString : TAbstractTabViewer<string>
    {
        public TTabViewerString(Rect rect, bool isHorizontal, Action<TControl> actionOnTabSelected) : base(rect, isHorizontal, actionOnTabSelected)
        {
        }

        public TTabViewerString(Rect rect, Rect specificButtonRect, int nbColumn, Action<TControl> actionOnTabSelected) : base(rect, specificButtonRect, nbColumn, actionOnTabSelected)
        {
        }

        protected override TControl CreateButton(Rect rect, string t, bool isEnabled, bool isSelected, Action actionOnClick)
        {
            TButton button;
            // The selected style wins even for a disabled tab. Otherwise a disabled tab gets
            // "TabButtonDisabled".
            if (isSelected)
            {
                button = new TButton(rect, t, actionOnClick, "TabButtonSelected");
            }
            else if (!isEnabled)
            {
                button = new TButton(rect, t, actionOnClick, "TabButtonDisabled");
            }
            else
            {
                button = new TButton(rect, t, actionOnClick, "TabButton");
            }
            // The click handler is still attached, but a disabled button reflects the tab's flag.
            button.IsEnabled = isEnabled;
            return button;
        }
    }
}
