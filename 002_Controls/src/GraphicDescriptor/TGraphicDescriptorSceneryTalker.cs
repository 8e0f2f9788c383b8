/*
 * Draws a scenery talker unit from its template's image or FX and takes its minimap colour from
 * the same resource. A single UnitStatik son of the unit mobile carries either a sprite or an FX
 * command.
 */
using Common;
using Canvas;
using Common.Geom;
using Common.Generic;
using Common.Lib;
using UnitTemplate.UnitType;
using Client.View;
using Loader;
using Client.Loader;
using Player.Helper;
using Message.Interface;
using Common.ODX;
using Common.Unit;
using Player.UnitType;

namespace GraphicDescriptor
{
  public class TGraphicDescriptorSceneryTalker : TGraphicDescriptorCommon<TUnitTemplateDataSceneryTalker>
  {
    public TGraphicDescriptorSceneryTalker() : base()
    {
      //NOP
    }

    /// <summary>
    /// Base selection list, unchanged.
    /// </summary>
    public override TList<TMobile> CreateMobileListForSelection(
      TUnit unit, bool isEditMode, TView view)
    {
      TList<TMobile> l = base.CreateMobileListForSelection(unit, isEditMode, view);
      return (l);
    }

    public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
    {
      base.CreateMobileListForMap(unit, isEditMode, view);

      // The automatic shadow is created with true as its third argument.
      if (this.UnitTemplateData.AddAutomaticShadow)
      {
        THelperMobileAndLeefUnity.CreateShadow(unit, view, true);
      }

      // Created before branching so that both the sprite path and the FX path use it.
      TMobile unitMobileSon = unit.UnitClientData.MobileUnit(view).CreateSon(THelperLeef.ZIndex(TLeefZIndex.UnitStatik));

      if (this.UnitTemplateData.ImageOrFX.IsImage)
      {
        // FX (STI2)
        if (this.UnitTemplateData.ImageOrFX.DoNotReduceImageDefinition)
        {
          // Full definition uses a size argument of 512, otherwise LIMIT_PIXEL. In both cases the
          // delegate reads IsHighlighted each time it is called, instead of fixing the value now.
          new TLeefCommonWithSprite(
          unitMobileSon, this.UnitTemplateData.ImageOrFX.ImageIdVer,
          512, THelperLeef.ZIndex(TLeefZIndex.UnitStatik), unit.People.IsNeutral(),
          delegate () { return (unit.UnitClientData.IsHighlighted); }
          ).Link(view);
        }
        else
        {
          // Bigger than city height which is IFP 500x500
          new TLeefCommonWithSprite(
          unitMobileSon, this.UnitTemplateData.ImageOrFX.ImageIdVer,
          Message.Image.TMsgStructImage.LIMIT_PIXEL, THelperLeef.ZIndex(TLeefZIndex.UnitStatik), unit.People.IsNeutral(),
          delegate () { return (unit.UnitClientData.IsHighlighted); }
          ).Link(view);
        }
      }
      else
      {
        // STI3
        unitMobileSon.LaunchCommand(
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(this.UnitTemplateData.ImageOrFX.FXIdVer));
      }
    }

    /// <summary>
    /// The colour comes from the image when ImageOrFX is an image, otherwise from the FX;
    /// minimapDescriptor is always null.
    /// </summary>
    public override TColor GetColorForMinimap(TUnit unit, out TMinimapDescriptor minimapDescriptor)
    {
      minimapDescriptor = null;
      if (this.UnitTemplateData.ImageOrFX.IsImage)
      {
        return
          GetColorFromImage(this.UnitTemplateData.ImageOrFX.ImageIdVer,
          TLoaderSingleton.GetSingleton().RessourceLoader);
      }
      else
      {
        return GetColorFromFX(this.UnitTemplateData.ImageOrFX.FXIdVer,
          TLoaderSingleton.GetSingleton().RessourceLoader);
      }
    }
  }
}
