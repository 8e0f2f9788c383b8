using Common.Geom;

namespace Client.Bitmap
{
    /// <summary>
    /// Scratch image a particle is rendered into before it is blended into the target bitmap. Its
    /// memory is taken per draw and kept between draws, growing to the largest size asked.
    /// </summary>
    public class TImage : TBitmapInMemory
    {
        public TImage()
            : base(0, 0)
        {
        }

        public void GetMemory(int width, int height)
        {
            if (m_Pixels == null || m_Pixels.Length < width * height)
            {
                m_Pixels = new uint[width * height];
            }
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// Each pixel takes the source pixel the matrix maps it to; pixels mapped outside the source
        /// are transparent.
        /// </summary>
        public void Render(TBitmapCommon source, TMatrix2D_F matrix)
        {
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    TVector2D_F sourcePosition = matrix.Multiply(x, y);
                    int sourceX = (int)sourcePosition.X;
                    int sourceY = (int)sourcePosition.Y;
                    if (sourceX >= 0 && sourceX < source.Width && sourceY >= 0 && sourceY < source.Height)
                    {
                        SetPixel(x, y, source.GetPixel(sourceX, sourceY));
                    }
                    else
                    {
                        SetPixel(x, y, THelperColor.ColorToUInt(TColor.Transparent));
                    }
                }
            }
        }

        /// <summary>
        /// Ends the draw: the image is empty until the next GetMemory, which reuses the memory.
        /// </summary>
        public void ReleaseMemory()
        {
            m_Width = 0;
            m_Height = 0;
        }
    }
}
