/*
 * Draws an image in a square cut from the left of the given rect and a translated label in the
 * remaining rect. The label uses the "SmallText" style when isSmallText is set.
 */
using System;
using UnityEngine;
using InGameGUI;
using Common.Interface;
using Common.Unit;
using Common.Avatar;
using UnitTemplate;
using Player;
using Loader;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderTranslatedTextAndImage : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderTranslatedTextAndImage()
        {
        }
        protected override void OnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
            TInterfaceBuilderTranslatedTextAndImage interfaceBuilderCast = interfaceBuilder as TInterfaceBuilderTranslatedTextAndImage;
            Rect rest;
            Rect squared = THelperRect.SubRectSquaredLeft(rect, out rest);
            THelperGUI.Image(squared, interfaceBuilderCast.Image);
            // Unlike the text-only renderer, there is no IsFromCode check here: the key is always
            // prefixed with "ScenarioTip_" and looked up with false.
            string translated = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(false, "ScenarioTip_" + interfaceBuilderCast.I18N_Key);
            if (isSmallText)
            {
                THelperGUI.Label(rest, translated, "SmallText");
            }
            else
            {
                THelperGUI.Label(rest, translated);
            }
        }
    }
}
