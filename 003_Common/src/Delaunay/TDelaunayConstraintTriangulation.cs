using System;
using System.Collections.Generic;
using Common.Geom;
using Common.RealTime;
using Common.World;
using Common.Generic;
using Common.Interface;
using Common.Helper;

namespace Common.Delaunay
{
	public class TDelaunayConstraintTriangulation : TSuper
	{
		#region attribute

		private Object                m_CriticalSection = new Object();

		public readonly double        XMin;
		public readonly double        YMin;
		public readonly double        XMax;
		public readonly double        YMax;
		private readonly double       m_BiggestRadius;
		private readonly double       m_Epsilon;
		private readonly TDelaunayMesh     m_Mesh;
		private readonly TDelaunaySymEdge  m_First;

		private bool                  m_IsInitialized;
		private readonly IGIS<TDelaunayPolygon>    m_PolygonGrid;
		private readonly IGIS<TBox<TSegment2D>>    m_SegmentGrid;
		private readonly TDictionary<TDelaunayPolygon, TList<TBox<TSegment2D>>> m_DicoPolygonToSegmentList;

		private readonly double       m_QuantumGranularity;

		private readonly TDelaunayPolygon       m_PolygonLand;

		#endregion

		/// <summary>
		/// Builds an outer frame 20% of the larger map extent beyond each side, then inserts the
		/// map rectangle as the land constraint. For a 100 x 50 map the frame corners sit 20 units
		/// outside, so every inserted point falls strictly inside the mesh.
		/// </summary>
		public TDelaunayConstraintTriangulation(double xMin, double yMin, double xMax, double yMax, double biggestRadius, double epsilon)
		{
			m_IsInitialized = false;
			m_PolygonGrid = new TBoundingBox2DTree<TDelaunayPolygon>(1.0);
			m_SegmentGrid = new TBoundingBox2DTree<TBox<TSegment2D>>(0.1);
			m_DicoPolygonToSegmentList = new TDictionary<TDelaunayPolygon, TList<TBox<TSegment2D>>>();

			XMin = xMin;
			XMax = xMax;
			YMin = yMin;
			YMax = yMax;
			m_QuantumGranularity = 16.0;
			m_BiggestRadius = biggestRadius;
			m_Epsilon = epsilon;
			m_Mesh = new TDelaunayMesh(XMin, YMin, XMax, YMax, epsilon);

			double distance = Math.Max(XMax - XMin, YMax - YMin) * 0.2;
			TDelaunaySymEdge se = m_Mesh.Init();

			se.Vertex.SetCoord(xMax + distance, yMax + distance);
			se.Nxt.Vertex.SetCoord(xMin - distance, yMax + distance);
			se = m_Mesh.mev(se);

			se.Vertex.SetCoord(xMax + distance, yMin - distance);
			se = m_Mesh.mev(se);

			se.Vertex.SetCoord(xMin - distance, yMin - distance);
			m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se, se.Nxt.Nxt.Nxt);
			m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se, se.Nxt.Nxt);         // pour créer l'edge se.pri et se.pri.sym. se.nxt = se.pri est toujours bon
			m_First = se;

