/*
 * Draws, as a text label, the translated string for a unit type's I18NKey. The unit type is
 * fetched from the resource loader's cache.
 */
using System;
using Client.Loader;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using UnitTemplate;
using Player;
using Common.Geom;
using InGameGUI;
using UnityEngine;
using Loader;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderUnitTypeIcon : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderUnitTypeIcon()
        {
        }

        protected override void OnGUI(UnityEngine.Rect rect, Common.Unit.TUnit unit, Common.Interface.TInterfaceBuilder interfaceBuilder, Common.Unit.TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
            TInterfaceBuilderUnitTypeIcon interfaceBuilderCast = interfaceBuilder as TInterfaceBuilderUnitTypeIcon;
            // A UnitType of zero or below draws nothing.
            if (interfaceBuilderCast.UnitType > 0)
            {
                // No load callback is passed. When the lookup returns null the label is skipped,
                // and because the lookup runs on every call, the text shows up on the first later
                // call that gets an element back.
                TUnitTypeCacheElement element = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(interfaceBuilderCast.UnitType, (IOnUnitTypeLoaded)null);
                if (element != null)
                {
                    THelperGUI.Label(rect, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(element.I18NKey));
                }
            }
        }
    }
}
