/*
 * Builds and updates the Unity sprites that draw game objects ("mobiles") on the canvas.
 * TLeefCommonWithSprite shows an image or an animation frame on a TUnitySprite. When the image
 * loader has no texture yet, the leef registers itself in the scene's OnUpdateList, and OnUpdate
 * retries until the texture arrives. TLeefBackgroundCalculated renders the scene once through a
 * temporary camera into a pooled 256x256 texture and returns that texture to a static pool when
 * removed. TLeefFactoryUnity creates these leefs, the animation getters and computers typed on
 * IApplyTexture2D, links the leefs to the view and queues GUI icons.
 */
using System;
using UnityEngine;
using Common.Geom;
using Client.View;
using Client.Bitmap;
using Client.Loader;
using Message.Ressource;
using Message.Image;
using Common.Generic;
using Player;
using Client.CommandRendering;
using InGameGUI;
using Loader;
using Client.Particle;

namespace Canvas
{
	/// <summary>
	/// A leef whose texture is a snapshot of what a camera sees around its bounding box, taken on
	/// the first Render after it gets no texture. Its ILeefCanvasCache members do no caching of
	/// other leefs.
	/// </summary>
	public class TLeefBackgroundCalculated : TLeefCommonWithSprite, ILeefCanvasCache
	{
		/// <summary>
		/// Shared by every instance and two pixels larger than the 256x256 copy, so that a
		/// one-pixel border can be dropped on each side when reading back.
		/// </summary>
		static RenderTexture m_RenderTexture = new RenderTexture(256+2, 256+2, 0);
        private Texture2D m_Texture;
        /// <summary>
        /// Pool of released 256x256 textures. Remove and OnRemoveFromVisualTree push into it, and
        /// Render pops from it before allocating a new one. Both removal paths clear m_Texture
        /// after pushing, so a texture is pooled once even if both run.
        /// </summary>
        static TList<Texture2D> m_Cache = new TList<Texture2D>(); 

		public TLeefBackgroundCalculated(TMobile mobile, int zIndex) : base(mobile, zIndex, false) {}

        public override bool IsVisibleForPlayer()
        {
            return true;
        }

        public override bool IsVolatile
        {
            get { return false; }
        }

		public override void Remove()
		{
			base.Remove();
            if (m_Texture != null)
            {
                m_Cache.Add(m_Texture);
                m_Texture = null;
            }
		}

		public override void OnRemoveFromVisualTree()
		{
			base.OnRemoveFromVisualTree();
            if (m_Texture != null)
            {
                m_Cache.Add(m_Texture);
                m_Texture = null;
            }
		}

        public override void Render()
        {
			base.Render();
            // A null texture means no snapshot has been taken yet, or the texture went back to the
            // pool. So the costly camera render runs once per lifetime on the visual tree.
            if (m_Texture == null)
            {
                TVector2D_F center = BoundingBox.Center;

				GameObject UGO = new GameObject("TempCamera");
				IncHeapCounter(UGO);
				Camera currentCamera = UGO.AddComponent<Camera>();
				UGO.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.DontSave | HideFlags.NotEditable;
				currentCamera.targetTexture = m_RenderTexture;
                UGO.transform.position = new Vector3(center.X, center.Y, TLeefFixedWithSpriteList.DELTA_Z+12);
                // Turning 180 degrees about X makes the camera face the other way along Z, with
                // its up axis flipped.
                UGO.transform.Rotate(180f, 0f, 0f);
				UGO.transform.localScale = new Vector3(1f, 1f, 1f);

				currentCamera.farClipPlane = 100f;
				currentCamera.nearClipPlane = 0.3f;
                // Orthographic size is half the visible height in world units. 129 is half of the
                // 258-pixel render texture, so dividing by the view scale makes one texture pixel
                // match one screen pixel at the current zoom. For example, at scale 2 the
                // half-height is 64.5 units.
                currentCamera.orthographicSize = 129f / (float)View.Scale;
				currentCamera.isOrthoGraphic = true;
				currentCamera.backgroundColor = Color.black;
				currentCamera.Render();
				// ReadPixels reads from the active render texture, so this must be set before the
				// copy below and reset to null at the end.
				RenderTexture.active = m_RenderTexture;

                if (m_Cache.Count == 0)
                    m_Texture = THelperUnity.CreateTextureNoFiltering(256, 256);        // 256 is fixed for caching (ad-hoc shader)
                else
                    m_Texture = m_Cache.RemoveLastAndReturnIt();
                // The copy starts at (1,1) and is 256 pixels wide and high, which keeps only the
                // inner part of the 258x258 render and drops its border row and column.
                m_Texture.ReadPixels(new Rect(1, 1, 256, 256), 0, 0);
                m_Texture.Apply(false, false);

				GameObject.Destroy(UGO);
				// Balances the IncHeapCounter call made when the temporary camera object was
				// created.
				DecHeapCounter(typeof(GameObject));

                
                Material mat = THelperUnity.CreateMaterial(null, 1f, EShaderType.Background);
                mat.mainTexture = m_Texture;
                FrameworkElement.Material = mat;
				GameObject.Destroy(mat);

                RenderTexture.active = null;
			}
		}

