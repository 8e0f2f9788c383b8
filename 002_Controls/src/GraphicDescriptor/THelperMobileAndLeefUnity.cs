using Client.View;
using Common.ODX;
using Message.Ressource;
using Common.Unit;
using Common.Geom;

namespace GraphicDescriptor
{
	public class THelperMobileAndLeefUnity
	{
		public THelperMobileAndLeefUnity()
		{

		}

		/// <summary>
		/// This returns the innermost mobile, so the caller owns a child of the unit's unrotated
		/// mobile that carries the selection leef.
		/// </summary>
		public static TMobile CreateCircleSelection(TUnit unit, TView view)
		{
			// Create Mobile for selection
			TMobile mobileForSelection = (unit.UnitClientData.MobileUnitWithoutRotate(view) as TMobile).CreateSon(true, true);

			// Compensate scale for selection display
			TVector2D globalScale = mobileForSelection.MatrixLocalToWorld.ExtractScaleVector();
			// If either scale axis is below 1, the chain undoes the parent scale; for example a
			// scale of 0.5 gives an inverse of 2 on X and 1/(2*0.5)=1 on Y.
			if (globalScale.X < 1 || globalScale.Y < 1) //we have to compensate an anormaly large scale
			{
				// Add translate for splitting 50% up/50% down
				TMobile offsetTranslateMobile = mobileForSelection.CreateSon(false, true);
				// The half-unit shift on Y, applied before the halved inverse Y scale, centres the
				// mark so it sits half above and half below the unit's origin.
				offsetTranslateMobile.MatrixLocalToParent = TMatrix2D.CreateTranslate(new TVector2D(0, 0.5));
				// Add scale
				TMobile newMobileForSelection = offsetTranslateMobile.CreateSon(false, true);
				newMobileForSelection.MatrixLocalToParent = TMatrix2D.CreateScale(new TVector2D(1 / globalScale.X, 1 / (2 * globalScale.Y)));
				mobileForSelection = newMobileForSelection.CreateSon(false, true);
			}

			TLeefCommon leefSelectionCircle = new Canvas.TLeefSelectionWithSprite(mobileForSelection, THelperLeef.ZIndex(TLeefZIndex.SelectionCircle), 66, 65, 66);
			leefSelectionCircle.Link(view);
			return mobileForSelection;
		}


		public static TMobile CreateRectangleSelection(TUnit unit, TView view)
		{
			TMobile mobileForSelection = (unit.UnitClientData.MobileUnitWithoutRotate(view) as TMobile).CreateSon(true, true);
			TLeefCommon leefSelectionCircle = new Canvas.TLeefSelectionWithSprite(mobileForSelection, THelperLeef.ZIndex(TLeefZIndex.SelectionRectangle), 66, 65, 66);
			leefSelectionCircle.Link(view);
			return mobileForSelection;
		}

		public static void CreateShadow(TUnit unit, TView view, bool isStatic)
		{
			CreateShadow(unit, view, isStatic, 0, 0, TConst.GetSingleton().Image.Unit.Shadow);
		}

