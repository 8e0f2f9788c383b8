/*
 * Lets a unit decorator, such as a level sign or life bar, act as a canvas leaf. Each Render lets
 * the base class compute the projected position and size. It then passes the unit, those values
 * and the z-index to OnDecorate, and the decorator places its own sprites. The element setters are
 * left empty for that reason. Remove runs the base cleanup first and then destroys the decorator's
 * sprites.
 */
using System.Collections.Generic;
using Client.View;
using Common;
using Common.Geom;
using Common.Generic;
using Common.Unit;
using UnityEngine;
using Loader;

namespace Canvas
{
	public class TLeefUnitDecorator : TLeefCommonWithElementStd<IUnitDecorator>
	{
		public TLeefUnitDecorator(TMobile mobile, IUnitDecorator unitDecorator, TLeefZIndex leefZIndex)
			: base(mobile, unitDecorator, THelperLeef.ZIndex(leefZIndex))
		{
		}
		public override void Remove()
		{
			base.Remove();
			FrameworkElement.Destroy();
		}
		public override bool IsVisibleForPlayer()
		{
			return CommonIsVisibleForPlayer();
		}
		public override bool IsVolatile
		{
			get { return true; }
		}
		protected override bool AdjustSizeWithMatrix()
		{
			return false;
		}
		public override void Render()
		{
			base.Render();
			FrameworkElement.OnDecorate(Mobile.Unit, PositionProjected, SizeProjected, ZIndex);
		}
		public override void SetElementCenter(object frameworkElement, TVector2D_F positionProjected, TVector2D_F sizeProjected)
		{
			//nothing
		}
		public override void SetElementRotate(object frameworkElement, float angle, bool horizontalSymetry, bool verticalSymetry, TVector2D_F sizeProjected)
		{
			//nothing
		}
		public override void SetElementSize(object frameworkElement, TVector2D_F sizeProjected)
		{
			//nothing
		}
		public override void SetElementZIndex(object frameworkElement, int zIndex)
		{
			//nothing
		}
	}
}
