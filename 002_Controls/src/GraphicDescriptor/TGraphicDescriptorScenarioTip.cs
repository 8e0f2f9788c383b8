/*
 * Shows a scenario tip on the map as an interface leef attached to a unit. Both inputs come from
 * unit properties looked up by ODX path: the TInterfaceBuilder under ScenarioTip and the unit
 * stored under UnitOrigin.
 */
using Common;

using Common.Geom;
using UnitTemplate.UnitType;
using Client.View;
using Loader;
using Client.Loader;
using Player.Helper;
using Message.Interface;
using Common.ODX;
using Common.Unit;
using Common.Interface;
using Canvas;

namespace GraphicDescriptor
{
  public class TGraphicDescriptorScenarioTip : TGraphicDescriptorCommon<Message.Unit.TUnitTemplateData>
  {
    public TGraphicDescriptorScenarioTip() : base()
    {
      //NOP
    }
    
    public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
    {
      base.CreateMobileListForMap(unit, isEditMode, view);

      TPropertyType propertyType = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(
          "/CommonProperty/ScenarioTip");

      // The ScenarioTip property must hold a TPropertyObject whose value is a TInterfaceBuilder.
      TInterfaceBuilder interfaceBuilder =
      (unit.FindProperty(propertyType) as TPropertyObject).ObjectValue as TInterfaceBuilder;

      // Create mobile son...

      TMobile mobileSon = unit.UnitClientData.MobileUnitWithoutRotate(view).CreateSon(false, true);

      TPropertyType unitOriginPropertyType = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>(
          "/CommonProperty/UnitOrigin");

      TUnit unitOrigin =
        (unit.FindProperty(unitOriginPropertyType) as TPropertyUnit).UnitValue;

      // Add leef to mobile root
      TLeefInterface leefInterface =
        new TLeefInterface(
          mobileSon, 
          THelperLeef.ZIndex(TLeefZIndex.Scenario),
          interfaceBuilder,
          unitOrigin,
          true);

      // The leef sits on a son of MobileUnitWithoutRotate, not MobileUnit, at the Scenario
      // z-index.
      leefInterface.Link(view);
    }
  }
}
