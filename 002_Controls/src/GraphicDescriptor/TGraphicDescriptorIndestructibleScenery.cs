/*
 * Draws an indestructible scenery unit on the client from its template's image or FX, with an
 * optional automatic shadow. After the base mobiles, one of four paths is taken: a full-definition
 * image, a neutral reduced image put into the world's static sprite list, a non-neutral reduced
 * image, or an FX command played on a child mobile.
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
using Canvas;
using Player.UnitType;

namespace GraphicDescriptor
{
  public class TGraphicDescriptorIndestructibleScenery : TGraphicDescriptorWithType<TUnitTemplateDataIndestructibleScenery>
  {
    public TGraphicDescriptorIndestructibleScenery() : base()
    {
      //NOP
    }

    public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
    {
      base.CreateMobileListForMap(unit, isEditMode, view);

      if (this.UnitTemplateData.ImageOrFX.IsImage)
      {
        // FX (STI2, but actually STI1 for every city)
        if (this.UnitTemplateData.ImageOrFX.DoNotReduceImageDefinition)
        {
          if (this.UnitTemplateData.AddAutomaticShadow)
          {
            THelperMobileAndLeefUnity.CreateShadow(unit, view, false);
          }
          // Child of the unit mobile at the UnitStatik z-index; the sprite is linked onto it with
          // a size argument of 1000.
          TMobile unitMobileSon = unit.UnitClientData.MobileUnit(view).CreateSon(THelperLeef.ZIndex(TLeefZIndex.UnitStatik));
          new TLeefCommonWithSprite(
          unitMobileSon, this.UnitTemplateData.ImageOrFX.ImageIdVer,
          1000, THelperLeef.ZIndex(TLeefZIndex.UnitStatik), unit.People.IsNeutral(), null).Link(view);
        }
        else
        {
          // Neutral units get no child mobile: the image goes into the world's fixed sprite list,
          // placed with the unit mobile's local-to-world matrix and symmetry flags. Here the
          // shadow call passes true, where every other branch passes false.
          if (unit.People.IsNeutral())
          {
            if (this.UnitTemplateData.AddAutomaticShadow)
            {
              THelperMobileAndLeefUnity.CreateShadow(unit, view, true);
            }
            Canvas.TLeefFixedWithSpriteList.AddStaticLeef(
            unit.World, this.UnitTemplateData.ImageOrFX.ImageIdVer,
            Message.Image.TMsgStructImage.LIMIT_PIXEL, view,
            TLeefZIndex.UnitStatik, unit.UnitClientData.MobileUnit(view).MatrixLocalToWorld,
            unit.HorizontalSymetry, unit.VerticalSymetry);
          }
          else
          {
            if (this.UnitTemplateData.AddAutomaticShadow)
            {
              THelperMobileAndLeefUnity.CreateShadow(unit, view, false);
            }
            // Same child-mobile sprite as the full-definition path, but with LIMIT_PIXEL as the
            // size argument.
            TMobile unitMobileSon = unit.UnitClientData.MobileUnit(view).CreateSon(THelperLeef.ZIndex(TLeefZIndex.UnitStatik));
            // Bigger than city height which is IFP 500x500
            new TLeefCommonWithSprite(
            unitMobileSon, this.UnitTemplateData.ImageOrFX.ImageIdVer,
            Message.Image.TMsgStructImage.LIMIT_PIXEL, THelperLeef.ZIndex(TLeefZIndex.UnitStatik), unit.People.IsNeutral(), null).Link(view);
          }
        }
      }
      else
      {
        // STI3
        if (this.UnitTemplateData.AddAutomaticShadow)
        {
          THelperMobileAndLeefUnity.CreateShadow(unit, view, false);
        }
        // The FX is launched as a command on a new UnitStatik child instead of being drawn as a
        // sprite.
        TMobile unitMobileSon = unit.UnitClientData.MobileUnit(view).CreateSon(THelperLeef.ZIndex(TLeefZIndex.UnitStatik));
        unitMobileSon.LaunchCommand(
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(this.UnitTemplateData.ImageOrFX.FXIdVer));
      }
    }
  }
}
