/*
 * Draws a fixed 20 by 20 badge for a unit's level. OnDecorate maps levels 1, 2 and 3 to an image
 * id and any other level to 0. It shows the sprite only when the badge is switched on through
 * IsVisible and an image id exists, and it fetches the texture through the image loader on every
 * call. IsVisible and OnDecorate share m_IdImageVer, so toggling visibility uses the id from the
 * last OnDecorate.
 */
using System;
using Common.Geom;
using Common.Unit;
using Common;
using Common.Helper;
using Client.View;
using UnityEngine;
using Common.Generic;
using Message.Ressource;
using Loader;

namespace Canvas
{
	public class TLevelSign : TSuper, IUnitySprite, IUnitDecorator
	{
		TUnitySprite m_UnitySprite;
		bool m_IsInvulnerable;
		DateTime m_DateLastCalculateVisionArea;
		bool m_Show;
		int m_IdImageVer;

		public TLevelSign()
		{
			m_UnitySprite = new TUnitySprite();
			m_Show = false;
			m_IdImageVer = 0;
		}
		public void Destroy()
		{
			m_UnitySprite.Destroy();
		}
		public void OnDecorate(TUnit unit, TVector2D_F positionProjected, TVector2D_F sizeProjected, int zIndex)
		{
			int level = THelperLevel.GetLevel(unit);

			switch (level)
			{
				case 1:
					m_IdImageVer = TConst.GetSingleton().Image.Unit.Level1;
					break;
				case 2:
					m_IdImageVer = TConst.GetSingleton().Image.Unit.Level2;
					break;
				case 3:
					m_IdImageVer = TConst.GetSingleton().Image.Unit.Level3;
					break;
				default:
					m_IdImageVer = 0;
					break;
			}

			// An id of 0 means this level has no badge, so the sprite stays hidden even while the
			// badge is switched on.
			bool isVisibleNew = m_Show && m_IdImageVer > 0;
			m_UnitySprite.IsVisible = isVisibleNew;
			if (isVisibleNew)
			{
				bool created = false;
				// The created flag is not used; a null getter leaves the sprite's previous texture
				// in place.
				var loader = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(m_IdImageVer, Message.Image.TMsgStructImage.LIMIT_PIXEL, out created);

				if (loader != null)
				{
					loader.ApplyTexture2D(m_UnitySprite);
				}

				m_UnitySprite.Position2D = positionProjected;
				m_UnitySprite.ZIndex = zIndex;
				m_UnitySprite.Width = 20;
				m_UnitySprite.Height = 20;
			}
		}
		public bool IsVisible
		{
			get
			{
				return m_Show;
			}
			set
			{
				m_Show = value;
				m_UnitySprite.IsVisible = m_Show && m_IdImageVer > 0;
			}
		}
	}
}