		/// <summary>
		/// A translateY or scale of 0 means "use the default", so an exact 0 can never be asked
		/// for.
		/// </summary>
		public static void CreateShadow(TUnit unit, TView view, bool isStatic, double translateY, double scale, int image)
		{
			// Defaults
			if (translateY == 0)
			{
				// Decal shadow
				translateY = 0.3;
			}
			if (scale == 0)
			{
				// Shadow is little smaller than unit
				scale = 0.7;
			}

			// Create Mobile
			TLeefZIndex zIndex = TLeefZIndex.UnitShadow;
			if (unit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.Footprint)
			{
				zIndex = TLeefZIndex.FootprintShadow;
			}
			TMobile shadowMobile = (unit.UnitClientData.MobileUnitWithoutRotate(view) as TMobile).CreateSon(true, true);

			// Compensate global scale
			TVector2D globalScale = shadowMobile.MatrixLocalToWorld.ExtractScaleVector();
			// With a scale of 0.5, the inserted son scales by 2, which brings the shadow back to
			// world size before translateY and scale apply.
			if (globalScale.X < 1 || globalScale.Y < 1) //we have to compensate an anormaly large scale
			{
				// Add scale
				TMobile newMobileForSelection = shadowMobile.CreateSon(false, true);
				newMobileForSelection.MatrixLocalToParent = TMatrix2D.CreateScale(new TVector2D(1 / globalScale.X, 1 / globalScale.Y));
				shadowMobile = newMobileForSelection.CreateSon(false, true);
			}

			// Set transform for shadow
			shadowMobile.MatrixLocalToParent = TMatrix2D.CreateTranslateScale(new TVector2D(0, translateY), scale);

			// A static shadow is baked into the map from its current world matrix; its mobile is
			// then killed because the baked leef does not need it.
			if (isStatic)
			{
				Canvas.TLeefFixedWithSpriteList.AddStaticLeef(unit.World, image, Message.Image.TMsgStructImage.LIMIT_PIXEL, view, zIndex, shadowMobile.MatrixLocalToWorld, false, false);
				shadowMobile.Kill();
			}
			else
			{
				// Create Leef dynamic
				TLeefCommon shadowLeef = new Canvas.TLeefCommonWithSprite(shadowMobile, image, Message.Image.TMsgStructImage.LIMIT_PIXEL, THelperLeef.ZIndex(zIndex), unit.People.IsNeutral() && unit.UnitType.IsAlwaysVisibleIfNeutral || unit.UnitType.IsAlwaysVisibleIfNotNeutral, null);
				shadowLeef.Link(view);
			}
		}

		public static TMobile CreateLifeBarLeef(TUnit unit, TView view)
		{
			// The offsets are in unit space: +0.5 Y for the life bar, while the level and
			// invulnerability signs sit at ±0.4 on opposite corners.
			return CreateUnitDecoratorLeef(unit, view, new TVector2D(0, 0.5), new Canvas.TLifeBar());
		}

		public static TMobile CreateLevelSignLeef(TUnit unit, TView view)
		{
			return CreateUnitDecoratorLeef(unit, view, new TVector2D(-0.4, -0.4), new Canvas.TLevelSign());
		}

		public static TMobile CreateInvulnerabilitySignLeef(TUnit unit, bool isEditMode, TView view)
		{
			return CreateUnitDecoratorLeef(unit, view, new TVector2D(0.4, -0.4), new Canvas.TInvulnerabilitySign());
		}

		/// <summary>
		/// Create Mobile and Leef for the decorator to handle
		/// </summary>
		/// <param name="unit"></param>
		/// <param name="view"></param>
		/// <param name="relativeOffset"></param>
		/// <param name="unitDecorator"></param>
		/// <returns></returns>
		public static TMobile CreateUnitDecoratorLeef(TUnit unit, TView view, TVector2D relativeOffset, Canvas.IUnitDecorator unitDecorator)
		{
			// Create Mobile for the decorator
			TMobile mobileForUnitDecorator = (unit.UnitClientData.MobileUnitWithoutRotate(view) as TMobile).CreateSon(true, true);

			// Compensate global scale
			TVector2D globalScale = mobileForUnitDecorator.MatrixLocalToWorld.ExtractScaleVector();
			// The same inverse scale as for shadows keeps decorators at a steady size on units
			// with a scale below 1.
			if (globalScale.X < 1 || globalScale.Y < 1) //we have to compensate an anormaly large scale
			{
				// Add scale
				TMobile newMobileForSelection = mobileForUnitDecorator.CreateSon(false, true);
				newMobileForSelection.MatrixLocalToParent = TMatrix2D.CreateScale(new TVector2D(1 / globalScale.X, 1 / globalScale.Y));
				mobileForUnitDecorator = newMobileForSelection.CreateSon(true, true);
			}

			// Translate by the relative offset of the decorator
			mobileForUnitDecorator.MatrixLocalToParent = TMatrix2D.CreateTranslate(relativeOffset);

			// Create leef for the decorator
			TLeefCommon leefUnitDecorator = new Canvas.TLeefUnitDecorator(mobileForUnitDecorator, unitDecorator, TLeefZIndex.LifeBar);
			leefUnitDecorator.Link(view);

			return mobileForUnitDecorator;
		}
	}
}
