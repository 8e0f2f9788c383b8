/*
 * Draws destructible scenery on the map. It adds an optional automatic shadow and a life bar, then
 * a child mobile on the building layer. That mobile shows either a linked sprite or a launched FX,
 * depending on the template's ImageOrFX.
 */
using Canvas;
using Client.Loader;
using Client.Mobile;
using Client.View;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using GraphicDescriptor;
using Loader;
using Message.Image;
using Player.UnitType;
using UnitTemplate.Common;
using UnitTemplate.UnitType;

namespace GraphicDescriptor
{
    public class TGraphicDescriptorDestructibleScenery : TGraphicDescriptorCommon<TUnitTemplateDataDestructibleScenery>
    {
        #region Methods
        public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
        {
            // The shadow is added only when the template requests it; the life bar is always
            // created.
            base.CreateMobileListForMap(unit, isEditMode, view);

            // Shadow
				if (UnitTemplateData.AddAutomaticShadow)
				{
					THelperMobileAndLeefUnity.CreateShadow(unit, view, false);
				}
			
			THelperMobileAndLeefUnity.CreateLifeBarLeef(unit, view);
			

			// All visuals hang on one child mobile created at the BUILDING z index.
			TMobile mobile = unit.UnitClientData.MobileUnit(view).CreateSon(THelperLeef.ZIndex(TLeefZIndex.BUILDING));
            if (UnitTemplateData.ImageOrFX.IsImage)
            {
                // The two sprite branches differ only in the pixel argument: 512 when
                // DoNotReduceImageDefinition is set, TMsgStructImage.LIMIT_PIXEL otherwise. Both
                // pass whether the people is neutral, and a delegate that reads the unit's current
                // IsHighlighted on each call.
                if (UnitTemplateData.ImageOrFX.DoNotReduceImageDefinition)
                {
                    var leef =
                        new TLeefCommonWithSprite(
                            mobile,
                            UnitTemplateData.ImageOrFX.ImageIdVer,
                            512,
                            THelperLeef.ZIndex(TLeefZIndex.BUILDING), unit.People.IsNeutral(), delegate() { return unit.UnitClientData.IsHighlighted; });

					leef.Link(view);
                }
                else
                {
                    var leef =
                        new TLeefCommonWithSprite(
                            mobile,
                            UnitTemplateData.ImageOrFX.ImageIdVer,
                            TMsgStructImage.LIMIT_PIXEL,
                            THelperLeef.ZIndex(TLeefZIndex.BUILDING), unit.People.IsNeutral(), delegate() { return unit.UnitClientData.IsHighlighted; });

					leef.Link(view);
                }
            }
            else
            {
                // When ImageOrFX is not an image, its FXIdVer is loaded and run as a command on
                // the mobile instead of creating a sprite.
                mobile.LaunchCommand(
                    TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(UnitTemplateData.ImageOrFX.FXIdVer));
            }
        }
		#endregion
	}
}
