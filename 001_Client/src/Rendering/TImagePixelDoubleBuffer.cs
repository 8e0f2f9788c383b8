/*
 * Keeps a working pixel array with a changed flag and copies it, on demand, into every buffer of a
 * target list. The setters and SetPixelArray raise the flag, Switch pushes the array and clears
 * the flag, and IsDirty also reports targets that are still dirty themselves. Pixels are stored
 * row by row, at index y * width + x.
 */
using System;
using System.Collections.Generic;
using Common.Generic;

namespace Client.Rendering
{
    public class TImagePixelDoubleBuffer : TSuper
    {

        private uint[] m_Pixels;
        private bool m_IsDirty;

        private int m_PixelWidth;
        private int m_PixelHeight;

        public  uint[] Pixels
        {
            get
            {
                return m_Pixels;
            }
        }

        public int PixelWidth
        {
            get
            {
                return m_PixelWidth;
            }
        }

        public int PixelHeight
        {
            get
            {
                return m_PixelHeight;
            }
        }

        public TImagePixelDoubleBuffer(int sizeX,int sizeY)
        {
            m_PixelWidth = sizeX;
            m_PixelHeight = sizeY;
            m_Pixels = new uint[PixelWidth * PixelHeight];

            m_IsDirty = false;

        }

        public void SetAllPixel(uint color)
        {
            for (int i = 0; i < PixelWidth * PixelHeight; i++)
            {
                m_Pixels[i] = color;
            }
        }
        public void SetPixelArray(uint[] arrayOfColor)
        {
            // Copies the source from index 0 and marks the buffer dirty even if no pixel differs,
            // so the source must not be longer than the buffer.
            arrayOfColor.CopyTo(m_Pixels, 0);
            m_IsDirty = true;
        }
        public void SetPixel(int x, int y, uint color) 
        {
            // In a 4-wide buffer, pixel (1,2) is index 2*4+1 = 9; x and y must lie inside the
            // buffer.
            int index = y * PixelWidth + x;
            if (m_Pixels[index] != color)
            {
                m_Pixels[index] = color;
                m_IsDirty = true;
            }
        }

        public void SetPixelIfPixelIsNot(int x, int y, uint color,uint colorNotToOverride)
        {
            int index = y * PixelWidth + x;
            // A pixel that already holds colorNotToOverride is kept.
            if (m_Pixels[index] != color && m_Pixels[index] != colorNotToOverride)
            {
                m_Pixels[index] = color;
                m_IsDirty = true;
            }
        }

        public uint GetSentPixel(int x, int y,TList<TImagePixelBuffer> list)
        {
            // Reads the first target, which holds the last pushed copy, not the working array; the
            // list must not be empty.
            return list[0].GetPixel(x, y);
        }

        public void Switch(TList<TImagePixelBuffer> list)
        {
            // If nothing changed since the last push, nothing is copied.
            if (m_IsDirty)
            {
                foreach (TImagePixelBuffer item in list)
                {
                    item.SetPixelArrayAndSetDirty(m_Pixels);
                }
                m_IsDirty = false;
            }
        }

        public bool IsDirty(TList<TImagePixelBuffer> list)
        {
            if (m_IsDirty) return true;
            foreach (TImagePixelBuffer item in list)
            {
                if (item.IsDirty)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
