/*
 * Base class for interface builders. DoOnGUI forwards the rectangle, unit and display options to
 * the subclass's OnGUI. OnCreate by default opens a TInterfaceBuilderDialog in the current scene
 * with this builder. Subclasses can override OnCreate to open a different dialog.
 */
using System;
using Common;
using Common.Unit;
using Common.Interface;
using Controls;
using Player;
using UnityEngine;

namespace ConcreteInterfaceBuilder
{
    public abstract class TConcreteInterfaceBuilder : TSuper
    {
        protected abstract void OnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull);
        public TConcreteInterfaceBuilder()
        {

        }

        public void DoOnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
            OnGUI(rect, unit, interfaceBuilder, originUnitOrNull, minNbLine, isSmallText, actionToLaunchOnClickOrNull);
        }
        
        public virtual void OnCreate(TUnit unit, TInterfaceBuilder interfaceBuilder)
        {
            new TInterfaceBuilderDialog(TScene.CurrentScene, interfaceBuilder, this);
        }
    }
}
