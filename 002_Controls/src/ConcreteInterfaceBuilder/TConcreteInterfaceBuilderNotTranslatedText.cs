/*
 * Draws the element's stored Text as a label over the whole given rect, with no translation
 * lookup. When isSmallText is set it uses the "SmallText" style; otherwise it uses the label
 * helper's default style.
 */
using System;
using UnityEngine;
using InGameGUI;
using Common.Interface;
using Common.Unit;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderNotTranslatedText : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderNotTranslatedText()
        {
        }

        protected override void OnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
            TInterfaceBuilderNotTranslatedText interfaceBuilderCast = interfaceBuilder as TInterfaceBuilderNotTranslatedText;
            if (isSmallText)
            {
                THelperGUI.Label(rect, interfaceBuilderCast.Text, "SmallText");
            }
            else
            {
                THelperGUI.Label(rect, interfaceBuilderCast.Text);
            }
        }
    }
}
