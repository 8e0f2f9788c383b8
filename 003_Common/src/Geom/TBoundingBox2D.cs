using System;
using Common.Helper;

namespace Common.Geom
{
    /// <summary>
    /// Axis-aligned box from Min to Max. The null box (see CreateNull) has Min above Max, so
    /// growing it by anything gives that thing's box, and it intersects nothing.
    /// </summary>
    public struct TBoundingBox2D
    {
        public TVector2D Min;
        public TVector2D Max;

        public TBoundingBox2D(TVector2D p)
        {
            Min = p;
            Max = p;
        }

        /// <summary>
        /// Any two opposite corners, in any order.
        /// </summary>
        public TBoundingBox2D(TVector2D p1, TVector2D p2)
        {
            Min = new TVector2D(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
            Max = new TVector2D(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
        }

        public TBoundingBox2D(double x1, double y1, double x2, double y2)
            : this(new TVector2D(x1, y1), new TVector2D(x2, y2))
        {
        }

        /// <summary>
        /// The square around a circle.
        /// </summary>
        public TBoundingBox2D(TVector2D center, double radius)
        {
            Min = new TVector2D(center.X - radius, center.Y - radius);
            Max = new TVector2D(center.X + radius, center.Y + radius);
        }

        /// <summary>
        /// The box of size defaultSize times scale centred on position, as a unit with that
        /// default size and scale covers.
        /// </summary>
        public TBoundingBox2D(TVector2D position, double scale, TVector2D defaultSize)
        {
            TVector2D half = defaultSize.Multiply(0.5 * scale).Absolute();
            Min = position.Remove(half);
            Max = position.Add(half);
        }

        public static implicit operator TBoundingBox2D_F(TBoundingBox2D b)
        {
            TBoundingBox2D_F ret;
            ret.Min = b.Min;
            ret.Max = b.Max;
            return ret;
        }

        public static TBoundingBox2D CreateNull()
        {
            TBoundingBox2D ret;
            ret.Min = new TVector2D(double.PositiveInfinity, double.PositiveInfinity);
            ret.Max = new TVector2D(double.NegativeInfinity, double.NegativeInfinity);
            return ret;
        }

        public static TBoundingBox2D Combine(TBoundingBox2D b1, TBoundingBox2D b2)
        {
            return b1.Grow(b2);
        }

        public bool IsNull()
        {
            return Min.X > Max.X || Min.Y > Max.Y;
        }

        public TVector2D Center
        {
            get { return new TVector2D(0.5 * (Min.X + Max.X), 0.5 * (Min.Y + Max.Y)); }
        }

        public TVector2D MinXMaxY
        {
            get { return new TVector2D(Min.X, Max.Y); }
        }

        public TVector2D MaxXMinY
        {
            get { return new TVector2D(Max.X, Min.Y); }
        }

        /// <summary>
        /// Compass corners, north being the Max.Y side and east the Max.X side.
        /// </summary>
        public TVector2D NorthEast
        {
            get { return Max; }
        }

        public TVector2D NorthWest
        {
            get { return MinXMaxY; }
        }

        public TVector2D SouthEast
        {
            get { return MaxXMinY; }
        }

        public TVector2D SouthWest
        {
            get { return Min; }
        }

        public double MinLength()
        {
            return Math.Min(Max.X - Min.X, Max.Y - Min.Y);
        }

        public double MaxLength()
        {
            return Math.Max(Max.X - Min.X, Max.Y - Min.Y);
        }

        /// <summary>
        /// The square with the same centre whose side is the longer side of this box.
        /// </summary>
        public TBoundingBox2D Square()
        {
            return new TBoundingBox2D(Center, 0.5 * MaxLength());
        }

        public TBoundingBox2D Grow(TVector2D p)
        {
            TBoundingBox2D ret;
            ret.Min = new TVector2D(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y));
            ret.Max = new TVector2D(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y));
            return ret;
        }

        public TBoundingBox2D Grow(TBoundingBox2D b)
        {
            TBoundingBox2D ret;
            ret.Min = new TVector2D(Math.Min(Min.X, b.Min.X), Math.Min(Min.Y, b.Min.Y));
            ret.Max = new TVector2D(Math.Max(Max.X, b.Max.X), Math.Max(Max.Y, b.Max.Y));
            return ret;
        }

        /// <summary>
        /// Moves every side outward by margin.
        /// </summary>
        public TBoundingBox2D Grow(double margin)
        {
            TBoundingBox2D ret;
            ret.Min = new TVector2D(Min.X - margin, Min.Y - margin);
            ret.Max = new TVector2D(Max.X + margin, Max.Y + margin);
            return ret;
        }

        /// <summary>
        /// The box with a margin of fat on every side, as the bounding-box trees store it.
        /// </summary>
        public TBoundingBox2D Fat(double fat)
        {
            return Grow(fat);
        }

        public TBoundingBox2D Combine(TBoundingBox2D b)
        {
            return Grow(b);
        }

        /// <summary>
        /// Borders count as inside.
        /// </summary>
        public bool Contains(TVector2D p)
        {
            return p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y;
        }

        public bool Contains(TBoundingBox2D b)
        {
            return b.Min.X >= Min.X && b.Max.X <= Max.X && b.Min.Y >= Min.Y && b.Max.Y <= Max.Y;
        }

        /// <summary>
        /// Touching boxes intersect.
        /// </summary>
        public bool Intersect(TBoundingBox2D b)
        {
            return Min.X <= b.Max.X && b.Min.X <= Max.X && Min.Y <= b.Max.Y && b.Min.Y <= Max.Y;
        }

        /// <summary>
        /// Whether the disc of the given radius around center touches the box.
        /// </summary>
        public bool Intersect(TVector2D center, double radius)
        {
            TVector2D closest = SetInside(center);
            return THelperGeom.SquaredDistance2D(closest, center) <= radius * radius;
        }

        /// <summary>
        /// Whether the polygon's area (or line, when open) and the box share a point: a vertex in
        /// the box, the box inside the closed polygon, or a side crossing a side of the box.
        /// </summary>
        public bool Intersect(TPolygon2D polygon)
        {
            if (polygon.Count == 0 || !Intersect(polygon.GetBoundingBox()))
            {
                return false;
            }
            for (int i = 0; i < polygon.Count; i++)
            {
                if (Contains(polygon.GetPoint(i)))
                {
                    return true;
                }
            }
            if (polygon.Contains(Center))
            {
                return true;
            }
            TVector2D[] corners = new TVector2D[] { Min, MaxXMinY, Max, MinXMaxY };
            foreach (TSegment2D segment in polygon.GetSegmentList())
            {
                for (int i = 0; i < 4; i++)
                {
                    if (THelperGeom.DoesSegmentIntersectionExist(segment.P1, segment.P2, corners[i], corners[(i + 1) % 4]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The point of the box closest to p: p itself when inside, else p clamped to the box.
        /// </summary>
        public TVector2D SetInside(TVector2D p)
        {
            return new TVector2D(Math.Max(Min.X, Math.Min(Max.X, p.X)), Math.Max(Min.Y, Math.Min(Max.Y, p.Y)));
        }

        public bool IsEqual(TBoundingBox2D b)
        {
            return Min.IsEqual(b.Min) && Max.IsEqual(b.Max);
        }

        public string ToDisplayableString()
        {
            return "(" + Min.ToDisplayableString() + ")-(" + Max.ToDisplayableString() + ")";
        }
    }
}
