/*
 * Interface builder for dealers; its OnGUI draws nothing. OnCreate opens a TDealerSheetDialog in
 * the current scene with the avatar that FindAvatar_IFP returns for the unit's world and the
 * builder's DealerId. The interfaceBuilder passed in must be a TInterfaceBuilderDealer, because
 * otherwise the cast gives null and reading DealerId throws.
 */
using System;
using Common.Unit;
using Common.Interface;
using Controls;
using UnityEngine;
using UnitTemplate.InterfaceBuilder;
using Player.Avatar;
using Common.Helper;
using Player;

namespace ConcreteInterfaceBuilder
{
    public class TConcreteInterfaceBuilderDealer : TConcreteInterfaceBuilder
    {
        public TConcreteInterfaceBuilderDealer()
        {

        }

        protected override void OnGUI(Rect rect, TUnit unit, TInterfaceBuilder interfaceBuilder, TUnit originUnitOrNull, int minNbLine, bool isSmallText, Action actionToLaunchOnClickOrNull)
        {
        }
        
        public override void OnCreate(TUnit unit, TInterfaceBuilder interfaceBuilder)
        {
            TInterfaceBuilderDealer interfaceBuilderDealer = interfaceBuilder as TInterfaceBuilderDealer;
            new TDealerSheetDialog(TScene.CurrentScene, new TAvatarContainer(THelperAvatar.FindAvatar_IFP(unit.World)), interfaceBuilderDealer.DealerId);
        }
    }
}