        #region ILeefCanvasCache

        public void AddToCache(TLeefCommon leef) { }

        public bool DebugCache
		{
			get { return false; }
			set {}
		}

        TMobile ILeefCanvasCache.Mobile
		{
			get { return Mobile; }
		}

        void ILeefCanvasCache.Link(TView tView)
        {
            base.Link(tView);
        }

		public bool OnlyOnce()
		{
			return true;
		}

        public void ProjectAndRenderLeefInCache(TLeefCommon leef) { }

        public void RemoveFromCache(TLeefCommon leef) {}
		#endregion
    }

	/// <summary>
	/// A leef drawn with one TUnitySprite. It shows either an image loaded by id with a pixel
	/// limit, or a frame from an animation computer. Opacity and the highlight state are applied
	/// lazily in Render.
	/// </summary>
	public class TLeefCommonWithSprite : TLeefCommonWithElementStd<TUnitySprite>, IOnUpdate
    {

        public TLeefCommonWithSprite(TMobile mobile, int idImageVer, int limitPixel, int zIndex, bool isAlwaysVisible, Func<bool> funcIsHighlightedOrNull) : base(mobile, new TUnitySprite(), zIndex)
        {
            m_FuncIsHighlightedOrNull = funcIsHighlightedOrNull;
            FrameworkElement.ZIndex = zIndex;
            m_IdImageVer = idImageVer;
            m_AnimationImageList = new TList<int>();
            Opacity = 1;
            m_LimitPixel = limitPixel;
            m_IsAlwaysVisible = isAlwaysVisible;

            // This call only primes the loader so that loading starts early. Its getter and
            // readiness flag are ignored, and the image is applied later by OnAddToVisualTree or a
            // retry.
            if (m_IdImageVer > 0)
            {
                bool dummy;
                TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(m_IdImageVer, m_LimitPixel, out dummy);
            }
        }

        public TLeefCommonWithSprite(TMobile mobile, int zIndex, bool doNotRotate) : base(mobile, new TUnitySprite(), zIndex)
        {
            FrameworkElement.ZIndex = zIndex;
            m_IdImageVer = 0;
            m_AnimationImageList = new TList<int>();
            Opacity = 1;
            m_LimitPixel = TMsgStructImage.LIMIT_PIXEL;
            m_IsAlwaysVisible = false;
            m_DoNotRotate = doNotRotate;
        }

        /// <summary>
        /// Static map from an animation's image-list cache key to the time it was last touched. It
        /// is shared by all sprite leefs.
        /// </summary>
        static TDictionary<int,DateTime> m_DicoLast = new TDictionary<int, DateTime>();

        private bool m_DoNotRotate;
        public override bool DoNotRotate
        {
            get
            {
                return m_DoNotRotate;
            }
        }

        /// <summary>
        /// Rotation through the matrix is used unless the leef was built with doNotRotate.
        /// </summary>
        protected override bool RotateWithMatrix()
        {
            return !m_DoNotRotate;
        }

        public override void Remove()
        {
			base.Remove();
            FrameworkElement.Destroy();
		}

        /// <summary>
        /// The element is always this leef's own TUnitySprite, so the casts in these setters turn
        /// the object parameter back into it.
        /// </summary>
        override public void SetElementCenter(object frameworkElement, TVector2D_F positionProjected, TVector2D_F sizeProjected)
        {
			var tUnitySprite = frameworkElement as TUnitySprite;

			tUnitySprite.Position2D = positionProjected;
        }

