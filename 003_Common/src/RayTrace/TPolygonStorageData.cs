/*
 * Immutable record of one obstacle polygon for the ray tracer: its segments, the owning unit, and
 * whether the polygon fully blocks vision.
 */
using System.Collections.Generic;
using Common.Geom;
using Common.Player;
using Common.RealTime;
using Common.Generic;
using Common.Unit;
using Common.Helper;
using System.Collections;

namespace Common.RayTrace
{
    public class TPolygonStorageData : TSuper
    {
        public readonly TSegment2D_F[] SegmentList;
        public readonly bool IsVisionFullyBlocked;
        public readonly TPolygon2D_F Polygon;
        public readonly TUnit Unit;

        /// <summary>
        /// The source sequence is enumerated once into a TList and then copied into a new array, so
        /// SegmentList has a fixed length and later additions to the source sequence do not show up
        /// in it.
        /// </summary>
        public TPolygonStorageData(IEnumerable<TSegment2D_F> segmentList, bool isVisionFullyBlocked, TPolygon2D_F polygon, TUnit unit)
        {
            TList<TSegment2D_F> l = new TList<TSegment2D_F>();
            l.AddRange(segmentList);
            SegmentList = new TSegment2D_F[l.Count];
            int i = 0;
            foreach (TSegment2D_F s in l)
            {
                SegmentList[i] = s;
                i++;
            }
            IsVisionFullyBlocked = isVisionFullyBlocked;
            Polygon = polygon;
            Unit = unit;

        }
    }
}
