/*
 * Builds an outline of the source sprite. Each row of the source is scanned for pixels where alpha
 * crosses the threshold 100 in either direction, and a run of m_Pixel pixels starting at each
 * crossing is recorded. The target is then cleared to transparent, and only the recorded pixels
 * are painted, either with the faction color passed in or with m_Color. m_List collects positions
 * during one DoTransform and is emptied when it ends.
 */
using Common;
using Common.Base;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Client;
using Client.Bitmap;

namespace Client.Particle
{
    [ODXDoc(Name = "Hidden units feedback", Tip = "Draw border with faction color.")]
    public class TColorTransformHidden : TColorTransform
    {
        #region Attributes

        /// <summary>
        /// When true, DoTransform paints with the faction color argument; when false, with m_Color.
        /// The parameterless and int constructors both leave it true.
        /// </summary>
        private bool m_UsePeopleColor;
        private TList<TPairStruct<int, int>> m_List;
        private TColor m_Color;
        /// <summary>
        /// Width in pixels of the band drawn at each alpha crossing.
        /// </summary>
        private int m_Pixel;
        /// <summary>
        /// Static, so every instance reports the same content key.
        /// </summary>
        private static TString m_Key;

        #endregion Attributes

        #region Constructor

        public TColorTransformHidden()
        {
            m_UsePeopleColor = true;
            m_Pixel = 1;
            m_List = new TList<TPairStruct<int, int>>();
        }
        public TColorTransformHidden(TColor color)
        {
            m_UsePeopleColor = false;
            m_Color = color;
            m_Pixel = 1;
            m_List = new TList<TPairStruct<int, int>>();
        }
        public TColorTransformHidden(int pixel)
        {
            m_UsePeopleColor = false;
            m_Pixel = pixel;
            // This last assignment is the one that holds, so this constructor paints in the
            // faction color and m_Color keeps its default.
            m_UsePeopleColor = true;
            m_List = new TList<TPairStruct<int, int>>();
        }

        #endregion Constructor
        #region Methods

        public override TString UniqueContentKey()
        {
            if (m_Key == null)
            {
                m_Key = "Hidden";
            }
            return m_Key;
        }
        protected override void DoTransform(TBitmapCommon bitmapCommon, TBitmapCommon bitmapCommonSource, TColor peopleColor)
        {
            // Countdown of pixels still to record: each crossing adds m_Pixel and each recorded
            // pixel takes one away. It is not reset between rows. Example with m_Pixel 2: a
            // crossing at x=5 sets it to 2, so x=5 and x=6 are recorded.
            int lightBlack = 0;
            // The size comes from the target while alpha is read from the source, so the source
            // must be at least as large as the target.
            int width = bitmapCommon.Width;
            int height = bitmapCommon.Height;
            for (int loopy = 0; loopy < height; loopy++)
            {
                // Each row starts as if the previous pixel were transparent, so an opaque pixel at
                // x=0 counts as a crossing.
                byte previousAlpha = 0;
                for (int loopx = 0; loopx < width; loopx++)
                {
                    byte alpha = bitmapCommonSource.GetPixelAlpha(loopx, loopy);
                    if ((previousAlpha < 100) && (alpha >= 100))
                    {
                        lightBlack += m_Pixel;
                    }
                    else if ((previousAlpha >= 100) && (alpha < 100))
                    {
                        lightBlack += m_Pixel;
                    }
                    previousAlpha = alpha;
                    if (lightBlack > 0)
                    {
                        --lightBlack;
                        m_List.Add(new TPairStruct<int, int>(loopx, loopy));
                    }
                }
            }
            uint uintColor = THelperColor.ColorToUInt(m_Color);
            uint uintPeopleColor = THelperColor.ColorToUInt(peopleColor);
            uint uintTransparent = THelperColor.ColorToUInt(TColor.Transparent);
            // Every pixel that was not recorded ends up transparent.
            bitmapCommon.Clear(THelperColor.UIntToColor(uintTransparent));
            foreach (TPairStruct<int, int> pos in m_List)
            {
                if (m_UsePeopleColor)
                {
                    bitmapCommon.SetPixel(pos.First, pos.Second, uintPeopleColor);
                }
                else
                {
                    bitmapCommon.SetPixel(pos.First, pos.Second, uintColor);
                }
            }
            // Empties the reused list so the next call starts without stale positions.
            m_List.Clear();
        }
        #endregion Methods
    }
}