        override public void SetElementRotate(object frameworkElement, float angle, bool horizontalSymetry, bool verticalSymetry, TVector2D_F sizeProjected)
        {
			var tUnitySprite = frameworkElement as TUnitySprite;

			tUnitySprite.Angle = angle;
			tUnitySprite.HorizontalSymetry = horizontalSymetry;
			tUnitySprite.VerticalSymetry = verticalSymetry;
        }

        override public void SetElementSize(object frameworkElement, TVector2D_F sizeProjected)
        {
			var tUnitySprite = frameworkElement as TUnitySprite;
			tUnitySprite.Scale = sizeProjected;
		}

        override public void SetElementZIndex(object frameworkElement, int zIndex)
        {
			var tUnitySprite = frameworkElement as TUnitySprite;
			tUnitySprite.ZIndex = zIndex;
		}

        int m_IdImageVer;
        int m_LimitPixel;

        public double Opacity;
		/// <summary>
		/// Starts at 0 while Opacity starts at 1, so the first Render always pushes the opacity and
		/// picks the image.
		/// </summary>
		double m_LastRenderedOpacity;
        bool m_LastIsHighlighted;
        Func<bool> m_FuncIsHighlightedOrNull;

		/// <summary>
		/// Work after base.Render only happens when opacity or the highlight state changed since
		/// the last render. Otherwise a frame costs one call to the highlight function.
		/// </summary>
		public override void Render()
        {
            base.Render();
            bool isHighlialted = false;
            if (m_FuncIsHighlightedOrNull != null)
                isHighlialted = m_FuncIsHighlightedOrNull();
			if (m_LastRenderedOpacity != Opacity || m_LastIsHighlighted != isHighlialted)
            {
                FrameworkElement.Opacity = Opacity;
				m_LastRenderedOpacity = Opacity;
                m_LastIsHighlighted = isHighlialted;
                // The image is only re-picked when a highlight function exists. Leefs without one
                // just get the new opacity.
                if (m_FuncIsHighlightedOrNull != null)
                {
                    double MIE_scale = Mobile.MatrixLocalToWorld.ExtractScale();
                    if (MIE_scale > 0 && isHighlialted)
                    {
                        // The halo thickness shrinks as the mobile's world scale grows, so it
                        // stays roughly the same on screen. Scale 0.5 gives 50, and scale 2 gives
                        // 12 because 12.5 is truncated. A scale of 0 or less falls back to the
                        // plain image and so avoids dividing by zero.
                        TColorTransform colorTransform = new TColorTransformHalo(TColor.Orange, (int)(25 / MIE_scale), false);
                        SetImage(m_IdImageVer, m_LimitPixel, colorTransform, TColor.Black);
                    }
                    else
                        SetImage(m_IdImageVer, m_LimitPixel);
                }
            }

		}

        bool m_IsAlwaysVisible;

		public override bool IsVisibleForPlayer()
		{
            if (m_IsAlwaysVisible)
                return true;
            else
			    return CommonIsVisibleForPlayer();
		}

        public override bool IsVolatile
        {
            // Volatile unless the leef is always visible and has no highlight function. Either
            // visibility checks or highlight changes can alter its rendering.
            get { return (!m_IsAlwaysVisible || m_FuncIsHighlightedOrNull != null); }
        }

        public override void OnAddToVisualTree()
        {
            base.OnAddToVisualTree();
            Update();
        }

        /// <summary>
        /// Applies the current image if the loader already has it. Otherwise it registers for
        /// OnUpdate retries. An id of 0 or a non-positive pixel limit means there is no image to
        /// load.
        /// </summary>
        private void Update()
        {
            if (m_IdImageVer != 0 && m_LimitPixel > 0)
            {
                bool ready;
                IApplyTexture2D applyTexture2D = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(m_IdImageVer, m_LimitPixel, out ready);

                if (applyTexture2D == null)
                {
                    TScene.CurrentScene.OnUpdateList.Add_IFN(this);
                }
                else
                {
                    applyTexture2D.ApplyTexture2D(FrameworkElement);
                }

            }
        }

