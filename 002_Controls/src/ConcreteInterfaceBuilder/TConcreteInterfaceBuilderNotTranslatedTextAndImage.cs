/*
 * Draws an element as an image next to untranslated text. A square cut from the left of the given
 * rect holds the image, and the stored Text is labelled in the rect returned alongside it, using
 * the "SmallText" style when isSmallText is set.
 */
using System;
using UnityEngine;
using InGameGUI;
using Common.Interface;
using Common.Unit;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderNotTranslatedTextAndImage : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderNotTranslatedTextAndImage()
        {
        }

        protected override void OnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
            TInterfaceBuilderNotTranslatedTextAndImage interfaceBuilderCast = interfaceBuilder as TInterfaceBuilderNotTranslatedTextAndImage;
            Rect rest;
            // SubRectSquaredLeft returns the square for the image and fills rest through its out
            // parameter; only rest is used for the label.
            Rect squared = THelperRect.SubRectSquaredLeft(rect, out rest);
            THelperGUI.Image(squared, interfaceBuilderCast.Image);
            if (isSmallText)
            {
                THelperGUI.Label(rest, interfaceBuilderCast.Text, "SmallText");
            }
            else
            {
                THelperGUI.Label(rest, interfaceBuilderCast.Text);
            }
        }
    }
}
