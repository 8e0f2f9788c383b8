/*
 * Serializable polygon made of point structures plus an open flag. It can be converted to a
 * geometry TPolygon2D, to a segment list, and to and from a compact text form. The text form is
 * the open flag, 1 or 0, followed by X:Y pairs, all separated by '|'.
 */
using System;
using Common.Protocol;
using Common.ODX;
using Common.Generic;
using Common.Geom;
using System.Text;
using System.Globalization;

namespace Message.Common
{
	public class TMsgStructPolygon : TSuper
	{
		[ODX]
		public TList<TMsgStructPoint> PointList;

		// IsOpen == true do not create a segment between last and first point
		// IsOpen == false do create a segment between last and first point
		[ODX]
		public bool IsOpen;

		public TMsgStructPolygon ()
		{
		}

		/// <summary>
		/// Builds a new TPolygon2D on every read, so edits to the result never reach PointList. A
		/// null PointList yields an empty polygon that still carries IsOpen.
		/// </summary>
		public TPolygon2D Polygon
		{
			get {
				TPolygon2D polygon = new TPolygon2D ();
				polygon.SetOpen (IsOpen);
				if (PointList != null) {
					foreach (TMsgStructPoint msgPoint in PointList) {
						polygon.AddPoint (msgPoint.Point);
					}
				}
				return polygon;
			}
		}

		/// <summary>
		/// True only when at least one point exists; null and empty lists both return false.
		/// </summary>
		public bool IsPolygonOk ()
		{
			return ((PointList != null) && (PointList.Count > 0));
		}

		// "01|X:Y"
		public static string ConvertPolygonToString (TMsgStructPolygon polygon)
		{
			StringBuilder str = new StringBuilder ();
            if (polygon.IsOpen) {
                str.Append("1|");
            } else {
                str.Append("0|");
            }
			for (int i = 0; i < polygon.PointList.Count; i++) {
				TMsgStructPoint point = polygon.PointList [i];
				// InvariantCulture forces '.' as the decimal separator, and the parser also reads
				// with InvariantCulture, so values round-trip on any locale. For example, an open
				// polygon with points (0,0) and (1.5,2) becomes "1|0:0|1.5:2".
				str.Append (point.Point.X.ToString (CultureInfo.InvariantCulture));
				str.Append (":");
				str.Append (point.Point.Y.ToString (CultureInfo.InvariantCulture));
				if (i < polygon.PointList.Count - 1) {
					str.Append ("|");
				}
			}
			return str.ToString ();
		}

		public static TMsgStructPolygon ConvertStringToPolygon (string str)
		{
			TMsgStructPolygon polygon = new TMsgStructPolygon ();
			string[] result1 = str.Split ('|');
			// Only the exact token "1" marks the polygon open; any other token leaves it closed.
			if (result1 [0] == "1") {
				polygon.IsOpen = true;
			}
			polygon.PointList = new TList<TMsgStructPoint> (result1.Length - 1);
			for (int i = 1; i < result1.Length; i++) {
				TMsgStructPoint point = new TMsgStructPoint ();
				string[] result2 = result1 [i].Split (':');
				point.Point.X = Convert.ToDouble (result2[0], CultureInfo.InvariantCulture);
				point.Point.Y = Convert.ToDouble (result2 [1], CultureInfo.InvariantCulture);
				polygon.PointList.Add (point);
			}
			return polygon;
		}

		public TList<TSegment2D> CalculateSegmentList()
		{
			TList<TSegment2D> list = new TList<TSegment2D>();

			// Fewer than two points gives an empty list. Otherwise consecutive points are joined,
			// and a closed polygon adds a last-to-first segment. Three points therefore give two
			// segments when open and three when closed.
			if (PointList.Count > 1) {
				for (int i = 0; i < PointList.Count - 1; i++) {
					list.Add (new TSegment2D (PointList [i].Point, PointList [i+1].Point));
				}
				if (! IsOpen) {
					list.Add (new TSegment2D (PointList [PointList.Count - 1].Point, PointList [0].Point));
				}
			}
			return list;
		}
	}
}