        public override void SetAnimation3D(string unity3DAnimationKey)
        {
            FrameworkElement.SetAnimation3D(unity3DAnimationKey);
        }
        
        public override void SetImageFromAnimationKey(TSuper animationComputer, DateTime now, TColorTransform colorTransform, TColor color, int granularity, double opacity, out double waitingTimeInSeconds)
        {
            SetImageFromAnimationKey(animationComputer, now, PositionProjected, new TVector2D(1,0),colorTransform, color, granularity, opacity, out waitingTimeInSeconds);
        }

        public override void SetImageFromAnimationKey(TSuper animationComputer, DateTime now, TVector2D position2D, TVector2D orientation2D, TColorTransform colorTransform, TColor color, int granularity, double opacity, out double waitingTimeInSeconds)
        {
            // The opacity is only stored here. Render detects the change and pushes it to the
            // sprite.
            if (Opacity != opacity)
            {
                Opacity = opacity;
            }
            TAnimationComputer animation = animationComputer as TAnimationComputer;
            int unused = animation.RetrieveImageListCacheKey(orientation2D);
			{
				DateTime last;
				// The timestamp for this cache key is written when the key is new or was last
				// stamped more than 30 seconds ago. So it is refreshed at most every 30 seconds
				// per key.
				if (!m_DicoLast.TryGetValue(unused, out last) || last < DateTime.UtcNow.AddSeconds(-30))
					m_DicoLast[unused] = DateTime.UtcNow;
			}

			// Time-driven computers are handled first. Any other computer is treated as a
			// move-driven one. Both report through waitingTimeInSeconds how long the frame stays
			// valid.
			if (animationComputer is TAnimationComputerTime<IApplyTexture2D>)
            {
                IApplyTexture2D bitmapImage = (animationComputer as TAnimationComputerTime<IApplyTexture2D>).GetBitmapImage(now, position2D, orientation2D, colorTransform, color, granularity, out waitingTimeInSeconds);
                // The frame is not loaded yet. The sprite keeps its previous texture, and OnUpdate
                // retries with m_IdImageVer rather than this animation frame.
                if (bitmapImage == null)
                {
                    TScene.CurrentScene.OnUpdateList.Add_IFN(this);
                }
                else
                {
                    bitmapImage.ApplyTexture2D(FrameworkElement);
                }
            }
            else
            {
                IApplyTexture2D bitmapImage = (animationComputer as TAnimationComputerMove<IApplyTexture2D>).GetBitmapImage(now, position2D, orientation2D, colorTransform, color, granularity, out waitingTimeInSeconds);
                if (bitmapImage == null)
                {
                    TScene.CurrentScene.OnUpdateList.Add_IFN(this);
                }
                else
                {
                    bitmapImage.ApplyTexture2D(FrameworkElement);
                }
            }
        }

        TList<int> m_AnimationImageList;

        public override void SetOpacity(double opacity)
		{
            if (Opacity != opacity)
            {
                Opacity = opacity;
            }
        }

        public void SetImage(IApplyTexture2D applyTexture2D)
        {
            applyTexture2D.ApplyTexture2D(FrameworkElement);
		}

        public void SetImage(int imageId)
        {
            SetImage(imageId, TMsgStructImage.LIMIT_PIXEL);
        }

        public void SetImage(int imageId, int limitPixel)
		{ 
            // An id of 0 is mapped to the transparent image, so the sprite is cleared instead of
            // keeping a stale texture.
            if (imageId == 0)
                imageId = TImageConst.Transparent;

            // The id and pixel limit are stored so that OnUpdate retries this same image if it is
            // not ready yet.
            m_IdImageVer = imageId;
            m_LimitPixel = limitPixel;

            bool ready;
            IApplyTexture2D applyTexture2D = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(m_IdImageVer, m_LimitPixel, out ready);
            if (applyTexture2D == null)
            {
                TScene.CurrentScene.OnUpdateList.Add_IFN(this);
            }
            else
            {
                applyTexture2D.ApplyTexture2D(FrameworkElement);
            }
		}

