/*
 * Draws a single image element inside a square centered in the given rect, or in a rect of the
 * element's own size when it is large. When a click callback is supplied, the image is drawn as a
 * button that runs the callback; otherwise it is drawn as a plain image.
 */
using System;
using UnityEngine;
using InGameGUI;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderImage : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderImage()
        {
        }
        protected override void OnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
            TInterfaceBuilderImage interfaceBuilderCast = interfaceBuilder as TInterfaceBuilderImage;
            Rect r = THelperRect.SquareCenter(rect);
            // If Width or Height exceeds 100, the element's own size replaces the square and stays
            // centered on the same point. For example, 200x60 around a center at (50,50) gives a
            // rect at (-50,20).
            if (interfaceBuilderCast.Height > 100 || interfaceBuilderCast.Width > 100)
            {
                r = new Rect(r.center.x - (interfaceBuilderCast.Width / 2), r.center.y - (interfaceBuilderCast.Height / 2), interfaceBuilderCast.Width, interfaceBuilderCast.Height);
            }
            if (actionToLaunchOnClickOrNull != null)
            {
                if (THelperGUI.Button(r, interfaceBuilderCast.Image))
                {
                    actionToLaunchOnClickOrNull();
                }
            }
            else
            {
                THelperGUI.Image(r, interfaceBuilderCast.Image);
            }
        }
    }
}
