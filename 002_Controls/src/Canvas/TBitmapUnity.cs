using Client.Bitmap;
using Common.Geom;
using UnityEngine;

namespace Canvas
{
    /// <summary>
    /// Bitmap over a Texture2D. Its pixels are read from the texture once, at creation, worked on in
    /// memory and written back to the texture by Apply.
    /// </summary>
    public class TBitmapUnity : TBitmapCommon
    {
        public readonly Texture2D Texture2D;
        private readonly bool m_IsYInverted;
        private readonly bool m_UpdateMipmaps;
        private readonly bool m_MakeNoLongerReadable;
        private readonly int m_Divider;
        private readonly int m_Width;
        private readonly int m_Height;
        private TColor[] m_Pixels;

        public TBitmapUnity(Texture2D texture2D, bool isYInverted, bool isPixelsRead)
            : this(texture2D, isYInverted, isPixelsRead, true, false, 1)
        {
        }

        /// <summary>
        /// Row y of the bitmap is row y of the texture, or row height-1-y if isYInverted. Pixels are
        /// read from the texture only if isPixelsRead (else they start transparent). The bitmap is
        /// the texture shrunk by divider, one pixel in divider taken on each axis. updateMipmaps and
        /// makeNoLongerReadable are passed to the texture's Apply.
        /// </summary>
        public TBitmapUnity(Texture2D texture2D, bool isYInverted, bool isPixelsRead, bool updateMipmaps, bool makeNoLongerReadable, int divider)
        {
            Texture2D = texture2D;
            m_IsYInverted = isYInverted;
            m_UpdateMipmaps = updateMipmaps;
            m_MakeNoLongerReadable = makeNoLongerReadable;
            m_Divider = divider;
            m_Width = texture2D.width / divider;
            m_Height = texture2D.height / divider;
            m_Pixels = new TColor[m_Width * m_Height];
            if (isPixelsRead)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color color = texture2D.GetPixel(x * divider, TextureY(y));
                        m_Pixels[y * m_Width + x] = TColor.FromArgb((int)(color.a * 255 + 0.5f), (int)(color.r * 255 + 0.5f), (int)(color.g * 255 + 0.5f), (int)(color.b * 255 + 0.5f));
                    }
                }
            }
        }

        public override int Width
        {
            get { return m_Width; }
        }

        public override int Height
        {
            get { return m_Height; }
        }

        public override TColor GetPixel(int x, int y)
        {
            return m_Pixels[y * m_Width + x];
        }

        public override void SetPixel(int x, int y, TColor color)
        {
            m_Pixels[y * m_Width + x] = color;
        }

        /// <summary>
        /// Writes the pixels to the texture and uploads it.
        /// </summary>
        public override void Apply()
        {
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    Texture2D.SetPixel(x * m_Divider, TextureY(y), THelperUnity.ConvertColor(m_Pixels[y * m_Width + x]));
                }
            }
            Texture2D.Apply(m_UpdateMipmaps, m_MakeNoLongerReadable);
        }

        /// <summary>
        /// Frees the pixels held in memory; the texture stays.
        /// </summary>
        public void Release()
        {
            m_Pixels = null;
        }

        private int TextureY(int y)
        {
            return m_IsYInverted ? Texture2D.height - 1 - y * m_Divider : y * m_Divider;
        }
    }
}
