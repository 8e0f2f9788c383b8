/*
 * Looks up a translated string through the loader singleton's resource loader and draws it as a
 * label over the whole rect. The element's IsFromCode flag selects which of two lookups is used.
 * The "SmallText" style applies when isSmallText is set.
 */
using System;
using UnityEngine;
using InGameGUI;
using Common.Interface;
using Common.Unit;
using Loader;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderTranslatedText : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderTranslatedText()
        {
        }
        protected override void OnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
            TInterfaceBuilderTranslatedText interfaceBuilderCast = interfaceBuilder as TInterfaceBuilderTranslatedText;

            // With IsFromCode set, I18N_Key is passed unchanged, with true as the first argument.
            if (interfaceBuilderCast.IsFromCode)
            {
                string translated = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, interfaceBuilderCast.I18N_Key);
                if (isSmallText)
                {
                    THelperGUI.Label(rect, translated, "SmallText");
                }
                else
                {
                    THelperGUI.Label(rect, translated);
                }
            }
            else
            {
                // Otherwise the key gets a "ScenarioTip_" prefix and is looked up with false, so a
                // key "Intro" becomes "ScenarioTip_Intro".
                string translated = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(false, "ScenarioTip_"+interfaceBuilderCast.I18N_Key);
                if (isSmallText)
                {
                    THelperGUI.Label(rect, translated, "SmallText");
                }
                else
                {
                    THelperGUI.Label(rect, translated);
                }
            }
        }
    }
}
