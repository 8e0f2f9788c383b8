/*
 * Displays a fog-of-war image held in a TImagePixelBuffer through a sprite leaf. The constructor
 * creates a material with no texture. On each Render where the buffer reports itself dirty, the
 * buffer is rerendered, its Unity texture goes onto that material, and the material is given to
 * the sprite element. Remove destroys the material after the base cleanup.
 */
using System;
using System.Collections.Generic;
using Client.View;
using Common.Geom;
using UnityEngine;
using Client.Rendering;
using Common.RealTime;
using Common.Base;
using Common.Unit;

namespace Canvas
{
	public class TLeefFogOfWarUnity : TLeefCommonWithSprite
	{
		#region Members
		private TImagePixelBuffer m_ImagePixelBuffer;
		private Material m_Material;
		#endregion

		#region Constructor
		public TLeefFogOfWarUnity(TMobile mobile, int zIndex, TImagePixelBuffer imagePixelBuffer)
			: base(mobile, zIndex, false)
		{
			m_ImagePixelBuffer = imagePixelBuffer;

			m_Material = THelperUnity.CreateMaterial(null, 1, EShaderType.Background);
		}
		#endregion

		/// <summary>
		/// The same material instance that Render updates, so holders of it see each new texture.
		/// </summary>
		public Material FOWMaterial
		{
			get
			{
				return m_Material;
			}
		}

		#region Method
		override public Boolean IsVisibleForPlayer()
		{
			return true;
		}

		override public bool IsVolatile
		{
			get
			{
				return true;
			}
		}

		public override void Remove()
		{
			base.Remove();
			UnityEngine.Object.Destroy(m_Material);
		}

		public override void Render()
		{
			base.Render();

			if (m_ImagePixelBuffer.IsDirty)
			{
				// The TPerf start and stop calls use the same label and bracket only the dirty
				// path.
				TPerf.Start("FogOfWar Render");
				m_ImagePixelBuffer.Render((TString)"FogOfWar Render");
				Texture2D texture2D = (m_ImagePixelBuffer.BitmapCommon as TBitmapUnity).Texture2D;

				m_Material.mainTexture = texture2D;

				FrameworkElement.Material = m_Material;

				TPerf.Stop("FogOfWar Render");
			}
		}

		#endregion
	}
}
