/*
 * Places a unit's sticker image on the map as a fixed leef after the base descriptor has built its
 * mobile list, with the draw layer picked from the template's ZIndex.
 */
using Common.Base;
using Common.ODX;
using Common.Unit;
using Common.Geom;
using UnitTemplate.UnitType;
using Client.View;
using Message.Image;

namespace GraphicDescriptor
{
	public class TGraphicDescriptorSticker : Player.UnitType.TGraphicDescriptorWithType<TUnitTemplateDataSticker>
	{
		public TGraphicDescriptorSticker()
		{
		}

		public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
		{
			base.CreateMobileListForMap(unit, isEditMode, view);

			TLeefZIndex sticker;
			// ZIndex 1 to 4 select StickerLow, StickerMedium, StickerHigh and StickerUI. Any other
			// value, such as 0 or 5, falls back to the plain Sticker layer.
			if (this.UnitTemplateData.ZIndex == 1)
			{
				sticker = TLeefZIndex.StickerLow;
			}
			else if (this.UnitTemplateData.ZIndex == 2)
			{
				sticker = TLeefZIndex.StickerMedium;
			}
			else if (this.UnitTemplateData.ZIndex == 3)
			{
				sticker = TLeefZIndex.StickerHigh;
			}
			else if (this.UnitTemplateData.ZIndex == 4)
			{
				sticker = TLeefZIndex.StickerUI;
			}
			else
			{
				sticker = TLeefZIndex.Sticker;
			}

			// The leef gets the world matrix of the unit's mobile for this view and the unit's
			// symmetry flags as they are when this method runs.
			Canvas.TLeefFixedWithSpriteList.AddStaticLeef(unit.World, this.UnitTemplateData.Image, TMsgStructImage.LIMIT_PIXEL, view, sticker, ((Common.Geom.TMobile)unit.UnitClientData.MobileUnit(view)).MatrixLocalToWorld, unit.HorizontalSymetry, unit.VerticalSymetry);
		}
	}
}
