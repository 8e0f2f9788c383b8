using Loader;
using Common.Geom;
using UnityEngine;
using Client.Particle;
using Message.Ressource;
using Message.Image;

namespace InGameGUI
{
    /// <summary>
    /// A texture on the screen
    /// </summary>
    public class TGUITexture : TGUIElement
    {
        /// <summary>
        /// Creates a new GUI Texture
        /// </summary>
        /// <param name="rect">The rectangle which defines its dimensions</param>
        private TGUITexture(TGUIManager guiManager, Rect rect, float z) : base(guiManager, rect, z)
        {
            this.m_GUITexture = m_GameObject.AddComponent<GUITexture>();
        }

        /// <summary>
        /// Creates a new GUI Texture
        /// </summary>
        /// <param name="rect">The rectangle which defines its dimensions</param>
        /// <param name="idImageVer">IdImageVer of texture</param>
        public TGUITexture(TGUIManager guiManager, Rect rect, float z, int idImageVer)
             : this(guiManager, rect, z)
        {
            this.SetImage(idImageVer);
        }

        /// <summary>
        /// Creates a new GUI with an idImageVer and transformed color 
        /// </summary>
        /// <param name="rect">The rectangle which defines its dimensions</param>
        /// <param name="idImageVer">IdImageVer of texture</param>
        public TGUITexture(TGUIManager guiManager, Rect rect, float z, int idImageVer, TColorTransform colorTransformOrNull)
             : this(guiManager, rect, z)
        {
            this.SetImage(idImageVer, colorTransformOrNull);
        }

        /// <summary>
        /// Creates a new GUI with a color
        /// </summary>
        /// <param name="rect">The rectangle which defines its dimensions</param>
        public TGUITexture(TGUIManager guiManager, Rect rect, float z, TColor color)
            : this(guiManager, rect, z)
        {
            this.SetColor(color);
        }

        public void SetImage(int idImageVer)
        {
            this.SetImage(idImageVer, null);
        }

        public void SetImage(int idImageVer, TColorTransform colorTransformOrNull)
        {
            // An id of 0 is treated as "no image" and shows the transparent image.
            if (idImageVer == 0)
            {
                idImageVer = TImageConst.Transparent;
            }
            
            // With a transform the loader is asked for a recoloured bitmap, using black as an
            // extra colour argument; without one it returns the plain image. Both use the same
            // pixel limit.
            if (colorTransformOrNull == null)
            {
                bool isNewTexture;
                IApplyTexture2D bitmapSourceGetter =
                    Loader.TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(
                    idImageVer,
                    Message.Image.TMsgStructImage.LIMIT_PIXEL,
                    out isNewTexture
                );
                this.m_GUITexture.texture = bitmapSourceGetter.GetTexture2D();
            }
            else
            {
                bool isNewTexture;
                IApplyTexture2D bitmapSourceGetter =
                    Loader.TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(
                    idImageVer,
                    Message.Image.TMsgStructImage.LIMIT_PIXEL,
                    colorTransformOrNull,
                    TColor.Black,
                    out isNewTexture
                );
                this.m_GUITexture.texture = bitmapSourceGetter.GetTexture2D();
            }
            
        }

        public void SetColor(TColor color)
        {
            // The cast assumes the image loader is a TImageLoaderUnity; any other loader gives
            // null here and the next line throws.
            IApplyTexture2D colorTexture = (Loader.TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader as TImageLoaderUnity).GetColorTexture(color);
            this.m_GUITexture.texture = colorTexture.GetTexture2D();
        }

        /// <summary>
        /// An element attached to the mouse never blocks the GUI-under-pointer check in the
        /// manager.
        /// </summary>
        public void SetIsAttachedToMouse()
        {
            this.m_IsAttachedToMouse = true;
        }

        public override bool IsAttachedToMouse()
        {
            return this.m_IsAttachedToMouse;
        }

        private GUITexture m_GUITexture;
        private bool m_IsAttachedToMouse;
    }
}
