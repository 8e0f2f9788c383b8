/*
 * Draws a particle system into a Unity texture sized to the on-screen part of the particles, and
 * shows it through one TUnitySprite. Project stores the float projection matrix that Render later
 * uses, so Project must run before Render. Each Render clips the particle box to the view plus a
 * 100-pixel margin. It sizes a power-of-two texture from that pixel extent divided by the pixel
 * granularity, draws the particles into it and places the sprite. When the box is empty or too
 * large, the texture goes back to a static cache shared by all instances and the sprite is hidden;
 * later requests of a similar size reuse cached textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.View;
using Common.Geom;
using UnityEngine;
using Client.Particle;
using Common.Base;
using Common.Generic;

namespace Canvas
{
	public class TLeefParticleUnity : TLeefCommonWithElementStd<TUnitySprite>, ILeefParticle
	{
		#region Members
		private TParticleSystem m_ParticleSystem;
		private TMatrix2D_F m_ProjectionMatrix;

		private Texture2D m_Texture2D;
		private Material m_Material;
		private TBitmapUnity m_BitmapUnity;
		private readonly int m_PixelGranularity;
		#endregion

		#region Constructor
		public TLeefParticleUnity(TMobile mobile, int zIndex, int pixelGranularity)
			: base(mobile, new TUnitySprite(), zIndex)
		{
			FrameworkElement.ZIndex = zIndex;
			FrameworkElement.VerticalSymetry = true;
			m_PixelGranularity = pixelGranularity;
			// The system's granularity is PixelGranularity + ParticleLevel - 1: with the default
			// level 1 it equals pixelGranularity, and level 2 adds one. ParticleLevel is static
			// and read only here.
			m_ParticleSystem = new TParticleSystem(PixelGranularity + (ParticleLevel - 1));
		}
		#endregion

		public static int ParticleLevel = 1;
		public TParticleSystem ParticleSystem
		{
			get
			{
				return m_ParticleSystem;
			}
		}

		#region ILeefParticle Members
		public IParticleSystem IParticleSystem
		{
			get
			{
				return m_ParticleSystem;
			}
		}

		public int PixelGranularity
		{
			get
			{
				return m_PixelGranularity;
			}
		}
		#endregion

		#region Method

		public override void VirtualRecalcBoundingBox()
		{
			TBoundingBox2D box = m_ParticleSystem.BoundingBox;
			if (box.IsNull())
			{
				// With no particles, the box is built at the mobile's world position with size
				// argument 2; otherwise the particle box is grown by 2.
				m_BoundingBox = new TBoundingBox2D(Mobile.MatrixLocalToWorld.Multiply(TVector2D.Zero), 2);
			}
			else
			{
				m_BoundingBox = box.Grow(2);
			}
		}

		override public Boolean IsVisibleForPlayer()
		{
			if (Mobile.Killed == true)
			{   // On laisse en visible, pour que la particule disparaisse naturellement
				return true;
			}
			return CommonIsVisibleForPlayer();
		}

        public override void OnAddToVisualTree()
        {
            base.OnAddToVisualTree();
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
			FrameworkElement.Destroy();

			if (m_Texture2D != null)
			{
				ReleaseTexture2DToCache(m_Texture2D);
				m_Texture2D = null;
			}

			if (m_Material != null)
			{
				UnityEngine.Object.Destroy(m_Material);
			}

		}

		public override void Project(TMatrix2D projectionMatrix, TMatrix2D_F projectionMatrixF)
		{
			m_ProjectionMatrix = projectionMatrixF;
		}

		/// <summary>
		/// Static pool shared by all instances and guarded by locking on itself; textures put here
		/// are kept for reuse and not destroyed.
		/// </summary>
		private static TList<Texture2D> m_Cache = new TList<Texture2D>();
		private void ReleaseTexture2DToCache(Texture2D texture2D)
		{
			lock (m_Cache)
			{
				m_Cache.Add(texture2D);
			}
		}
		/// <summary>
		/// Takes the first cached texture at least the wanted size but under twice it on each side,
		/// and removes it from the pool; a request for 64x32 accepts 64x32 or 127x63 but not
		/// 128x32. With no match, a new texture is created.
		/// </summary>
		private Texture2D CreateOrGetTexture2DFromCache(int wantedWidth, int wantedHeight)
		{
			lock (m_Cache)
			{
				foreach (Texture2D texture2D in m_Cache)
				{
					if (texture2D.width >= wantedWidth && texture2D.height >= wantedHeight && texture2D.width < wantedWidth * 2 && texture2D.height < wantedHeight * 2)
					{
						m_Cache.Remove(texture2D);
						return texture2D;
					}
				}

				Texture2D usedTexture2D = THelperUnity.CreateTexture(wantedWidth, wantedHeight);

				return usedTexture2D;
			}
		}

		public override void Render()
		{
			/*** Warning : Must not allocate any memory ***/
			TBoundingBox2D_F box = m_ParticleSystem.BoundingBox;
			// An empty box or one with a zero-length side draws nothing and hides the sprite.
			if (!box.IsNull() && box.MinLength() > 0)
			{
				int margin = 100;

				// The inverse projection maps the screen corner (-100,-100) into world space, and
				// the result is clamped to the particle box so only visible particles plus the
				// margin are drawn.
				TVector2D_F minView = m_ProjectionMatrix.Inverse().Multiply(new TVector2D_F(-margin, -margin));
				if (minView.X < box.Min.X)
				{
					minView.X = box.Min.X;
				}
				if (minView.Y < box.Min.Y)
				{
					minView.Y = box.Min.Y;
				}

				TVector2D_F maxView = m_ProjectionMatrix.Inverse().Multiply(new TVector2D_F(View.PixelWidth + margin, View.PixelHeight + margin));

				if (maxView.X > box.Max.X)
				{
					maxView.X = box.Max.X;
				}
				if (maxView.Y > box.Max.Y)
				{
					maxView.Y = box.Max.Y;
				}

				box = new TBoundingBox2D_F(minView, maxView);

				TVector2D_F minPixel = m_ProjectionMatrix.Multiply(box.Min);
				TVector2D_F maxPixel = m_ProjectionMatrix.Multiply(box.Max);

				float top = minPixel.Y;
				float left = minPixel.X;
				float width = (float)Math.Ceiling(maxPixel.X - minPixel.X);
				float height = (float)Math.Ceiling(maxPixel.Y - minPixel.Y);
				// World-to-pixel scale along X; for example a box 50 world units wide spanning 300
				// pixels gives 6.
				float ratioProjection = width / (box.Max.X - box.Min.X);

				int particleGranularity = m_ParticleSystem.PixelGranularity;

				// One texel covers particleGranularity screen pixels; 300 pixels at granularity 2
				// gives 150 texels, and a zero result is raised to 1.
				int pixelWidth = Convert.ToInt32(width) / particleGranularity;
				int pixelHeight = Convert.ToInt32(height) / particleGranularity;

				if (pixelWidth == 0)
				{
					pixelWidth = 1;
				}
				if (pixelHeight == 0)
				{
					pixelHeight = 1;
				}

				// Drawing happens only when the clipped box is not inverted and needs at most 512
				// texels on each side; otherwise the texture is released and the sprite hidden.
				if (minView.X <= maxView.X && minView.Y <= maxView.Y && pixelHeight <= 512 && pixelWidth <= 512
					)
				{
					// Rounds up to a power of two, for example 150 becomes 256.
					int newWidth = 1;
					while (newWidth < pixelWidth)
						newWidth *= 2;

					int newHeight = 1;
					while (newHeight < pixelHeight)
						newHeight *= 2;

					// The current texture is kept while it holds the needed texels and is not
					// larger than twice the rounded size; otherwise it is swapped for a cached or
					// new one.
					if (m_Texture2D == null || m_Texture2D.height < pixelHeight || m_Texture2D.width < pixelWidth || m_Texture2D.height > newHeight * 2 || m_Texture2D.width > newWidth * 2)
					{
						// Delete texture
						if (m_Texture2D != null)
						{
							ReleaseTexture2DToCache(m_Texture2D);
						}


						m_Texture2D = CreateOrGetTexture2DFromCache(newWidth, newHeight);

						// A new texture needs a new bitmap wrapper, cleared to transparent, and a
						// new material that replaces the old one.
						m_BitmapUnity = new TBitmapUnity(m_Texture2D, false, true);

						m_BitmapUnity.Clear(TColor.Transparent);

						if (m_Material != null)
						{
							UnityEngine.Object.Destroy(m_Material);
						}
						m_Material = THelperUnity.CreateMaterial(m_Texture2D, 1, EShaderType.FX);
					}

					// Scales the displayed size so the texels in use cover the clipped area: width
					// 300 with a 256-wide texture and 150 used texels gives 512 pixels, of which
					// the used 150 texels fill 300.
					width = (width * m_Texture2D.width) / pixelWidth;
					height = (height * m_Texture2D.height) / pixelHeight;

					// Il a fallu tout redessiner
					if (width != FrameworkElement.Width)
					{
						FrameworkElement.Width = width;
					}
					if (height != FrameworkElement.Height)
					{
						FrameworkElement.Height = height;
					}

					// Position2D is the sprite centre, so half the scaled size is added to the
					// top-left pixel.
					TVector2D_F position2D = new TVector2D_F(left + 0.5f * width, top + 0.5f * height);
					FrameworkElement.Position2D = position2D;

					// La matrice de m_BitmapUnity (mesure en pixel) vers world
					TMatrix2D_F matrix = TMatrix2D_F.CreateWorldToLocal(
								box.Min,
								new TVector2D_F(1, 0),
								particleGranularity / ratioProjection);

					/*** Draw particulars ***/
					m_ParticleSystem.Draw(m_BitmapUnity, matrix);
					
					// The material is assigned only while bit 2 of TLeef.MASK is clear; drawing
					// into the bitmap happens either way.
					if ((TLeef.MASK & 2) == 0)
					{
						FrameworkElement.Material = m_Material;
					}
					FrameworkElement.IsVisible = true;
				}
				else
				{
					if (m_Texture2D != null)
					{
						ReleaseTexture2DToCache(m_Texture2D);
						m_Texture2D = null;
					}
					FrameworkElement.IsVisible = false;
				}
			}
			else
			{
				if (m_Texture2D != null)
				{
					ReleaseTexture2DToCache(m_Texture2D);
					m_Texture2D = null;
				}

				FrameworkElement.IsVisible = false;
			}

		}

		/// <summary>
		/// Render sets the element's size, position and visibility itself; these base hooks are
		/// left empty.
		/// </summary>
		public override void SetElementCenter(object frameworkElement, TVector2D_F positionProjected, TVector2D_F sizeProjected)
		{
		}

		public override void SetElementRotate(object frameworkElement, float angle, bool horizontalSymetry, bool verticalSymetry, TVector2D_F sizeProjected)
		{
		}

		public override void SetElementSize(object frameworkElement, TVector2D_F sizeProjected)
		{
		}

		public override void SetElementZIndex(object frameworkElement, int zIndex)
		{
		}
		#endregion
	}
}
