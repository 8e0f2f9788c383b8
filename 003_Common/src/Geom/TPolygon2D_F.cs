using Common.Generic;

namespace Common.Geom
{
    /// <summary>
    /// Single-precision twin of TPolygon2D, with the same string form.
    /// </summary>
    public class TPolygon2D_F
    {
        readonly TList<TVector2D_F> m_PointList = new TList<TVector2D_F>();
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

        public void AddPoint(TVector2D_F p)
        {
            m_PointList.Add(p);
        }

        public TVector2D_F GetPoint(int i)
        {
            return m_PointList[i];
        }

        /// <summary>
        /// Consecutive points make the segments, and a closed polygon adds a last-to-first one.
        /// </summary>
        public TList<TSegment2D_F> GetSegmentList()
        {
            TList<TSegment2D_F> list = new TList<TSegment2D_F>();
            for (int i = 0; i < m_PointList.Count - 1; i++)
            {
                list.Add(new TSegment2D_F(m_PointList[i], m_PointList[i + 1]));
            }
            if (!m_IsOpen && m_PointList.Count > 1)
            {
                list.Add(new TSegment2D_F(m_PointList[m_PointList.Count - 1], m_PointList[0]));
            }
            return list;
        }

        public TBoundingBox2D_F GetBoundingBox()
        {
            TBoundingBox2D_F ret = TBoundingBox2D_F.CreateNull();
            foreach (TVector2D_F p in m_PointList)
            {
                ret = ret.Grow(p);
            }
            return ret;
        }

        /// <summary>
        /// Even-odd rule: a horizontal ray from p crosses the sides an odd number of times when p
        /// is inside. An open polygon contains nothing.
        /// </summary>
        public bool Contains(TVector2D_F p)
        {
            if (m_IsOpen)
            {
                return false;
            }
            bool inside = false;
            for (int i = 0, j = m_PointList.Count - 1; i < m_PointList.Count; j = i++)
            {
                TVector2D_F a = m_PointList[i];
                TVector2D_F b = m_PointList[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        public TPolygon2D_F Scale(TVector2D_F scale)
        {
            TPolygon2D_F ret = new TPolygon2D_F();
            ret.SetOpen(m_IsOpen);
            foreach (TVector2D_F p in m_PointList)
            {
                ret.AddPoint(p.Scale(scale));
            }
            return ret;
        }

        public TPolygon2D_F Translate(TVector2D_F translate)
        {
            TPolygon2D_F ret = new TPolygon2D_F();
            ret.SetOpen(m_IsOpen);
            foreach (TVector2D_F p in m_PointList)
            {
                ret.AddPoint(p.Add(translate));
            }
            return ret;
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
                if (!TVector2D_F.IsVectorAsString(tokens[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reverse of the string form; any first token other than "1" gives a closed polygon.
        /// </summary>
        public static TPolygon2D_F ConvertStringToPolygon(string str)
        {
            TPolygon2D_F polygon = new TPolygon2D_F();
            string[] tokens = str.Split('|');
            polygon.SetOpen(tokens[0] == "1");
            for (int i = 1; i < tokens.Length; i++)
            {
                polygon.AddPoint(new TVector2D_F(tokens[i]));
            }
            return polygon;
        }
    }
}
