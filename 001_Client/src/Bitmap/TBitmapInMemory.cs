using Common.Geom;

namespace Client.Bitmap
{
    /// <summary>
    /// Bitmap held in a row-major array of 0xAARRGGBB pixels, used for intermediate results.
    /// </summary>
    public class TBitmapInMemory : TBitmapCommon
    {
        protected uint[] m_Pixels;
        protected int m_Width;
        protected int m_Height;

        public TBitmapInMemory(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new uint[width * height];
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
            return THelperColor.UIntToColor(m_Pixels[y * m_Width + x]);
        }

        public override void SetPixel(int x, int y, TColor color)
        {
            m_Pixels[y * m_Width + x] = THelperColor.ColorToUInt(color);
        }

        public override void SetPixel(int x, int y, uint color)
        {
            m_Pixels[y * m_Width + x] = color;
        }

        /// <summary>
        /// Frees the pixels; the bitmap is empty afterwards.
        /// </summary>
        public void Release()
        {
            m_Pixels = null;
            m_Width = 0;
            m_Height = 0;
        }
    }
}
