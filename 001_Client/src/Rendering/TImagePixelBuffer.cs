/*
 * Keeps a CPU-side copy of a bitmap's pixels, one uint per pixel and sized from the TBitmapCommon,
 * together with a dirty flag that every write sets when it changes something. Render pushes the
 * array to the bitmap only when the flag is set and then clears it; SkipRender clears it without
 * pushing. Writers and both render methods lock on the pixel array itself.
 */
using System;
using Client.Bitmap;
using Common.Base;
using Common.Geom;

namespace Client.Rendering
{
    public class TImagePixelBuffer : TSuper
    {
        // NOTE: not public to force correct compatible access
        private uint[] m_Pixels;
        
        public readonly TBitmapCommon BitmapCommon;

        private int m_PixelWidth;
        private int m_PixelHeight;

        private bool m_IsDirty;

        public int PixelWidth
        {
            get { return m_PixelWidth; }
        }

        public int PixelHeight
        {
            get { return m_PixelHeight; }
        }

        public bool IsDirty
        {
            get { return m_IsDirty; }
        }

        private TColor m_InitColor;

        public TImagePixelBuffer(TColor initColor, TBitmapCommon bitmapCommon)
        {
            m_PixelWidth = bitmapCommon.Width;
            m_PixelHeight = bitmapCommon.Height;
            m_InitColor = initColor;
            BitmapCommon = bitmapCommon;
            // Row-major with width × height entries; Reset fills it with the initial colour and
            // marks the buffer dirty straight away.
            m_Pixels = new uint[m_PixelWidth * m_PixelHeight];
            Reset();
        }

        public void Reset()
        {
            uint initColorAsUInt = THelperColor.ColorToUInt(m_InitColor);
            lock (m_Pixels)
            {
                for (int i = 0; i < m_PixelWidth * m_PixelHeight; ++i)
                {
                    m_Pixels[i] = initColorAsUInt;
                }
                m_IsDirty = true;
            }
        }

        /// <summary>
        /// Copies the given array in from index 0; a longer array makes CopyTo throw, and a shorter
        /// one leaves the tail unchanged.
        /// </summary>
        public void SetPixelArrayAndSetDirty(uint[] arrayOfColor)
        {
            lock (m_Pixels)
            {
                arrayOfColor.CopyTo(m_Pixels, 0);
                m_IsDirty = true;
            }
        }

        /// <summary>
        /// Row-major index: with width 100, pixel (3, 2) is 2 × 100 + 3 = 203. Writing the colour
        /// already there leaves the flag alone.
        /// </summary>
        public void SetPixel(int x, int y, uint colorAsUInt)
        {
            int index = y * m_PixelWidth + x;
            lock (m_Pixels)
            {
                if (m_Pixels[index] != colorAsUInt)
                {
                    m_Pixels[index] = colorAsUInt;
                    m_IsDirty = true;
                }
            }
        }

        public uint GetPixel(int x, int y)
        {
            int index = y * this.PixelWidth + x;
            return m_Pixels[index];
        }

        /// <summary>
        /// Replace the color 
        /// </summary>
        public void Replace(uint originColorAsUInt, uint destColorAsUInt)
        {
            // WARNING: Do not use SetPixel for performance optimisation (=500ms faster, it avoid lock)
            lock (m_Pixels)
            {
                // Exact uint match: only pixels equal to the origin colour change, and the flag is
                // set only if at least one did.
                for (int i = 0; i < m_PixelWidth * m_PixelHeight; ++i)
                {
                    if (m_Pixels[i] == originColorAsUInt)
                    {
                        m_Pixels[i] = destColorAsUInt;
                        m_IsDirty = true;
                    }
                }
            }
        }

        public void SkipRender()
        {
            if (m_IsDirty)
            {
                lock (m_Pixels)
                {
                    m_IsDirty = false;
                }
            }
        }


        /// <summary>
        /// The flag is cleared under the same lock as the push, so a write from another thread
        /// lands either before the push or after it with the flag set again.
        /// </summary>
        public void Render(TString perfKeyOrNull)
        {
            if(m_IsDirty)
            {
                try
                {
                	lock (m_Pixels)
					{
                        m_IsDirty = false;
                        BitmapCommon.SetPixels(m_Pixels, true);	
					}	
				}
				catch (Exception)
				{
				}
			}
        }
    }

}
