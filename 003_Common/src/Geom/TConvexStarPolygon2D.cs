namespace Common.Geom
{
	using System; 
	using System.Collections.Generic;

	using Common.Helper;

	/// <summary>
	/// Star polygon around Center: vertices are kept sorted by angle from Center so a query only
	/// tests the one edge whose angular range holds the query angle.
	/// </summary>
	public class TConvexStarPolygon2D : TSuper, IComparer<TAngleAndPoint>
	{
		public readonly TVector2D_F Center;

		TAngleAndPoint[] m_AngleAndPointArray;
		bool m_IsSorted;
		int m_Count;
		/// <summary>
		/// Number of stored points per radian; SortByAngle sets it and IsInside uses it to guess
		/// the array slot from an angle.
		/// </summary>
		float m_AngleStep;

		/// <summary>
		/// Squared distance from Center to the nearest added point; starts at 10000000 so the first
		/// point always replaces it.
		/// </summary>
		float m_FreeRadiusSquared;

		public int Count
		{
			get
			{
				return m_Count;
			}
		}
		public float FreeRadiusSquared
		{
			get
			{
				return m_FreeRadiusSquared;
			}
		}


		/// <summary>
		/// maxSize is a hard capacity: AddPoint past it throws IndexOutOfRangeException because the
		/// array never grows.
		/// </summary>
		public TConvexStarPolygon2D(TVector2D_F center, int maxSize)
			: base()
		{
			Center = center;
			m_AngleAndPointArray = new TAngleAndPoint[maxSize];
			m_Count = 0;
			m_FreeRadiusSquared = 10000000f;
		}

		/// <summary>
		/// Clears the sorted flag, so SortByAngle must run again before any IsInside query.
		/// </summary>
		public void AddPoint(TVector2D_F p)
		{
			TVector2D_F v = p.Remove(Center); 

			float angle = v.Angle(); 

			// Any point with a squared distance below this is closer than every vertex, which
			// callers can use as a cheap inside test before the edge test.
			if (v.NormeSquared() < m_FreeRadiusSquared)
				m_FreeRadiusSquared = v.NormeSquared();

			m_AngleAndPointArray[m_Count] = new TAngleAndPoint(
				angle,
				p);
			m_Count++;

			m_IsSorted = false;
		}

		public void SortByAngle()
		{
			// Sorts only the first m_Count slots; the unused tail of the array keeps its default
			// entries.
			Array.Sort(m_AngleAndPointArray, 0, m_Count, this);
			
			// Count divided by 2*pi, e.g. 8 points gives about 1.27 slots per radian, so angle +
			// pi maps to a slot index assuming points are spread evenly in angle.
			m_AngleStep = Convert.ToSingle(m_Count / (Math.PI * 2.0));

			m_IsSorted = true;
		}

		/// <summary>
		/// Requires SortByAngle to have run and Count &gt;= 2; the angle passed in must be v's
		/// angle around Center, in the same -pi..pi range the stored angles use.
		/// </summary>
		public bool IsInside_DoNotUseFreeRadius(TVector2D_F v, double angleInDoblonButBetterForPerf)
		{			
			double angle = angleInDoblonButBetterForPerf; 

			// Shifting by pi maps -pi..pi onto 0..2*pi, so the guess falls in 0..Count; Count
			// itself happens only at angle = pi and is clamped next.
			int intApprox = Convert.ToInt32(Math.Round((angle + Math.PI) * m_AngleStep));
			if (intApprox == m_Count)
				intApprox--;

			TAngleAndPoint angleAndPoint = m_AngleAndPointArray[intApprox];
			if (angleAndPoint.Angle >= angle) //on se trouve trop loin => on recule...
			{
				while (intApprox > 0 && angleAndPoint.Angle >= angle)
				{
					intApprox--;
					angleAndPoint = m_AngleAndPointArray[intApprox];
				}
				// The backward scan stops one slot past the target, so step forward to the first
				// point whose angle is >= the query.
				if (angleAndPoint.Angle < angle)
					intApprox++;

				if (intApprox > 0)
				{
					return !THelperGeom_F.DoesSegmentIntersectionExist(Center,
						v,
						m_AngleAndPointArray[intApprox].Point,
						m_AngleAndPointArray[intApprox - 1].Point,
						0.0001f);
				}
			}
			else //on se trouve trop près => on avance...
			{
				while (intApprox < m_Count - 1 && angleAndPoint.Angle < angle)
				{
					intApprox++;
					angleAndPoint = m_AngleAndPointArray[intApprox];
				}
				// Query angle is past every stored angle, so the bounding edge wraps from the last
				// point back to point 0 across the pi/-pi seam.
				if (intApprox == m_Count - 1 && angleAndPoint.Angle < angle) //special case: angle is always lower than the last angle, beware of the pi->-pi frontier!!!
				{
					intApprox = 0;
					angleAndPoint = m_AngleAndPointArray[intApprox];
				}
			}

			//In the general case, we just did the intApprox modifications to reach the closest point whose angle is equal or higher
			//So, given this point, we know for sure that the one just before either have an angle that is lower or is equal
			//In other words, the segment between intApprox and intApprox - 1 or m_Count - 1 is the only one we need to test for intersection precisely
			if (intApprox == 0) //special test because array[-1] is impossible
			{
				// Point 0 has no predecessor, so its edge pairs with the last point, closing the
				// polygon across the angle seam.
				return !THelperGeom_F.DoesSegmentIntersectionExist(Center,
					v,
					m_AngleAndPointArray[0].Point,
					m_AngleAndPointArray[m_Count - 1].Point,
					0.0001f);
			}
			else if (intApprox > 0)
			{
				return !THelperGeom_F.DoesSegmentIntersectionExist(Center,
					v,
					m_AngleAndPointArray[intApprox].Point,
					m_AngleAndPointArray[intApprox - 1].Point,
					0.0001f);
			}
			else
			{
				// Not reachable after the scans above, since intApprox stays at 0 or more; it
				// repeats the wrap-around edge test.
				return !THelperGeom_F.DoesSegmentIntersectionExist(Center,
					v,
					m_AngleAndPointArray[0].Point,
					m_AngleAndPointArray[m_Count - 1].Point,
					0.0001f);
			}
		}

		//IComparer<TAngleAndPoint> implementation
		public int Compare(TAngleAndPoint x, TAngleAndPoint y)
		{
			// Orders by angle ascending; equal angles compare as 0, so Array.Sort may leave
			// duplicates in any order.
			if (x.Angle > y.Angle)
				return 1;
			else if (x.Angle < y.Angle)
				return -1;
			else
				return 0;
		}
		//END OF: IComparer<TAngleAndPoint> implementation
	}
}
