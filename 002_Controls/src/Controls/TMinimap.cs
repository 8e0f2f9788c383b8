/*
 * Draws a map preview: a solid background over the whole rectangle, then the map image and an
 * optional fog-of-war texture on top. These last two go into a smaller centred rectangle that
 * keeps the world's aspect. The smaller rectangle is computed once from the world size and moves
 * with the control.
 */
using UnityEngine;
using Common.Geom;
using Loader;
using Canvas;
using InGameGUI;

namespace Controls
{
    public class TMinimap : TControl
    {
        private int m_IdMapVer;
        private Texture2D m_FOWTextureOrNull;
        /// <summary>
        /// The rectangle the map and fog are drawn into: MyRect narrowed or shortened so the
        /// world's width-to-height proportion is kept.
        /// </summary>
        private Rect m_SmallRect;
        public TMinimap(Rect rect, int idMapVer, Texture2D fowTextureOrNull, TVector2D worldSize)
            : base(rect)
        {
            this.m_IdMapVer = idMapVer;
            this.m_FOWTextureOrNull = fowTextureOrNull;

            double widthProportion;
            double heightProportion;
            worldSize.CalculateProportion(out widthProportion, out heightProportion);

            this.m_SmallRect = MyRect;
            // Shrinks the width and centres it. With width 200 and proportion 0.5, xMin moves 50
            // in and the width becomes 100.
            if (widthProportion < 1.0)
            {
                float width = this.m_SmallRect.width;
                this.m_SmallRect.xMin += 0.5f * (width * (1.0f - (float)widthProportion));
                this.m_SmallRect.width = width * (float)widthProportion;
            }
            if (heightProportion < 1.0)
            {
                float height = this.m_SmallRect.height;
                this.m_SmallRect.yMin += 0.5f * (height * (1.0f - (float)heightProportion));
                this.m_SmallRect.height = height * (float)heightProportion;
            }
        }

        /// <summary>
        /// Moves the smaller rectangle by the same offset so it stays aligned with MyRect.
        /// </summary>
        public override void Translate(Vector2 translate)
        {
            base.Translate(translate);
            this.m_SmallRect = THelperRect.Translate(this.m_SmallRect, translate);
        }

        protected override void OnGUI()
        {
            IApplyTexture2D imageGrid = (TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity).GetColorTexture(new TColor(255, 0, 0, 0));
            THelperGUI.Image(MyRect, imageGrid);

            // Until the minimap image is available, only the background is drawn, and the fog is
            // skipped with it.
            IApplyTexture2D image = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetMinimap(this.m_IdMapVer);
            if (image != null)
            {
                THelperGUI.Image(this.m_SmallRect, image);
                if (this.m_FOWTextureOrNull != null)
                {
                    THelperGUI.Image(this.m_SmallRect, this.m_FOWTextureOrNull);
                }
            }
        }
    }
}
