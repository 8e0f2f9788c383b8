using System;
using System.Text;
using Common.Generic;
using Common.Helper;

namespace Common.Geom
{
    /// <summary>
    /// A list of points joined in order; a closed polygon also joins the last point to the first
    /// and has an inside, an open one is only a line. As a string: "o|x:y|x:y..." where o is "1"
    /// for open and "0" for closed.
    /// </summary>
    public class TPolygon2D
    {
        readonly TList<TVector2D> m_PointList = new TList<TVector2D>();
        bool m_IsOpen;

        public int Count
        {
            get { return m_PointList.Count; }
        }

        public bool IsOpen
        {
            get { return m_IsOpen; }
        }

        public void SetOpen(bool isOpen)
        {
            m_IsOpen = isOpen;
        }

        public void AddPoint(TVector2D p)
        {
            m_PointList.Add(p);
        }

        public void AddPoint(double x, double y)
        {
            m_PointList.Add(new TVector2D(x, y));
        }

        public TVector2D GetPoint(int i)
        {
            return m_PointList[i];
        }

        /// <summary>
        /// Consecutive points make the segments, and a closed polygon adds a last-to-first one.
        /// </summary>
        public TList<TSegment2D> GetSegmentList()
        {
            TList<TSegment2D> list = new TList<TSegment2D>();
            for (int i = 0; i < m_PointList.Count - 1; i++)
            {
                list.Add(new TSegment2D(m_PointList[i], m_PointList[i + 1]));
            }
            if (!m_IsOpen && m_PointList.Count > 1)
            {
                list.Add(new TSegment2D(m_PointList[m_PointList.Count - 1], m_PointList[0]));
            }
            return list;
        }

        public TBoundingBox2D GetBoundingBox()
        {
            TBoundingBox2D ret = TBoundingBox2D.CreateNull();
            foreach (TVector2D p in m_PointList)
            {
                ret = ret.Grow(p);
            }
            return ret;
        }

        /// <summary>
        /// Even-odd rule: a horizontal ray from p crosses the sides an odd number of times when p
        /// is inside. An open polygon contains nothing.
        /// </summary>
        public bool Contains(TVector2D p)
        {
            if (m_IsOpen)
            {
                return false;
            }
            bool inside = false;
            for (int i = 0, j = m_PointList.Count - 1; i < m_PointList.Count; j = i++)
            {
                TVector2D a = m_PointList[i];
                TVector2D b = m_PointList[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// True when every point of the other polygon is inside this one and no sides cross.
        /// </summary>
        public bool Contains(TPolygon2D polygon)
        {
            for (int i = 0; i < polygon.Count; i++)
            {
                if (!Contains(polygon.GetPoint(i)))
                {
                    return false;
                }
            }
            TList<TSegment2D> segmentList = GetSegmentList();
            foreach (TSegment2D other in polygon.GetSegmentList())
            {
                foreach (TSegment2D segment in segmentList)
                {
                    if (THelperGeom.DoesSegmentIntersectionExist(segment.P1, segment.P2, other.P1, other.P2))
                    {
                        return false;
                    }
                }
            }
            return polygon.Count > 0;
        }

        /// <summary>
        /// Whether a disc of the given radius around position touches a side of the polygon (a
        /// side closer than radius; being inside is tested apart, and the land polygon holds
        /// every point). closestPoint is the nearest point of the sides; when needClosestPoint is
        /// false the search stops at the first side found near.
        /// </summary>
        public bool IsPointNearPolygon(TVector2D position, double radius, double epsilon, bool needClosestPoint, out TVector2D closestPoint)
        {
            closestPoint = position;
            bool isNear = false;
            double bestSquaredDistance = double.MaxValue;
            foreach (TSegment2D segment in GetSegmentList())
            {
                TVector2D projection;
                double squaredDistance = THelperGeom.DistancePointSegmentSquared(position, segment.P1, segment.P2, epsilon, out projection);
                if (squaredDistance < bestSquaredDistance)
                {
                    bestSquaredDistance = squaredDistance;
                    closestPoint = projection;
                }
                if (squaredDistance < radius * radius)
                {
                    isNear = true;
                    if (!needClosestPoint)
                    {
                        return true;
                    }
                }
            }
            return isNear;
        }

        /// <summary>
        /// Cheap test on the bounding boxes: true when their gap, in the larger of x and y, is
        /// below distance. Polygons that far apart can be skipped.
        /// </summary>
        public bool IsDistanceNorme1LessThan(TPolygon2D polygon, double distance)
        {
            TBoundingBox2D b1 = GetBoundingBox();
            TBoundingBox2D b2 = polygon.GetBoundingBox();
            double gapX = Math.Max(b2.Min.X - b1.Max.X, b1.Min.X - b2.Max.X);
            double gapY = Math.Max(b2.Min.Y - b1.Max.Y, b1.Min.Y - b2.Max.Y);
            return Math.Max(gapX, gapY) < distance;
        }

        public TPolygon2D Scale(TVector2D scale)
        {
            TPolygon2D ret = new TPolygon2D();
            ret.SetOpen(m_IsOpen);
            foreach (TVector2D p in m_PointList)
            {
                ret.AddPoint(p.Scale(scale));
            }
            return ret;
        }

        public TPolygon2D Translate(TVector2D translate)
        {
            TPolygon2D ret = new TPolygon2D();
            ret.SetOpen(m_IsOpen);
            foreach (TVector2D p in m_PointList)
            {
                ret.AddPoint(p.Add(translate));
            }
            return ret;
        }

        public string ToDisplayableString()
        {
            StringBuilder str = new StringBuilder(m_IsOpen ? "1" : "0");
            foreach (TVector2D p in m_PointList)
            {
                str.Append("|");
                str.Append(p.ToDisplayableString());
            }
            return str.ToString();
        }

        /// <summary>
        /// True for "o|x:y..." with o being "0" or "1" and at least one point.
        /// </summary>
        public static bool IsStringAPolygon(string str)
        {
            if (str == null)
            {
                return false;
            }
            string[] tokens = str.Split('|');
            if (tokens.Length < 2 || (tokens[0] != "0" && tokens[0] != "1"))
            {
                return false;
            }
            for (int i = 1; i < tokens.Length; i++)
            {
                if (!TVector2D.IsVectorAsString(tokens[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reverse of the string form; any first token other than "1" gives a closed polygon.
        /// </summary>
        public static TPolygon2D ConvertStringToPolygon(string str)
        {
            TPolygon2D polygon = new TPolygon2D();
            string[] tokens = str.Split('|');
            polygon.SetOpen(tokens[0] == "1");
            for (int i = 1; i < tokens.Length; i++)
            {
                polygon.AddPoint(new TVector2D(tokens[i]));
            }
            return polygon;
        }
    }
}
