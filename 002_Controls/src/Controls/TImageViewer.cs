/*
 * Draws one image, chosen either by image id with a pixel-size limit or from a given texture, with
 * an optional colour transform or a hover highlight. OnGUI tests the options in a fixed order, so
 * setting IsHighlightable overrides both a texture and a colour transform.
 */
using System;
using UnityEngine;
using Client.Particle;
using InGameGUI;
using Message.Image;

namespace Controls
{
    public class TImageViewer : TControl
    {
        public Int32 IdImageVer;
        public Int32 LimitPixelSize;
        private Texture2D m_Texture2D;
        private TColorTransform m_ColorTransform;

        public bool IsHighlightable;

        /// <summary>
        /// Uses the default pixel limit from TMsgStructImage.LIMIT_PIXEL.
        /// </summary>
        public TImageViewer(Rect rect, Int32 idImageVer) : this (rect, idImageVer, TMsgStructImage.LIMIT_PIXEL)
        {
        }

        /// <summary>
        /// Leaves IdImageVer and LimitPixelSize at 0, so IsHighlightable must stay false for the
        /// texture to be drawn.
        /// </summary>
        public TImageViewer(Rect rect, Texture2D texture2D) : base(rect)
        {
            this.m_Texture2D = texture2D;
        }

        public TImageViewer(Rect rect, Int32 idImageVer, Int32 limitPixelSize)
            : base(rect)
        {
            this.IdImageVer = idImageVer;
            this.LimitPixelSize = limitPixelSize;
        }

        public TImageViewer(Rect rect, Int32 idImageVer, TColorTransform colorTransform)
            : base(rect)
        {
            this.IdImageVer = idImageVer;
            this.LimitPixelSize = Message.Image.TMsgStructImage.LIMIT_PIXEL;
            this.m_ColorTransform = colorTransform;
        }

        protected override void OnGUI()
        {
            if (IsHighlightable)
            {
                // The image rectangle is also passed as the area that triggers the highlight.
                THelperGUI.ImageWithHighlight(MyRect, this.IdImageVer, MyRect);
            }
            else if (m_Texture2D != null)
            {
                THelperGUI.Image(MyRect, this.m_Texture2D);
            }
            else if (this.m_ColorTransform != null)
            {
                THelperGUI.Image(MyRect, this.IdImageVer, this.LimitPixelSize, this.m_ColorTransform);
            }
            else
            {
                THelperGUI.Image(MyRect, this.IdImageVer, this.LimitPixelSize);
            }
        }
    }
}
