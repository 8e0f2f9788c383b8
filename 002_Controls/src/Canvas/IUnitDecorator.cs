using UnityEngine;
using Common.Geom;

namespace Canvas
{
	/// <summary>
	/// Unit decorator.
	/// </summary>
	public interface IUnitDecorator : IUnitySprite
	{
		/// <summary>
		/// Raises the decorate event.
		/// </summary>
		/// <param name="positionProjected">Position projected.</param>
		/// <param name="sizeProjected">Bounds projected.</param>
		/// <param name="zIndex">Z index.</param>
		void OnDecorate(Common.Unit.TUnit unit, TVector2D_F positionProjected, TVector2D_F sizeProjected, int zIndex);
		
		/// <summary>
		/// Destroy this instance.
		/// </summary>
		void Destroy();
	}
}