			// The land polygon is inserted while m_IsInitialized is still false, so
			// PropagateDelaunay makes no flips for it. The flag is set only after the land edges
			// are constrained.
			lock (m_CriticalSection)
			{
				// A line constrainted that represents the Land. All polygons must be inside it.
				m_PolygonLand = new TDelaunayPolygon(isStaticGroundOccupation: false);
				m_PolygonLand.Polygon.AddPoint(XMin, YMin);
				m_PolygonLand.Polygon.AddPoint(XMin, YMax);
				m_PolygonLand.Polygon.AddPoint(XMax, YMax);
				m_PolygonLand.Polygon.AddPoint(XMax, YMin);
				m_PolygonLand.Polygon.SetOpen(false);

				// A null logger means any exception during this first insertion is swallowed
				// without a trace.
				InsertPolygon(m_PolygonLand,null);
				m_Mesh.SetInitialized();
				m_IsInitialized = true;
			}

		}

		#region intern

		/// <summary>
		/// use to know if the positions are the same with the method AdjustPositionWithGranilarity
		/// </summary>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <returns></returns>
		public bool IsSamePositionWithGranularity(TVector2D v1, TVector2D v2)
		{
			// Both points go through the same truncation as inserted polygons. 1.01 and 1.05 both
			// map to 1.0 and count as equal, while 1.06 maps to 1.0625.
			v1 = AdjustPositionWithGranularity(v1);
			v2 = AdjustPositionWithGranularity(v2);
			return (v1.X == v2.X && v1.Y == v2.Y);
		}

		[Obsolete("Warning only for test (be careful, not synchronized)")]
		public TDelaunayMesh _GetMeshNotSynchronized_WARNING()
		{
			return m_Mesh;
		}

		#endregion

		#region delaunay public method

		/// <summary>
		/// if p is not inside the mapscene, it returns the closest inside point
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public TVector2D SetInside(TVector2D p)
		{
			// Points are pulled m_Epsilon inside the border, while IsInside accepts points up to
			// m_Epsilon outside.
			if (p.X < XMin + m_Epsilon) p.X = XMin + m_Epsilon;
			if (p.X > XMax - m_Epsilon) p.X = XMax - m_Epsilon;
			if (p.Y < YMin + m_Epsilon) p.Y = YMin + m_Epsilon;
			if (p.Y > YMax - m_Epsilon) p.Y = YMax - m_Epsilon;
			return p;
		}

		/// <summary>
		/// returns true if the point inside the mapscene
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public bool IsInside(TVector2D p)
		{
			return (p.X >= XMin - m_Epsilon && p.X <= XMax + m_Epsilon && p.Y >= YMin - m_Epsilon && p.Y <= YMax + m_Epsilon);
		}

		public bool IsPointNearConstraint(TVector2D position, double radius, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull)
		{
			TVector2D closestConstraintPoint;
			return IsPointNearConstraint(position, radius, needClosestConstraintPoint: false, restrictedCollisionSpaceOrNull: restrictedCollisionSpaceOrNull, closestConstraintPoint: out closestConstraintPoint);
		}

		/// <summary>
		/// Warning : this method and public polygons may be updated simultaneously by
		/// the render thread and the simulation thread.
		/// So don't use the result to determine if a moving unit is in front
		/// of something or not.
		/// It only returns if the point is already in a ground consumptor.
		/// If unsure, filtered-out already occupied cells.
		/// </summary>
		/// <param name="polygon"></param>
		/// <returns></returns>
		public bool IsInsideStaticPolygon(TDelaunayPolygon polygon)
		{
			lock (m_CriticalSection)
			{
				// Only static ground occupations count, and only when they fully contain the
				// polygon.
				foreach (TDelaunayPolygon resultPolygon in m_PolygonGrid.Select(polygon.Polygon.GetBoundingBox()))
				{
					if (resultPolygon.IsStaticGroundOccupation && resultPolygon.Polygon.Contains(polygon.Polygon))
					{
						return true;
					}
				}

				return false;
			} // lock
		}

		/// <summary>
		/// Execution must be less than 35ms (35ms is the limit of an update iteration)
		/// Insert all points and add polygon to data
		/// </summary>
		/// <param name="polygon"></param>
		/// <param name="loggerOrNull"></param>
		public void InsertPolygon(TDelaunayPolygon polygon, ILog loggerOrNull)
		{
			lock (m_CriticalSection)
			{
				try
				{
					TPerf.Start("CDT: InsertPolygon");

					// Populates the grids.
					m_PolygonGrid.Add(polygon, polygon.Polygon.GetBoundingBox());

					// Populates the quadTree dedicated to find closest segments to another segment.
					m_DicoPolygonToSegmentList[polygon] = new TList<TBox<TSegment2D>>();
					foreach (TSegment2D segment in polygon.Polygon.GetSegmentList())
					{
						var holderSegment = new TBox<TSegment2D>(segment);
						m_DicoPolygonToSegmentList[polygon].Add(holderSegment);
						m_SegmentGrid.Add(holderSegment, segment.GetBoundingBox());
					}

					// Now does the real job to add a polygon to the map.
					polygon.Polygon = AdjustWithGranularity(polygon.Polygon);

					TDelaunayFace b = null;
					for (int i = 0; i < polygon.Polygon.Count; i++)
					{
						TVector2D p = polygon.Polygon.GetPoint(i);
						// The face of the last inserted vertex seeds the next location, which
						// keeps the point walk short. A null seed is accepted but slower.
						TDelaunayVertex v=InsertPoint(p, b);
						b = v.SymEdge.Face;

						polygon.VertexList.Add(v);
					}
					// Neighbour projections are inserted before any segment, so the constraint
					// edges are built over vertices that already exist.
					this.InsertPointsOnOtherEdge(polygon, b);

					// An open polygon of n points gives n-1 constrained segments. A closed one
					// also gets the closing segment from the last point back to the first.
					for (int i = 0; i < polygon.Polygon.Count - 1; i++)
					{
						InsertSegment(polygon.Polygon.GetPoint(i), polygon.Polygon.GetPoint(i + 1), polygon, b);
					}

					if (!polygon.Polygon.IsOpen)
					{
						InsertSegment(polygon.Polygon.GetPoint(polygon.Polygon.Count - 1), polygon.Polygon.GetPoint(0), polygon, b);
					}

					TPerf.Stop("CDT: InsertPolygon");
				}
				catch (Exception exception)
				{
					if (loggerOrNull != null) { loggerOrNull.LogException(exception, () => "TCDT.InsertPolygon"); }
				}
			} // lock
		}

		/// <summary>
		/// Execution is really fast because difficult job (remove just contraint, etc) is not done yet.
		/// Remove from lists and dedicated data structures.
		/// </summary>
		/// <param name="polygon"></param>
		/// <param name="loggerOrNull"></param>
		public void RemovePolygon(TDelaunayPolygon polygon, ILog loggerOrNull)
		{
			lock (m_CriticalSection)
			{
				try
				{
					TPerf.Start("CDT: RemovePolygon");

					// Do the critical job
					RemovePointsOnOtherEdge(polygon);

					TList<TDelaunayVertex> listVertex;
					TList<TDelaunaySymEdge> listEdge;
					// The polygon's vertices and edges are gathered before any constraint is
					// removed. The walk follows edges that still carry this polygon's constraint,
					// so the order matters.
					RetrieveAllVertexAndEdgeOfPolygon(polygon, out listVertex, out listEdge);
					foreach (TDelaunaySymEdge se in listEdge)
					{
						if (se.Edge.HasConstraint(polygon))
						{
							se.Edge.RemoveConstraint(polygon);
						}
					}
					// remove the vertices and keep the triangulation delaunay
					foreach (TDelaunayVertex v in listVertex)
					{
						RemoveVertex_IFP(v);
					}

					TPerf.Stop("CDT: RemovePolygon");
				}
				catch (Exception exception)
				{
					if (loggerOrNull != null ) { loggerOrNull.LogException(exception, () => "TCDT.RemovePolygon"); }
				}
				finally
				{
					/* Now remove from the lists or from dedicated structures. */
					m_PolygonGrid.Remove(polygon);
					foreach (TBox<TSegment2D> segment in m_DicoPolygonToSegmentList[polygon])
					{
						m_SegmentGrid.Remove(segment);
					}
					m_DicoPolygonToSegmentList.Remove(polygon);
				}
			} // lock
		}

		/// <summary>
		/// use to find a path with polygon or edge contraint
		/// </summary>
		/// <param name="iniface"></param>
		/// <param name="pBegin"></param>
		/// <param name="pEnd"></param>
		/// <param name="radius"></param>
		/// <param name="nbIterLimit"></param>
		/// <returns></returns>
		///
		[Obsolete("Warning : not stable, but really faster than TAstarDelaunay, thus a fastpath")]
		private bool FastIsNotConstraintInArc(TArc2DWithRadius arc)
		{
			lock (m_CriticalSection)
			{
				TBoundingBox2D bb = arc.GetBoundingBox();
				foreach (TDelaunayPolygon polygon in m_PolygonGrid.Select(bb))
				{
					// Any overlap of the arc's box with a non-land polygon rejects the arc. This
					// is coarser than an exact test.
					if (polygon != m_PolygonLand && bb.Intersect(polygon.Polygon))
					{
						return false;
					}
				}

				return true;
			}
		}

		public TDelaunayPath FindPath(TDelaunayFace iniface, TVector2D pBegin, TVector2D pEnd, double radius, int nbIterLimit)
		{
			lock (m_CriticalSection)
			{
				// Only a blocked straight line triggers the mesh search. Otherwise a direct
				// two-point path is returned without visiting the mesh.
				if (IsStraightPathBlockedByConstraint(pBegin, pEnd, radius))
				{
					return m_Mesh.FindPath(iniface, pBegin, pEnd, radius, this.FastIsNotConstraintInArc, nbIterLimit);
				}

				TDelaunayPath straightPath = new TDelaunayPath(pBegin, pEnd, radius, m_Epsilon);
				straightPath.Prepare(m_Epsilon, m_Mesh);
				return straightPath;
			}
		}

		/// <summary>
		/// use to obtain all the edge
		/// </summary>
		/// <param name="edgeListWithConstraint"></param>
		/// <param name="edgeListWithoutConstraint"></param>
		[Obsolete("Warning : not use except for test")]
		public void GetAllEdge(out TList<TDelaunayEdge> edgeListWithConstraint, out TList<TDelaunayEdge> edgeListWithoutConstraint)
		{
			lock (m_CriticalSection)
			{
				m_Mesh.GetAllEdge(out edgeListWithConstraint, out edgeListWithoutConstraint);
			}
		}

		[Obsolete("Warning : not use except for test")]
		public void FullCheck()
		{
			lock (m_CriticalSection)
			{
				m_Mesh.FullCheck();
			}
		}

		public bool IsStraightPathBlockedByConstraint(TVector2D position1, TVector2D position2, double radius)
		{
			lock (m_CriticalSection)
			{
				// Squared distances avoid square roots. A segment counts as blocking when it is
				// strictly closer than radius.
				double radiusSquared = radius * radius;
				// The query box spans the two positions, grown by radius, so segments within
				// radius of the path are candidates.
				foreach (var holder in m_SegmentGrid.Select(new TBoundingBox2D(position1, position2).Grow(radius)))
				{
					if (THelperGeom.DistanceSegmentSegmentSquared(position1, position2, holder.Object.P1, holder.Object.P2) < radiusSquared)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPointNearConstraint(TVector2D position, double radius, bool needClosestConstraintPoint, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull, out TVector2D closestConstraintPoint)
		{
			lock (m_CriticalSection)
			{
				bool result = IsPointNearPolygon(position, radius, needClosestConstraintPoint, restrictedCollisionSpaceOrNull, out closestConstraintPoint);
				return result;
			} // lock
		}

		private bool IsPointNearPolygon(TVector2D position, double radius, bool needClosestConstraintPoint, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull, out TVector2D closestConstraintPoint)
		{
			bool b = false;
			// The far sentinel makes the first near polygon always replace it when the closest
			// point is wanted.
			closestConstraintPoint = new TVector2D(100000000, 100000000);
			TBoundingBox2D bb = new TBoundingBox2D(position, radius);
			// The restricted snapshot is used only when its box fully contains the query box.
			// Otherwise the full grid is searched.
			if (restrictedCollisionSpaceOrNull != null &&
				 restrictedCollisionSpaceOrNull.RestrictedBoundingBox.Contains(bb))
			{
				var results = new TListStruct10<TDelaunayPolygon>();
				restrictedCollisionSpaceOrNull.RestrictedPolygonGrid.Select(bb, ref results);
				for (int i = 0; i < results.Count; ++i)
				{
					TDelaunayPolygon result = results[i];
					TPolygon2D polygon2D = result.Polygon;
					TVector2D closestConstraintPointTemp;
					bool tmp = polygon2D.IsPointNearPolygon(position, radius, m_Epsilon, needClosestConstraintPoint, out closestConstraintPointTemp);
					if (tmp)
					{
						// needClosestConstraintPoint == false have priority
						if (!needClosestConstraintPoint)
						{
							closestConstraintPoint = closestConstraintPointTemp;
							return true;
						}

						// That is not always the point but a good approximation is fine for this need.
						double distPointPreviousConstraint = THelperGeom.SquaredDistance2D(position, closestConstraintPoint);
						double distPointNewConstraint = THelperGeom.SquaredDistance2D(position, closestConstraintPointTemp);
						if (distPointPreviousConstraint > distPointNewConstraint)
						{
							closestConstraintPoint = closestConstraintPointTemp;
						}

						b = true;
					}
				}

				return b;
			}

			foreach (TDelaunayPolygon resultPolygon in m_PolygonGrid.Select(bb))
			{
				TPolygon2D polygon2D = resultPolygon.Polygon;
				TVector2D closestConstraintPointTemp;
				bool tmp = polygon2D.IsPointNearPolygon(position, radius, m_Epsilon, needClosestConstraintPoint, out closestConstraintPointTemp);
				if (tmp)
				{
					// needClosestConstraintPoint == false have priority
					if (!needClosestConstraintPoint)
					{
						closestConstraintPoint = closestConstraintPointTemp;
						return true;
					}

					// That is not always the point but a good approximation is fine for this need.
					double distPointPreviousConstraint = THelperGeom.SquaredDistance2D(position, closestConstraintPoint);
					double distPointNewConstraint  = THelperGeom.SquaredDistance2D(position, closestConstraintPointTemp);
					if (distPointPreviousConstraint > distPointNewConstraint)
					{
						closestConstraintPoint = closestConstraintPointTemp;
					}

					b = true;
				}
			}
			return b;
		}

		/// <summary>
		/// This method does not take the lock.
		/// </summary>
		public bool IsSegmentNearConstraint(TVector2D startPosition, TVector2D endPosition, double radius, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull)
		{
			// The box is grown by radius, so segments within radius of either end are candidates.
			TBoundingBox2D bb = new TBoundingBox2D(startPosition, endPosition).Grow(radius);
			double radius2 = radius * radius;
			if (restrictedCollisionSpaceOrNull != null &&
				 restrictedCollisionSpaceOrNull.RestrictedBoundingBox.Contains(bb))
			{
				var results = new TListStruct10<TBox<TSegment2D>>();
				restrictedCollisionSpaceOrNull.RestrictedSegmentGrid.Select(bb, ref results);

				for (int i = 0; i < results.Count; ++i)
				{
					TBox<TSegment2D> result = results[i];
					if (THelperGeom.DistanceSegmentSegmentSquared(startPosition, endPosition, result.Object.P1, result.Object.P2) < radius2)
					{
						return true;
					}
				}
				return false;
			}

			foreach (var holder in m_SegmentGrid.Select(bb))
			{
				if (THelperGeom.DistanceSegmentSegmentSquared(startPosition, endPosition, holder.Object.P1, holder.Object.P2) < radius2)
				{
					return true;
				}
			}
			return false;
		}

		public bool FindClosestPointOutsideConstraint(TVector2D origin, TVector2D destination, double radius, double radiusLimit,
			System.Func<TVector2D, TRestrictedCollisionSpace, bool> additionalFilterOrNull, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull, out TVector2D modifiedOrigin)
		{
			// The lock is re-entrant, so the nested IsPointNearConstraint calls below do not
			// deadlock.
			lock (m_CriticalSection)
			{
				// The search runs when the origin fails the filter, lies inside a closed obstacle,
				// or lies within radius of one. Otherwise the origin is returned unchanged with
				// true.
				if (    additionalFilterOrNull != null && !additionalFilterOrNull(origin, restrictedCollisionSpaceOrNull)
					 || (IsPointInAConstraintPolygon(origin, restrictedCollisionSpaceOrNull) ||
						     IsPointNearConstraint(origin, radius, restrictedCollisionSpaceOrNull)
					     )
					)
				{
					// Rings grow by 0.1 * radius each step, up to about radiusLimit. With radius 2
					// and radiusLimit 5, numSteps is 25 and the last ring, step 24, is 4.8 from
					// the origin.
					int numSteps = System.Convert.ToInt32(System.Math.Ceiling(radiusLimit * 10.0 / radius));
					int numPoints = 32;
					// 32 directions per ring, 11.25 degrees apart. The first tested direction
					// points toward destination, then the search fans out alternately to each
					// side.
					TMatrix2D rotateStepClockWise = TMatrix2D.CreateRotate(Math.PI * 2.0 / numPoints);
					TMatrix2D rotateStepCounterClockWise = TMatrix2D.CreateRotate(-Math.PI * 2.0 / numPoints);
					TVector2D baseTowardPosition = destination.Remove(origin).NormalizeOrSetToDefault();
					for (int currentStep = 1; currentStep < numSteps; ++currentStep)
					{
						TVector2D deltaPositionTowardNotOccupiedPoint = baseTowardPosition.Multiply(0.1 * radius * currentStep);
						TVector2D rotatedDeltaPositionClockWise = deltaPositionTowardNotOccupiedPoint;
						TVector2D rotatedDeltaPositionCounterClockWise = deltaPositionTowardNotOccupiedPoint;
						for (int currentPoint = 0; currentPoint < numPoints; ++currentPoint)
						{
							TVector2D tempPosition = origin.Add(deltaPositionTowardNotOccupiedPoint);
							// Candidates outside the map, within m_Epsilon, are skipped before any
							// obstacle test.
							if (IsInside(tempPosition))
							{   //test if outside the mapscene
								if (additionalFilterOrNull == null || additionalFilterOrNull(tempPosition, restrictedCollisionSpaceOrNull))
								{
									if (    !IsPointInAConstraintPolygon(tempPosition, restrictedCollisionSpaceOrNull)
										 && !IsPointNearConstraint(tempPosition, radius, restrictedCollisionSpaceOrNull)
										)
									{
										modifiedOrigin = tempPosition;
										return true;
									}
								}
							}

							// prepare destination for next point to estimate
							// alternate: 1 forward, 1 backward, 1 forward, 1 backward
							if (currentPoint % 2 == 0)
							{
								rotatedDeltaPositionClockWise = rotateStepClockWise.Multiply(rotatedDeltaPositionClockWise);
								deltaPositionTowardNotOccupiedPoint = rotatedDeltaPositionClockWise;
							}
							else
							{
								rotatedDeltaPositionCounterClockWise = rotateStepCounterClockWise.Multiply(rotatedDeltaPositionCounterClockWise);
								deltaPositionTowardNotOccupiedPoint = rotatedDeltaPositionCounterClockWise;
							}
						}
					}
					// No free point within the limit: false is returned with the origin unchanged.
					modifiedOrigin = origin;
					return false;
				}

				// If it already satisfies so be it.
				modifiedOrigin = origin;
				return true;
			} // lock
		}

		/// <summary>
		/// Copies the grid entries overlapping the restricted box, so later queries can use the
		/// snapshot. The snapshot does not follow later inserts or removals.
		/// </summary>
		public void FillRestrictedCollisionSpace(TRestrictedCollisionSpace restrictedCollisionSpace)
		{
			lock (m_CriticalSection)
			{
				foreach(var box in m_SegmentGrid.Select(restrictedCollisionSpace.RestrictedBoundingBox))
				{
					restrictedCollisionSpace.RestrictedSegmentGrid.Add(box, box.Object.GetBoundingBox());
				}
				foreach(TDelaunayPolygon polygon in m_PolygonGrid.Select(restrictedCollisionSpace.RestrictedBoundingBox))
				{
					restrictedCollisionSpace.RestrictedPolygonGrid.Add(polygon, polygon.Polygon.GetBoundingBox());
				}
			}
		}

		/// <summary>
		/// This method does not take the lock. Only closed polygons count, and the land polygon is
		/// always ignored.
		/// </summary>
		public bool IsPointInAConstraintPolygon(TVector2D position, TRestrictedCollisionSpace restrictedCollisionSpaceOrNull)
		{
			if (restrictedCollisionSpaceOrNull != null &&
				 restrictedCollisionSpaceOrNull.RestrictedBoundingBox.Contains(position))
			{
				var results = new TListStruct10<TDelaunayPolygon>();
				restrictedCollisionSpaceOrNull.RestrictedPolygonGrid.Pick(position, ref results);
				for (int i = 0; i < results.Count; ++i)
				{
					TDelaunayPolygon result = results[i];
					// The land polygon contains every map point, so it would otherwise mark every
					// position as blocked.
					if (result == m_PolygonLand)
					{
						continue;
					}
					if (result.Polygon.IsOpen == false &&
						 result.Polygon.Contains(position))
					{
						return true;
					}
				}

				return false;
			}

			IEnumerable<TDelaunayPolygon> resultOrNull = m_PolygonGrid.Pick(position);

			if (resultOrNull != null)
			{
				// Pick is interested in points inside polygons i.e. it"s picking test.
				foreach (TDelaunayPolygon resultPolygon in resultOrNull)
				{
					if (resultPolygon == m_PolygonLand)
					{
						continue;
					}

					if (resultPolygon.Polygon.IsOpen == false
						 && resultPolygon.Polygon.Contains(position))
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion /* delaunay */

		#region delaunayPrivate

		/// <summary>
		/// use to remove the constraint point (normal)
		/// </summary>
		/// <param name="polygon"></param>
		private void RemovePointsOnOtherEdge(TDelaunayPolygon polygon)
		{
			foreach (TDelaunayVertex v in polygon.FakeVertexList)
			{
				v.FakeConstraintList.Remove(polygon);
				if (v.FakeConstraintList.Count == 0 && m_Mesh.ContainsVertex(v))
				{
					RemoveVertex_IFP(v);
				}
			}
		}

		/// <summary>
		/// use to split edge with point construction of other polygon
		/// </summary>
		/// <param name="polygon"></param>
		/// <param name="iniFace"></param>
		private void InsertPointsOnOtherEdge(TDelaunayPolygon polygon, TDelaunayFace  iniFace)
		{
			TBoundingBox2D bb = polygon.Polygon.GetBoundingBox();
			bb.Min.X -= 2 * m_BiggestRadius;
			bb.Min.Y -= 2 * m_BiggestRadius;
			bb.Max.X += 2 * m_BiggestRadius;
			bb.Max.Y += 2 * m_BiggestRadius;
			// This is the squared threshold, (2R)^2. With a biggest radius of 1.5, the box grows
			// by 3 on each side and dist is 9.
			double dist = 2 * m_BiggestRadius * 2 * m_BiggestRadius;
			foreach (TDelaunayPolygon currentPolygon in m_PolygonGrid.Select(bb))
			{
				if (polygon.Polygon.IsDistanceNorme1LessThan(currentPolygon.Polygon, 2 * m_BiggestRadius))
				{
					//for edge
					for (int j = 0; j < currentPolygon.Polygon.Count - 1; j++)
					{
						for (int k = 0; k < polygon.Polygon.Count; k++)
						{
							TVector2D otherposition = polygon.Polygon.GetPoint(k);
							TVector2D position;
							if (THelperGeom.ProjectionOnSegment(currentPolygon.Polygon.GetPoint(j), currentPolygon.Polygon.GetPoint(j + 1), otherposition, out position, m_Epsilon) &&
								THelperGeom.SquaredDistance2D(position, otherposition) < dist)
							{
								TDelaunayVertex v = InsertPoint(position, iniFace);
								iniFace = v.SymEdge.Face;

								polygon.FakeVertexList.Add(v);
								v.AddFakeConstraint(polygon);
							}
						}
					}
					//for last edge
					if (!currentPolygon.Polygon.IsOpen)
					{
						for (int k = 0; k < polygon.Polygon.Count; k++)
						{
							TVector2D otherposition = polygon.Polygon.GetPoint(k);
							TVector2D position;
							if (THelperGeom.ProjectionOnSegment(currentPolygon.Polygon.GetPoint(0), currentPolygon.Polygon.GetPoint(currentPolygon.Polygon.Count - 1), otherposition, out position, m_Epsilon) &&
								THelperGeom.SquaredDistance2D(position, otherposition) < dist)
							{
								TDelaunayVertex v = InsertPoint(position, iniFace);
								iniFace = v.SymEdge.Face;

								polygon.FakeVertexList.Add(v);
								v.AddFakeConstraint(polygon);
							}
						}
					}

				}
			}
		}

		/// <summary>
		/// use to insert a segment constraint
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <param name="constraint"></param>
		/// <param name="inifac"></param>
		private void InsertSegment(TVector2D p1, TVector2D p2, TDelaunayPolygon constraint, TDelaunayFace inifac)
		{
			TDelaunayVertex v1 = InsertPoint(p1, inifac);
			TDelaunayVertex v2 = InsertPoint(p2, inifac);
			if (v1 != v2)
			{
				InsertLineConstraint(v1, v2, constraint);
			}
		}

		/// <summary>
		/// use to insert a point //v.edgesyn.face is good for inifac
		/// </summary>
		/// <param name="p"></param>
		/// <param name="inifac">inifac can be null but inifac==null is not efficient</param>
		/// <returns>the vertex (can be null!!) of insertion</returns>
		private TDelaunayVertex InsertPoint(TVector2D p, TDelaunayFace inifac)
		{
			TDelaunaySymEdge findse;
			EDelaunayLocateResult locres = this.LocatePoint(inifac, p, out findse);
			TDelaunayVertex v = null;

			switch (locres)
			{
				case EDelaunayLocateResult.NotFound: break; /* point is outside the map */
				case EDelaunayLocateResult.VertexFound: v = findse.Vertex; break; /* point is equal a vertex */
				case EDelaunayLocateResult.EdgeFound: v = this.InsertPointInEdge(findse.Edge, p); break;  /* point is on a edge */
				default: v = this.InsertPointInFace(findse.Face, p); break; /* point is strictly inside the face */
			}

			return v;
		}


		/// <summary>
		/// use to insert a line constraint v1.point -> v2.point and link with a defined polygon (constraint)
		/// </summary>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <param name="constraint"></param>
		private void InsertLineConstraint(TDelaunayVertex v1, TDelaunayVertex v2, TDelaunayPolygon constraint)
		{
			TList<ConstrElem> constrloc = this.RetrieveListOfCrossedElements(v1, v2);

			TList<TDelaunaySymEdge> totrig = new TList<TDelaunaySymEdge>();
			int k = 0;
			int n;
			for (int i = 1; i < constrloc.Count; i++)
			{
				if (constrloc[i].v != null)
				{
					int j = i;
					// Consecutive vertices are already joined by an edge, which only gains the
					// constraint.
					if (j == k + 1) /* v1 and v2 are linked by an edge */
					{
						TDelaunaySymEdge se1 = constrloc[k].v.SymEdge;
						while (se1.Nxt.Vertex != constrloc[j].v)
						{
							se1 = se1.Rot;
						}
						se1.Edge.AddConstraint_IFN(constraint);
					}
					else
					{
						TDelaunaySymEdge se1 = constrloc[k + 1].e.Pri, res;
						TDelaunaySymEdge pri = null;
						// Deleting each crossed edge merges the faces into one region. That region
						// is split by the new constrained edge, then each side is retriangulated.
						for (n = (k + 1); n < j; n++)
						{
							pri = m_Mesh.JoinFaceByDeletingGivenEdge(constrloc[n].e, out res);
						}
						TDelaunaySymEdge sef = m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se1, pri.Nxt);
						sef.Edge.AddConstraint(constraint);
						totrig.Add(sef);
						totrig.Add(sef.Sym);
						this.TriangulateRegions(totrig);
					}
					k = j;
				}
			}
		}

		/// <summary>
		/// use to split the topological structure by following v1->v2
		/// </summary>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <returns></returns>
		private TList<ConstrElem> RetrieveListOfCrossedElements(TDelaunayVertex v1, TDelaunayVertex v2)
		{
			TList<ConstrElem> location = new TList<ConstrElem>();
			TList<TDelaunayVertex> alreadyFoundVertex = new TList<TDelaunayVertex>();
			TList<TDelaunayEdge> alreadyFoundEdge = new TList<TDelaunayEdge>();
			TVector2D resultIntersection;
			TDelaunayVertex v;
			TDelaunaySymEdge s;
			location.Add(new ConstrElem());
			v = v1;
			s = v1.SymEdge;
			location[0].set(v, null);
			alreadyFoundVertex.Add(v);
			while (v != v2)
			{
				TDelaunaySymEdge se2 = null;
				int choice;
				if (v != null)
				{
					NextStepAfterVertex(s, v1, v2, alreadyFoundVertex, alreadyFoundEdge, out v, out se2);
					choice = 1;
				}
				else
				{
					NextStepAfterEdge(s, v1, v2, alreadyFoundVertex, alreadyFoundEdge, out v, out se2);
					choice = 2;
				}

				if (se2 != null)
				{
					// A crossed edge that is already constrained is split at the intersection
					// point. The new vertex keeps the old constraints and is triangulated, so two
					// constraints never cross without a shared vertex.
					if (se2.Edge.IsConstrained())
					{
						choice += 10;
						s = se2;
						THelperGeom.SegmentIntersection(v1.Point, v2.Point, s.Vertex.Point, s.Nxt.Vertex.Point, m_Epsilon, out resultIntersection);
						TList<TDelaunayPolygon> constrlist = s.Edge.ConstraintList;
						s = m_Mesh.mev(s, s.Rot);
						se2 = null;
						v = s.Vertex;
						v.SetCoord(resultIntersection.X, resultIntersection.Y);
						s.Edge.AddConstraints(constrlist);
						m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(s, s.Nxt.Nxt);
						s = s.Sym;
						m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(s.Nxt, s.Pri);
					}
				}

				if (v != null)
				{
					location.Add(new ConstrElem());
					location[location.Count - 1].set(v, null);
					alreadyFoundVertex.Add(v);
					s = v.SymEdge;
				}
				else
				{
					location.Add(new ConstrElem());
					location[location.Count - 1].set(null, se2);
					alreadyFoundEdge.Add(se2.Edge);
					s = se2.Sym;
				}
			}
			return location;
		}

		/// <summary>
		/// use to triangulate the intersect face
		/// </summary>
		/// <param name="totrig"></param>
		private void TriangulateRegions(TList<TDelaunaySymEdge> totrig)
		{
			while (totrig.Count > 0)
			{
				TDelaunaySymEdge se = totrig.RemoveLastAndReturnIt();
				if (!se.IsTriangle())
				{
					TDelaunaySymEdge t = se.Nxt.Nxt;
					for (TDelaunaySymEdge s = t; s != se; s = s.Nxt)
					{
						if (this.CanConnect(se, s))
						{
							if (s == t)   //se.nxt.vertex == v2
							{
								totrig.Add(m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se, s));
							}
							else if (s.Nxt == se)    //se.pri.vertex == v1
							{
								totrig.Add(m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(s, se.Nxt));
							}
							else  //link to points together
							{
								totrig.Add(m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(s, se.Nxt));
								totrig.Add(m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se, s));
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// use to split a face
		/// </summary>
		/// <param name="f"></param>
		/// <param name="p"></param>
		/// <returns></returns>
		private TDelaunayVertex InsertPointInFace(TDelaunayFace f, TVector2D p)
		{
			TList<TDelaunaySymEdge> todelaunayfy = new TList<TDelaunaySymEdge>();
			TDelaunaySymEdge se1 = f.SymEdge, se2;

			/* the new vertex */
			se2 = m_Mesh.mev(se1);      //create a new vertex,it points to it
			TDelaunayVertex v = se2.Vertex;
			todelaunayfy.Add(se1);

			v.SetCoord(p.X, p.Y);
			se1 = se1.Nxt;
			se2 = m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se2, se1);
			todelaunayfy.Add(se1);
			se1 = se1.Nxt;
			m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se2, se1);
			todelaunayfy.Add(se1);

			this.PropagateDelaunay(todelaunayfy);
			return v;
		}

		/// <summary>
		/// use to flip the topological structure
		/// </summary>
		/// <param name="list"></param>
		private void PropagateDelaunay(TList<TDelaunaySymEdge> list)
		{
			if (m_IsInitialized)
			{
				while (list.Count > 0)
				{
					TDelaunaySymEdge se1, se2 = list.RemoveLastAndReturnIt();
					if (!se2.Edge.IsDelaunay())
					{
						se1 = se2.Sym.Pri;
						TDelaunaySymEdge fs = se1.Nxt.Nxt;
						if (!se2.Edge.IsConstrained())
						{
							// After a flip, the two outer edges of the new pair are queued for
							// checking.
							m_Mesh.Flip(se2);
							list.Add(se1);
							list.Add(fs);
						}
					}
				}
			}
		}

		/// <summary>
		/// use to split an edge according to a point
		/// </summary>
		/// <param name="e"></param>
		/// <param name="p"></param>
		/// <returns></returns>
		private TDelaunayVertex InsertPointInEdge(TDelaunayEdge e, TVector2D p)
		{
			TList<TDelaunaySymEdge> todelaunayfy = new TList<TDelaunaySymEdge>();
			TDelaunaySymEdge se1 = e.SymEdge, se2;
			TVector2D resultInsert;
			if (!THelperGeom.ProjectionOnSegment(se1.Vertex.Point, se1.Nxt.Vertex.Point, p, out resultInsert, m_Epsilon))
			{
				if (THelperGeom.SquaredDistance2D(p, se1.Vertex.Point) < THelperGeom.SquaredDistance2D(p, se1.Nxt.Vertex.Point))
				{
					return se1.Vertex;
				}
				return se1.Nxt.Vertex;
			}

			p = resultInsert;

			/* the new vertex */
			se2 = m_Mesh.mev(se1, se1.Rot); //create a new vertex,it points to it
			TDelaunayVertex v = se2.Vertex;
			v.SetCoord(p.X, p.Y);
			todelaunayfy.Add(se1.Nxt);
			todelaunayfy.Add(se1.Nxt.Nxt);
			todelaunayfy.Add(se2.Nxt);
			todelaunayfy.Add(se2.Nxt.Nxt);

			m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se1, todelaunayfy[1]);
			m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se2, todelaunayfy[3]);

			// Both halves of a split constrained edge keep the original constraints.
			if (e.IsConstrained()) /* to keep the constraint */
			{
				TList<TDelaunayPolygon> constraintlist = e.ConstraintList;
				se2.Edge.AddConstraints(constraintlist); //remark: se2.edge=se2.nxt.edge
			}

			this.PropagateDelaunay(todelaunayfy);
			return se1.Vertex;
		}

		/// <summary>
		/// use to obtain all infos when locate a point
		/// /// </summary>
		/// <param name="inifac"></param>
		/// <param name="p"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		private EDelaunayLocateResult LocatePoint(TDelaunayFace inifac, TVector2D p, out TDelaunaySymEdge result)
		{
			return m_Mesh.LocatePoint(inifac, p, out result);
		}

		/// <summary>
		/// use to check not constraint when connect two points particular point
		/// </summary>
		/// <param name="se"></param>
		/// <param name="sv"></param>
		/// <returns></returns>
		private bool CanConnect(TDelaunaySymEdge se, TDelaunaySymEdge sv)
		{
			for (TDelaunaySymEdge test = se.Nxt.Nxt; test != se; test = test.Nxt)
			{
				if (test != sv && THelperGeom.IsPointInCircle(se.Vertex.Point, se.Nxt.Vertex.Point, sv.Vertex.Point, test.Vertex.Point))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// use to obtain the next following graph particular when the current is on a vertex
		/// </summary>
		/// <param name="s"></param>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <param name="alreadyFoundVertex"></param>
		/// <param name="alreadyFoundEdge"></param>
		/// <param name="v"></param>
		/// <param name="se2"></param>
		private void NextStepAfterVertex(TDelaunaySymEdge s, TDelaunayVertex v1, TDelaunayVertex v2, TList<TDelaunayVertex> alreadyFoundVertex,
			TList<TDelaunayEdge> alreadyFoundEdge, out TDelaunayVertex v, out TDelaunaySymEdge se2)
		{
			TDelaunaySymEdge st = s;

			do
			{
				if (st.Nxt.Vertex == v2)
				{
					v = v2;
					se2 = null;
					return;
				}
				st = st.Rot;
			} while (st != s);

			st = s;
			do
			{
				v = st.Nxt.Vertex;
				if (!alreadyFoundVertex.Contains(v) && THelperGeom.IsPointOnSegment(v1.Point, v2.Point, v.Point, m_Epsilon))
				{
					v = st.Nxt.Vertex;
					se2 = null;
					return;
				}
				st = st.Rot;
			} while (st != s);

			st = s;
			do
			{
				TVector2D p1 = st.Nxt.Vertex.Point;
				TVector2D p2 = st.Nxt.Nxt.Vertex.Point;
				if (!alreadyFoundEdge.Contains(st.Nxt.Edge) && THelperGeom.DoesSegmentIntersectionExist(s.Vertex.Point, v2.Point, p1, p2))
				{
					v = null;
					se2 = st.Nxt;
					return;
				}
				st = st.Rot;
			} while (st != s);
			v = null;
			se2 = null;
		}

		/// <summary>
		/// use to obtain the next following graph particular when the current is on an edge
		/// </summary>
		/// <param name="s"></param>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <param name="alreadyFoundVertex"></param>
		/// <param name="alreadyFoundEdge"></param>
		/// <param name="v"></param>
		/// <param name="se2"></param>
		private void NextStepAfterEdge(TDelaunaySymEdge s, TDelaunayVertex v1, TDelaunayVertex v2, TList<TDelaunayVertex> alreadyFoundVertex,
			TList<TDelaunayEdge> alreadyFoundEdge, out TDelaunayVertex v, out TDelaunaySymEdge se2)
		{
			v = null;
			se2 = null;

			TDelaunayVertex v3 = s.Nxt.Vertex;
			TDelaunayVertex v4 = s.Nxt.Nxt.Vertex;
			if (v4 == v2)
			{
				v = v2;
				return;
			}

			if (THelperGeom.IsPointOnSegment(v1.Point, v2.Point, v4.Point, m_Epsilon))
			{
				v = v4;
				return;
			}

			if (THelperGeom.DoesSegmentIntersectionExist(v1.Point, v2.Point, v3.Point, v4.Point) && !alreadyFoundEdge.Contains(s.Nxt.Edge))
			{
				se2 = s.Nxt;
				return;
			}
			se2 = s.Nxt.Nxt;
		}

		/// <summary>
		/// use to obtain all element of the polygon (no points on constraint)
		/// </summary>
		/// <param name="polygon"></param>
		/// <param name="listVertex"></param>
		/// <param name="listEdge"></param>
		private void RetrieveAllVertexAndEdgeOfPolygon(TDelaunayPolygon polygon, out TList<TDelaunayVertex> listVertex, out TList<TDelaunaySymEdge> listEdge)
		{
			listVertex = new TList<TDelaunayVertex>();
			listEdge = new TList<TDelaunaySymEdge>();
			TList<TDelaunaySymEdge> stackvertex = new TList<TDelaunaySymEdge>();
			m_Mesh.BeginMarking();

			listVertex.Add(polygon.VertexList[0]);
			m_Mesh.Mark(polygon.VertexList[0]);
			TDelaunaySymEdge st, s, se2;
			s = st = polygon.VertexList[0].SymEdge;
			do
			{
				TDelaunayEdge e1 = s.Edge;
				if (e1.HasConstraint(polygon))
				{
					stackvertex.Add(s);
					listEdge.Add(s);
					m_Mesh.Mark(e1);
				}
				s = s.Rot;
			} while (s != st);

			while (stackvertex.Count > 0)
			{
				s = stackvertex[stackvertex.Count - 1].Nxt;
				stackvertex.RemoveAt(stackvertex.Count - 1);
				if (!m_Mesh.IsMarked(s.Vertex))
				{
					listVertex.Add(s.Vertex);
					m_Mesh.Mark(s.Vertex);
				}
				se2 = st = s;
				do
				{
					TDelaunayEdge e2 = s.Edge;
					if (!m_Mesh.IsMarked(e2) && e2.HasConstraint(polygon))
					{
						stackvertex.Add(s);
						listEdge.Add(s);
						m_Mesh.Mark(e2);
					}
					s = s.Rot;
				} while (s != st);
			}
			m_Mesh.EndMarking();
		}

		/// <summary>
		/// use to remove a vertex if the construction has not or only one constraint (normal)
		/// </summary>
		/// <param name="v"></param>
		private void RemoveVertex_IFP(TDelaunayVertex v)
		{
			TList<TDelaunayPolygon> constraintList = v.GetConstraintList();
			if (constraintList.Count == 0)
			{
				RemoveVertex(v);
			}
			else
			{
				int nbConstraint = v.NbConstrainedEdge();
				if (nbConstraint == 2)
				{
					TDelaunayVertex v1, v2;
					TList<TPair<TDelaunayVertex, TDelaunayVertex>> constraintElement = new TList<TPair<TDelaunayVertex, TDelaunayVertex>>();
					for (int i = 0; i < constraintList.Count; i++)
					{
						if (!IsVertexIntersectionOnGivenConstraint(v, constraintList[i], out v1, out v2))
						{
							return;
						}
						constraintElement.Add(new TPair<TDelaunayVertex, TDelaunayVertex>(v1, v2));
					}
					RemoveVertex(v);
					for (int i = 0; i < constraintList.Count; i++)
					{
						InsertLineConstraint(constraintElement[i].First, constraintElement[i].Second, constraintList[i]);
					}
				}
			}
		}

		/// <summary>
		/// use to tell if the construction has no constraint after remove
		/// </summary>
		/// <param name="v"></param>
		/// <param name="constraint"></param>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <returns></returns>
		private bool IsVertexIntersectionOnGivenConstraint(TDelaunayVertex v, TDelaunayPolygon constraint, out TDelaunayVertex v1, out TDelaunayVertex v2)
		{
			v1 = v2 = null;
			TDelaunaySymEdge s, st;
			st = s = v.SymEdge;
			do
			{
				if (s.Edge.HasConstraint(constraint))
				{
					if (v1 == null)
					{
						v1 = s.Nxt.Vertex;
					}
					else if (v2 == null)
					{
						v2 = s.Nxt.Vertex;
					}
				}
				s = s.Rot;
			} while (s != st);

			if (v1 == null || v2 == null)
			{
				return false;
			}
			double dist = THelperGeom.DistancePointSegmentSquared(v.Point, v1.Point, v2.Point);

			return (dist <= m_Epsilon * m_Epsilon);
		}

		/// <summary>
		/// use to remove the vertex
		/// </summary>
		/// <param name="v"></param>
		private void RemoveVertex(TDelaunayVertex v)
		{
			if (v.FakeConstraintList != null)
			{
				foreach (TDelaunayPolygon polygon in v.FakeConstraintList)
				{
					polygon.FakeVertexList.Remove(v);
				}
				v.FakeConstraintList.Clear();
			}

			TDelaunaySymEdge se = v.SymEdge, st = se, sn, sp, su, sv;
			TList<TDelaunaySymEdge> toKill = new TList<TDelaunaySymEdge>();
			do
			{
				su = st.Sym;
				sp = st.Sym.Pri;
				sn = st.Nxt;
				sv = sn.Sym;
				sp.SetNext(sn);
				sn.SetRotate(sp.Sym);
				sn.Vertex.SetSymEdge(sn);
				m_Mesh.DeleteEdge(st.Edge);
				toKill.Add(st);
				toKill.Add(su);
				st = st.Rot;
			} while (st != se);

			// All links are cleared before any Kill, so no half-edge is killed while another still
			// points to it.
			foreach (TDelaunaySymEdge uselessSe in toKill)
			{
				uselessSe.SetRotate(null);
				uselessSe.SetNext(null);
			}

			foreach (TDelaunaySymEdge uselessSe in toKill)
			{
				uselessSe.Kill();
			}

			TDelaunayFace f = sn.Face;
			f.SetSymEdge(sn);
			se = st = sn;
			TList<TDelaunayFace> toDelete = new TList<TDelaunayFace>();
			int k = 0;
			do
			{
				k++;
				if (st.Face != f && !toDelete.Contains(st.Face))
				{
					toDelete.Add(st.Face);
				}
				st.SetFace(f);
				st = st.Nxt;
			} while (st != se);

			foreach (TDelaunayFace uselessFace in toDelete)
			{
				m_Mesh.DeleteFace(uselessFace);
			}

			m_Mesh.DeleteVertex(v);
			this.TriangulateFace(sn);
		}

		/// <summary>
		/// use to triangulate a face after remove (must be the same face)
		/// </summary>
		/// <param name="s"></param>
		private void TriangulateFace(TDelaunaySymEdge s)
		{
			TList<TDelaunaySymEdge> stackoftrig = new TList<TDelaunaySymEdge>();
			m_Mesh.BeginMarking();
			TDelaunaySymEdge setst, se1, se2;
			setst = s;
			se1 = s;
			do
			{
				m_Mesh.Mark(se1.Edge);
				se1 = se1.Nxt;
			} while (se1 != setst);
			setst = se1;

			int stepcpt = 0;
			while (se1.NbEdgeInFace() > 3)
			{
				if (se1 == setst)
				{
					stepcpt++;
				}
				// Each full lap without a split raises stepcpt. From the fourth lap a relaxed
				// split test is used. At six laps the face is left untriangulated.
				if (stepcpt >= 6)
				{
					m_Mesh.EndMarking();
					return;
				}
				se2 = se1.Nxt;
				if (se1.IsFaceSplitableHere(stepcpt >= 4))
				{
					TDelaunaySymEdge tri = m_Mesh.SplitFaceByCreatingNewEdgeBetweenVertices(se1.Pri, se2);
					stackoftrig.Add(tri);
					setst = se2;
					stepcpt = 0;
				}
				se1 = se2;
			}
			while (stackoftrig.Count > 0)
			{
				se1 = stackoftrig.RemoveLastAndReturnIt();
				if (se1.Edge.IsFlippableAndNotDelaunay())
				{
					TDelaunaySymEdge s1 = se1.Nxt, s2 = s1.Nxt, s3 = se1.Sym.Nxt, s4 = s3.Nxt;
					if (!m_Mesh.IsMarked(s4.Edge))
					{
						stackoftrig.Add(s4);
					}

					if (!m_Mesh.IsMarked(s3.Edge))
					{
						stackoftrig.Add(s3);
					}

					if (!m_Mesh.IsMarked(s2.Edge))
					{
						stackoftrig.Add(s2);
					}

					if (!m_Mesh.IsMarked(s1.Edge))
					{
						stackoftrig.Add(s1);
					}

					m_Mesh.Flip(se1);
				}
			}
			m_Mesh.EndMarking();
		}

		#endregion /* delaunayPrivate */

		internal class ConstrElem
		{
			internal TDelaunayVertex v;
			internal TDelaunaySymEdge e;
			internal void set(TDelaunayVertex a, TDelaunaySymEdge b) { v = a; e = b; }
		}

		#region granularity

		private TVector2D AdjustPositionWithGranularity(TVector2D v)
		{
			// A granularity of zero or less leaves coordinates untouched.
			if (m_QuantumGranularity > 0.0)
			{
				// Truncation to a 1/16 grid goes toward zero, because of the int cast. 3.07 * 16 =
				// 49.12 becomes 49, giving 3.0625. -3.07 becomes -49 / 16 = -3.0625, which moves
				// up, not down.
				v.X = (int)(v.X * m_QuantumGranularity) / m_QuantumGranularity;
				v.Y = (int)(v.Y * m_QuantumGranularity) / m_QuantumGranularity;
			}
			return v;
		}

		private TPolygon2D AdjustWithGranularity(TPolygon2D polygon)
		{
			var result = new TPolygon2D();
			for (int i = 0; i < polygon.Count; i++)
			{
				TVector2D v = polygon.GetPoint(i);
				TVector2D v2 = AdjustPositionWithGranularity(v);
				// Snapping may push a point onto or past the border, so it is clamped back to at
				// least m_Epsilon inside the map.
				TVector2D v3 = SetInside(v2);
				result.AddPoint(v3);
			}
			result.SetOpen(polygon.IsOpen);
			return result;
		}

		#endregion
	}
}