        /// <summary>
        /// Used for colour-transformed images such as the highlight halo. It updates the pixel
        /// limit but leaves m_IdImageVer unchanged, and it registers no retry. If the getter is
        /// null, nothing is applied, and the sprite keeps its current texture until a later call.
        /// </summary>
        public void SetImage(int imageId, int limitPixel, TColorTransform colorTransform, TColor peopleColor)
        {
            m_LimitPixel = limitPixel;

            bool ready;
            IApplyTexture2D applyTexture2D;

            if (colorTransform != null)
                applyTexture2D = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(imageId, m_LimitPixel, colorTransform, peopleColor, out ready);
            else
                applyTexture2D = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(imageId, m_LimitPixel, out ready);

            if (applyTexture2D != null)
                SetImage(applyTexture2D);
        }


        override public void SetImage(int imageId, TColorTransform colorTransform, TColor peopleColor)
        {
            SetImage(imageId, TMsgStructImage.LIMIT_PIXEL, colorTransform, peopleColor);
        }

		public override void OnRemoveFromVisualTree()
		{
			base.OnRemoveFromVisualTree();
            // Stops pending load retries for a leef that is no longer displayed.
            TScene.CurrentScene.OnUpdateList.Remove(this);
		}

        #region IOnUpdate implementation

        /// <summary>
        /// Called by the scene for each registered leef. It keeps retrying silently while the
        /// loader returns null. Once a texture is applied, the leef unregisters, which ends the
        /// polling.
        /// </summary>
        public void OnUpdate()
        {
            if (m_IdImageVer != 0 && m_LimitPixel > 0)
            {
                bool ready;   
                IApplyTexture2D applyTexture2D = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(m_IdImageVer, m_LimitPixel, out ready);

                if (applyTexture2D == null)
                {
                    // RAF
                }
                else
                {
                    applyTexture2D.ApplyTexture2D(FrameworkElement);
                    TScene.CurrentScene.OnUpdateList.Remove(this);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Creates the Unity leefs, the animation getters and computers, and bitmaps, all typed on
    /// IApplyTexture2D.
    /// </summary>
    public class TLeefFactoryUnity : TLeefFactory
    {
        IImageLoader<IApplyTexture2D> m_ImageLoaderUnity;

        public TLeefFactoryUnity(IRessourceLoaderClient ressourceLoaderClient, object imageLoader) : base(ressourceLoaderClient, imageLoader)
        {
            // The cast gives null if the loader passed in is not an IImageLoader of
            // IApplyTexture2D. The methods that use m_ImageLoaderUnity rely on that type.
            m_ImageLoaderUnity = imageLoader as IImageLoader<IApplyTexture2D>;
        }

        #region ITLeefFactory

        public override void ReplaceLeefWithLeefImage_IFN(TMobile mobile, bool doNotRotate)
        {
            // A new sprite leef is only created when the mobile has none or has a leef of another
            // kind. Existing sprite leefs, including TLeefBackgroundCalculated, are kept.
            // Link(View) attaches the new leef.
            if (mobile.LeefOrNull == null || !(mobile.LeefOrNull is TLeefCommonWithSprite))
            {
                TLeefCommonWithSprite leefImage = new TLeefCommonWithSprite(mobile, mobile.ZIndex, doNotRotate);
                leefImage.Link(View);
            }
        }

        public override TSuper CreateAnimationGetterGetter(int idAnimationVer)
        {
            return new TAnimationGetterGetterWithDirection1<IApplyTexture2D>(new TAnimationGetter<IApplyTexture2D>(m_ImageLoader as IImageLoader<IApplyTexture2D>, m_RessourceLoaderClient, idAnimationVer));
        }

        public override TSuper CreateAnimationGetterGetter(int animationN, int animationS, int animationNW, int animationSW, int animationNE, int animationSE, int animationE, int animationW)
        {
            // The eight getters are passed in the same order as the parameters: N, S, NW, SW, NE,
            // SE, E, W. The direction-8 getter's constructor expects that order.
            return new TAnimationGetterGetterWithDirection8<IApplyTexture2D>(
                new TAnimationGetter<IApplyTexture2D>(m_ImageLoaderUnity, m_RessourceLoaderClient, animationN),
                new TAnimationGetter<IApplyTexture2D>(m_ImageLoaderUnity, m_RessourceLoaderClient, animationS),
                new TAnimationGetter<IApplyTexture2D>(m_ImageLoaderUnity, m_RessourceLoaderClient, animationNW),
                new TAnimationGetter<IApplyTexture2D>(m_ImageLoaderUnity, m_RessourceLoaderClient, animationSW),
                new TAnimationGetter<IApplyTexture2D>(m_ImageLoaderUnity, m_RessourceLoaderClient, animationNE),
                new TAnimationGetter<IApplyTexture2D>(m_ImageLoaderUnity, m_RessourceLoaderClient, animationSE),
                new TAnimationGetter<IApplyTexture2D>(m_ImageLoaderUnity, m_RessourceLoaderClient, animationE),
                new TAnimationGetter<IApplyTexture2D>(m_ImageLoaderUnity, m_RessourceLoaderClient, animationW)
            );
        }

        public override TAnimationComputer CreateAnimationComputerTime(TSuper animationGetterGetter, double animPeriod, double animPercentRandom, double random, bool isLooping)
        {
            // The 'as' casts give null when the getter or computer passed in was not built for
            // IApplyTexture2D, for example by another factory.
            return new TAnimationComputerTime<IApplyTexture2D>(animationGetterGetter as TAbstractAnimationGetterGetter<IApplyTexture2D>, animPeriod, animPercentRandom, random, isLooping);
        }

		public override TAnimationComputer CreateAnimationComputerMove(TSuper animationGetterGetter, double animDistanceMove, TAnimationComputer animationComputerTime)
        {
            return new TAnimationComputerMove<IApplyTexture2D>(animationGetterGetter as TAbstractAnimationGetterGetter<IApplyTexture2D>, animDistanceMove, animationComputerTime as TAnimationComputerTime<IApplyTexture2D>);
		}
            
        public override void SetLeefImage(TLeefCommon leefImage, int imageId, TColorTransform colorTransform, TColor peopleColor)
        {
            bool isReady;
            // When the loader has no getter yet, the leaf keeps its current image, and no retry is
            // scheduled.
            IApplyTexture2D ApplyTexture2D = m_ImageLoaderUnity.GetOrCreateBitmapSourceGetter(imageId, colorTransform, peopleColor, out isReady);
            if (ApplyTexture2D != null)
            {
                (leefImage as TLeefCommonWithSprite).SetImage(ApplyTexture2D);
            }
        }

        public override TBitmapCommon CreateBitmap_IFP(int idImageVer)
        {
            bool ready;
            IApplyTexture2D bitmapSourceGetter = m_ImageLoaderUnity.GetOrCreateBitmapSourceGetter(idImageVer, out ready);
            if (bitmapSourceGetter != null)
                return new TBitmapUnity(bitmapSourceGetter.GetTexture2D(), false, true);
            return null;
        }

        public override void ReplaceLeefWithLeefParticle_IFN(TMobile mobile, int pixelGranularity)
        {
            // The particle leef is also replaced when the requested pixel granularity differs from
            // the existing particle leef's granularity, because the granularity is fixed at
            // construction.
            if (mobile.LeefOrNull == null || !(mobile.LeefOrNull is ILeefParticle) || (pixelGranularity != (mobile.LeefOrNull as ILeefParticle).PixelGranularity))
            {
                TLeefParticleUnity leefImage = new TLeefParticleUnity(mobile, THelperLeef.ZIndex(TLeefZIndex.Particle2D), pixelGranularity);
                leefImage.Link(View);
			}
		}

		public override void ReplaceLeefWithLeefText_IFN(TMobile mobile)
		{
			if (mobile.LeefOrNull == null || !(mobile.LeefOrNull is TLeefTextUnity))
			{
				// Text leefs are placed at the tower-caption z-index.
				TLeefTextUnity leefText = new TLeefTextUnity(mobile, THelperLeef.ZIndex(TLeefZIndex.TowerCaption));
				leefText.Link(View);
			}

		}

		public override void AddIconInGUI(TCommandIconInGUI commandIconInGUI, TKillable killable)
		{
            // Only queues the pair of killable and command on the static list. TInGameGUI's own
            // code reads and draws it.
            TInGameGUI.ListIconToDisplay.Add(new TPair<TKillable, TCommandIconInGUI>(killable, commandIconInGUI));
		}

        #endregion
	}
}
