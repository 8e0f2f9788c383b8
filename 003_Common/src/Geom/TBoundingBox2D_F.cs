/*
 * Keeps a single-precision axis-aligned box as a Min and a Max corner and builds new boxes by
 * value: Grow, Combine and Fat each return a copy and leave the original untouched. The null box
 * from CreateNull holds positive infinity in Min and negative infinity in Max. Because of that,
 * the first Grow or Combine with a point or box yields exactly that operand's box, and IsNull
 * reports true until then. The implicit operator turns the box into the double-precision
 * TBoundingBox2D.
 */
using System;

namespace Common.Geom
{
    /// <summary>
    /// Single-precision twin of TBoundingBox2D.
    /// </summary>
    public struct TBoundingBox2D_F
    {
        public TVector2D_F Min;
        public TVector2D_F Max;

        public TBoundingBox2D_F(TVector2D_F p)
        {
            Min = p;
            Max = p;
        }

        /// <summary>
        /// Any two opposite corners, in any order.
        /// </summary>
        public TBoundingBox2D_F(TVector2D_F p1, TVector2D_F p2)
        {
            Min = new TVector2D_F(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
            Max = new TVector2D_F(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
        }

        /// <summary>
        /// The square around a circle.
        /// </summary>
        public TBoundingBox2D_F(TVector2D_F center, float radius)
        {
            Min = new TVector2D_F(center.X - radius, center.Y - radius);
            Max = new TVector2D_F(center.X + radius, center.Y + radius);
        }

        /// <summary>
        /// Converts both corners to double precision through the TVector2D_F to TVector2D
        /// conversion.
        /// </summary>
        public static implicit operator TBoundingBox2D(TBoundingBox2D_F b)
        {
            TBoundingBox2D ret;
            ret.Min = (TVector2D)b.Min;
            ret.Max = (TVector2D)b.Max;
            return ret;
        }

        /// <summary>
        /// Any Grow or Combine with this box gives back exactly the operand, because every Min and
        /// Max test favours the operand. Intersect with it is false against any finite box, since
        /// positive infinity is never at most b.Max.X.
        /// </summary>
        public static TBoundingBox2D_F CreateNull()
        {
            TBoundingBox2D_F ret;
            ret.Min = new TVector2D_F(float.PositiveInfinity, float.PositiveInfinity);
            ret.Max = new TVector2D_F(float.NegativeInfinity, float.NegativeInfinity);
            return ret;
        }

        public static TBoundingBox2D_F Combine(TBoundingBox2D_F b1, TBoundingBox2D_F b2)
        {
            return b1.Grow(b2);
        }

        public bool IsNull()
        {
            // Min is above Max on some axis, which a negative Grow margin can also cause; e.g.
            // (0,0)-(2,2) grown by -1.5f gives (1.5,1.5)-(0.5,0.5), which counts as null.
            return Min.X > Max.X || Min.Y > Max.Y;
        }

        public TVector2D_F Center
        {
            // For the null box the sum of the two infinities makes both coordinates NaN.
            get { return new TVector2D_F(0.5f * (Min.X + Max.X), 0.5f * (Min.Y + Max.Y)); }
        }

        public TVector2D_F MinXMaxY
        {
            get { return new TVector2D_F(Min.X, Max.Y); }
        }

        public TVector2D_F MaxXMinY
        {
            get { return new TVector2D_F(Max.X, Min.Y); }
        }

        /// <summary>
        /// The shorter side; for the null box it is negative infinity.
        /// </summary>
        public float MinLength()
        {
            return Math.Min(Max.X - Min.X, Max.Y - Min.Y);
        }

        public TBoundingBox2D_F Grow(TVector2D_F p)
        {
            TBoundingBox2D_F ret;
            ret.Min = new TVector2D_F(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y));
            ret.Max = new TVector2D_F(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y));
            return ret;
        }

        /// <summary>
        /// Growing by the null box leaves this box as it is.
        /// </summary>
        public TBoundingBox2D_F Grow(TBoundingBox2D_F b)
        {
            TBoundingBox2D_F ret;
            ret.Min = new TVector2D_F(Math.Min(Min.X, b.Min.X), Math.Min(Min.Y, b.Min.Y));
            ret.Max = new TVector2D_F(Math.Max(Max.X, b.Max.X), Math.Max(Max.Y, b.Max.Y));
            return ret;
        }

        /// <summary>
        /// Moves every side outward by margin.
        /// </summary>
        public TBoundingBox2D_F Grow(float margin)
        {
            TBoundingBox2D_F ret;
            ret.Min = new TVector2D_F(Min.X - margin, Min.Y - margin);
            ret.Max = new TVector2D_F(Max.X + margin, Max.Y + margin);
            return ret;
        }

        /// <summary>
        /// The box with a margin of fat on every side, as the bounding-box trees store it.
        /// </summary>
        public TBoundingBox2D_F Fat(float fat)
        {
            return Grow(fat);
        }

        public TBoundingBox2D_F Combine(TBoundingBox2D_F b)
        {
            return Grow(b);
        }

        /// <summary>
        /// Borders count as inside.
        /// </summary>
        public bool Contains(TVector2D_F p)
        {
            return p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y;
        }

        public bool Contains(TBoundingBox2D_F b)
        {
            // Borders count, so a box sharing an edge with this one is contained; the null box
            // passes all four tests and counts as contained in every box.
            return b.Min.X >= Min.X && b.Max.X <= Max.X && b.Min.Y >= Min.Y && b.Max.Y <= Max.Y;
        }

        /// <summary>
        /// Touching boxes intersect.
        /// </summary>
        public bool Intersect(TBoundingBox2D_F b)
        {
            return Min.X <= b.Max.X && b.Min.X <= Max.X && Min.Y <= b.Max.Y && b.Min.Y <= Max.Y;
        }
    }
}
