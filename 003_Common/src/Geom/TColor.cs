using System;
using System.Globalization;

namespace Common.Geom
{
    /// <summary>
    /// 32-bit colour with alpha, red, green and blue bytes; constructors take them in that order.
    /// </summary>
    public struct TColor
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        /// <summary>
        /// The colours people can be told apart by; their count bounds the people colour indices.
        /// </summary>
        static readonly TColor[] m_DistinctColorArray = new TColor[]
        {
            new TColor(255, 255, 0, 0),
            new TColor(255, 0, 0, 255),
            new TColor(255, 0, 255, 0),
            new TColor(255, 255, 255, 0),
            new TColor(255, 128, 0, 128),
            new TColor(255, 255, 165, 0),
            new TColor(255, 0, 255, 255),
            new TColor(255, 255, 0, 255),
        };

        public TColor(int a, int r, int g, int b)
        {
            A = (byte)a;
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public static TColor FromArgb(int a, int r, int g, int b)
        {
            return new TColor(a, r, g, b);
        }

        public static TColor Transparent { get { return new TColor(0, 0, 0, 0); } }
        public static TColor Black { get { return new TColor(255, 0, 0, 0); } }
        public static TColor White { get { return new TColor(255, 255, 255, 255); } }
        public static TColor LightGray { get { return new TColor(255, 211, 211, 211); } }
        public static TColor Green { get { return new TColor(255, 0, 255, 0); } }
        public static TColor Yellow { get { return new TColor(255, 255, 255, 0); } }
        public static TColor Orange { get { return new TColor(255, 255, 165, 0); } }
        public static TColor Purple { get { return new TColor(255, 128, 0, 128); } }
        /// <summary>
        /// Light cyan of the diamond currency.
        /// </summary>
        public static TColor Diamond { get { return new TColor(255, 185, 242, 255); } }

        public static int GetNbDistinctColor()
        {
            return m_DistinctColorArray.Length;
        }

        /// <summary>
        /// A colour on the straight line from color1 to color2, at a random step among
        /// minStep..maxStep out of maxStep (0 gives color1, maxStep gives color2).
        /// </summary>
        public static TColor GetRandomColorBetween(TColor color1, TColor color2, int minStep, int maxStep)
        {
            double t = (minStep + TSuper.RandomIntBetweenZeroAnd(maxStep - minStep + 1)) / (double)maxStep;
            return new TColor(
                (int)Math.Round(color1.A + t * (color2.A - color1.A)),
                (int)Math.Round(color1.R + t * (color2.R - color1.R)),
                (int)Math.Round(color1.G + t * (color2.G - color1.G)),
                (int)Math.Round(color1.B + t * (color2.B - color1.B)));
        }

        /// <summary>
        /// True for the all-zero value that serializers skip.
        /// </summary>
        public bool IsZero()
        {
            return A == 0 && R == 0 && G == 0 && B == 0;
        }

        public bool IsEqual(TColor color)
        {
            return A == color.A && R == color.R && G == color.G && B == color.B;
        }

        /// <summary>
        /// "a:r:g:b", the form the ODX reader gives back to the constructor.
        /// </summary>
        public override string ToString()
        {
            return A.ToString(CultureInfo.InvariantCulture) + ":" + R.ToString(CultureInfo.InvariantCulture) + ":" +
                G.ToString(CultureInfo.InvariantCulture) + ":" + B.ToString(CultureInfo.InvariantCulture);
        }
    }
}
