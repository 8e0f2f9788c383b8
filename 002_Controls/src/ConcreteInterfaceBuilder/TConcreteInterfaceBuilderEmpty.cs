/*
 * Concrete interface renderer whose drawing override does nothing, so any interface element
 * handled by this class leaves the rect it is given blank.
 */
using System;
using UnityEngine;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderEmpty : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderEmpty()
        {
        }
    	
        ///////////////
        // overrides //
        ///////////////
    	
        protected override void OnGUI(Rect rect, Common.Unit.TUnit unit, Common.Interface.TInterfaceBuilder interfaceBuilder, Common.Unit.TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
        }
    }
}
