/*
 * Answers line-of-sight questions against a set of obstacle polygons. AddPolygon and RemovePolygon
 * keep a dictionary of per-polygon storage data and a bounding-box tree in step, and mark each
 * changed box in VisionSpaceChangeGIS with the current UTC time in whole seconds.
 * IsShooterCanSeeTarget first filters by furtivity range and contact distance, then casts up to
 * five rays between the shooter and target circles, each through the private IsPointCanSeePoint.
 * That routine ranks crossings of fully blocking and partly transparent polygons against a soft
 * vision radius to decide visibility and report where sight stops. IsInSoftVisionArea tests
 * containment in registered polygons.
 */
using System;
using System.Collections.Generic;
using Common.Geom;
using Common.Player;
using Common.RealTime;
using Common.Generic;
using Common.Unit;
using Common.Helper;
using Common.World;

namespace Common.RayTrace
{
    public class TRayTracer : TSuper
    {
        /// <summary>
        /// Read only when a tracer is constructed, so changing it afterwards affects only tracers
        /// created later; the default 2 gives a squared radius of 4.
        /// </summary>
        public static float SOFT_VISION_RADIUS = 2;

        /// <summary>
        /// Every polygon in m_PolygonGrid needs an entry here, because the visibility check indexes
        /// this dictionary for each polygon it selects.
        /// </summary>
        private TDictionary<TPolygon2D_F, TPolygonStorageData> m_PolygonDico;
        private TWorld m_WorldSlave;
        private IGIS_F<TPolygon2D_F> m_PolygonGrid;
        private float m_SoftVisionRadius;
        /// <summary>
        /// Kept squared so distance tests can compare squared distances without square roots.
        /// </summary>
        private float m_SquaredSoftVisionRadius;
        /// <summary>
        /// Records the box of every added or removed polygon with a time in seconds, so other code
        /// can find where vision changed recently.
        /// </summary>
        public readonly TGISLocationMarkerWithLimitTime_F VisionSpaceChangeGIS;        

        #region construction / add / remove polygon
        public TRayTracer(TWorld worldSlave)
        {
            m_PolygonDico = new TDictionary<TPolygon2D_F, TPolygonStorageData>();
            m_WorldSlave = worldSlave;
            m_SoftVisionRadius = SOFT_VISION_RADIUS;
            m_SquaredSoftVisionRadius = SOFT_VISION_RADIUS * SOFT_VISION_RADIUS;
            m_PolygonGrid = new TBoundingBox2DTree_F<TPolygon2D_F>(0.1f);
            VisionSpaceChangeGIS = new TGISLocationMarkerWithLimitTime_F();
        }

        /// <summary>
        /// Registers the polygon in both the dictionary and the tree; adding the same polygon again
        /// replaces its dictionary entry.
        /// </summary>
        public void AddPolygon(TUnit unit, TPolygon2D_F  polygon, bool isVisionFullyBlocked)
        {
            
            TPolygonStorageData data = new TPolygonStorageData(
                polygon.GetSegmentList(), 
                isVisionFullyBlocked,
                polygon, unit);
            TBoundingBox2D_F bb = polygon.GetBoundingBox();
            m_PolygonGrid.Add(polygon, bb);
            m_PolygonDico[polygon] = data;
            // The time is UTC ticks divided by ticks per second, i.e. whole seconds since the
            // DateTime epoch.
            this.VisionSpaceChangeGIS.Mark
            (
                bb, bb.Center,                
                DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond,1
            );
        }

        public void RemovePolygon(TPolygon2D_F polygon)
        {
            m_PolygonDico.Remove(polygon);
            m_PolygonGrid.Remove(polygon);
            // The box is recomputed from the polygon, so the marked area matches the one marked by
            // AddPolygon only if the polygon's geometry has not changed.
            TBoundingBox2D_F bb = polygon.GetBoundingBox();
            this.VisionSpaceChangeGIS.Mark
            (
                bb, bb.Center,
                DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond,1
            );
        }
        #endregion


        #region Fonction can see (standard / optimisée)

        /// <summary>
        /// Returns true at the first test that succeeds; restrictedCollisionSpaceOrNull narrows
        /// which polygons are tested, null meaning all registered polygons.
        /// </summary>
        public bool IsShooterCanSeeTarget(TUnit shooter, TUnit target, TVector2D_F origin, float originRadius, TVector2D_F targetPosition, float targetRadius, IGIS_F<TPolygon2D_F> restrictedCollisionSpaceOrNull)
        {
            float distanceReal = THelperGeom_F.Distance2D(origin, targetPosition);

            // A target whose near edge lies beyond its furtivity radius is invisible without any
            // ray test.
            if (distanceReal - targetRadius > target.UnitType.RetrieveFurtivityRadiusOrBigNumber(target))
            {
                return false;
            }
            // Circles touching or nearly touching see each other: with radii 0.5 and 0.5, any
            // distance up to 1.02 returns true.
            if (distanceReal <= (originRadius + targetRadius) * 1.02)
            {
                return true;
            }            

            // First ray goes from the shooter's centre to the nearest point of the target circle,
            // the target centre pulled back by targetRadius; origin (0,0), target (10,0) and
            // radius 1 give tp1 (9,0).
            TVector2D_F d = targetPosition.Remove(origin);
            TVector2D_F nd = d.Normalize();
            TVector2D_F tp1 = targetPosition.Add(nd.Multiply(-targetRadius));
            TVector2D_F firstObstacle;

            if(IsPointCanSeePoint(shooter, target, origin, tp1, nd, restrictedCollisionSpaceOrNull,out firstObstacle))
            {
                return true;
            }

            TVector2D_F origin1;
            TVector2D_F targetPosition1;
            TVector2D_F tangent;
            TVector2D_F origin2;
            TVector2D_F origin3;
            TVector2D_F targetPosition3;
            TVector2D_F origin4;
            TVector2D_F targetPosition4;

            // If the centre ray is blocked, four more rays built from the point pairs returned by
            // TwoCircleTangent are tried, so a target partly hidden behind an edge can still be
            // seen.
            THelperGeom_F.TwoCircleTangent(origin, originRadius, targetPosition, targetRadius,out origin1, out targetPosition1, out origin2, out tangent, out origin3, out targetPosition3, out origin4, out targetPosition4);

            // Each ray gets its own direction because the tangent segments are not parallel to the
            // centre line; evaluation stops at the first visible ray and firstObstacle is not used
            // here.
            if
            (
                    IsPointCanSeePoint(shooter, target, origin1, targetPosition1, (targetPosition1.Remove(origin1)).NormalizeOrSetToDefault(), restrictedCollisionSpaceOrNull, out firstObstacle)
                ||
                    IsPointCanSeePoint(shooter, target, origin2, tangent, (tangent.Remove(origin2)).NormalizeOrSetToDefault(), restrictedCollisionSpaceOrNull, out firstObstacle)
                ||
                    IsPointCanSeePoint(shooter, target, origin3, targetPosition3, (targetPosition3.Remove(origin3)).NormalizeOrSetToDefault(), restrictedCollisionSpaceOrNull, out firstObstacle)
                ||
                    IsPointCanSeePoint(shooter, target, origin4, targetPosition4, (targetPosition4.Remove(origin4)).NormalizeOrSetToDefault(), restrictedCollisionSpaceOrNull, out firstObstacle) 
            )
            {
                return true;
            }

            
            return false;    
        }

        /// <summary>
        /// Public overloads pass no target, so only polygons owned by the shooter are ignored; this
        /// one tests every registered polygon.
        /// </summary>
        public bool IsPointCanSeePoint(TUnit shooter, TVector2D_F origin, TVector2D_F targetPosition, TVector2D_F normalizedDirection, out TVector2D_F firstObstacle)
        {
            return IsPointCanSeePoint(shooter, null, origin, targetPosition, normalizedDirection, null, out firstObstacle);
        }

        public bool IsPointCanSeePoint(TUnit shooter, TVector2D_F origin, TVector2D_F targetPosition, TVector2D_F normalizedDirection, IGIS_F<TPolygon2D_F> restrictedCollisionSpace, out TVector2D_F firstObstacle)
        {
            return IsPointCanSeePoint(shooter, null, origin, targetPosition, normalizedDirection, restrictedCollisionSpace, out firstObstacle);
        }

        /// <summary>
        /// Fills a caller-owned space with the registered polygons overlapping boundingBox, so
        /// repeated checks in that area search a smaller set; these polygons all have entries in
        /// m_PolygonDico, which the check looks up.
        /// </summary>
        public void PrepareRestrictedCollisionSpace(IGIS_F<TPolygon2D_F> space, TBoundingBox2D_F boundingBox)
        {
            foreach(TPolygon2D_F polygon in m_PolygonGrid.Select(boundingBox))
            {
                space.Add(polygon, polygon.GetBoundingBox());
            }
        }

        /// <summary>
        /// Casts a segment from origin to targetPosition and decides visibility from the polygons
        /// it crosses. Fully blocking polygons stop sight 0.3 past their nearest crossing; other
        /// polygons stop it only when their crossing lies beyond the soft vision radius, or far
        /// enough past the first soft crossing. firstObstacle is set on every path: to
        /// targetPosition when visible, otherwise to where sight ends.
        /// </summary>
        private bool IsPointCanSeePoint(TUnit shooter, TUnit target, TVector2D_F origin, TVector2D_F targetPosition, TVector2D_F normalizedDirection, IGIS_F<TPolygon2D_F> restrictedCollisionSpaceOrNull, out TVector2D_F firstObstacle)
        {
            TVector2D_F obstacleRestrictedCollisionSpace = TVector2D_F.Zero;
            // A squared distance of -1 means no crossing of that kind has been found yet;
            // obstacleSquaredDistance plays the same role for soft polygons.
            float obstacleRestrictedCollisionSpaceSquaredDistance = -1;
            TVector2D_F obstacle = TVector2D_F.Zero;
            float obstacleSquaredDistance = -1;
            // Each crossing keeps whether its polygon blocks fully, the crossing point and its
            // squared distance from origin, for the second pass below.
            TListStruct10<TTripletStruct<bool,TVector2D_F,float>> listSegmentInCollision = new TListStruct10<TTripletStruct<bool,TVector2D_F,float>>();
            bool originInObstacle = false;
            

            if (restrictedCollisionSpaceOrNull == null)
            {
                restrictedCollisionSpaceOrNull = m_PolygonGrid;
            }

            TListStruct10<TPolygon2D_F> polyIn = new TListStruct10<TPolygon2D_F>();
            // Candidates are polygons whose boxes overlap the box spanned by origin and
            // targetPosition.
            restrictedCollisionSpaceOrNull.Select(new TBoundingBox2D_F(origin,targetPosition), ref polyIn);

            for (int i=0;i<polyIn.Count;i++)
            {
                TPolygon2D_F poly = polyIn[i];
                TPolygonStorageData data = m_PolygonDico[poly];

                // Polygons owned by the shooter or the target never block, so a unit does not hide
                // itself; target is null for the public overloads.
                if (shooter == data.Unit || target == data.Unit)
                {
                    continue;
                }

                // Starting inside a polygon counts as a soft obstacle at distance 0, which anchors
                // the later soft-radius tests at the origin.
                if (poly.Contains(origin))
                {
                    originInObstacle = true;
                    obstacle = origin;
                    obstacleSquaredDistance = 0.0f;

                    if (data.IsVisionFullyBlocked)
                    {
                        //can't see without a number of meter before the end of the shield
                        firstObstacle = origin;
                        return false;
                    }
                }

                TVector2D_F c;
                foreach (TSegment2D_F s in data.SegmentList)
                {
                    if (THelperGeom_F.SegmentIntersection(origin, targetPosition, s.P1, s.P2, 0.00001f, out c))
                    {
                        float computedSquaredDistance = THelperGeom_F.SquaredDistance2D(c, origin);

                        listSegmentInCollision.Add( new TTripletStruct<bool, TVector2D_F, float>(data.IsVisionFullyBlocked,c,computedSquaredDistance));

                        // Blocking crossings are pushed 0.3 along the ray and soft ones 0.01,
                        // keeping only the nearest of each kind with the distance re-measured from
                        // the pushed point; a blocking crossing at distance 3 is stored at 3.3,
                        // squared 10.89.
                        if (data.IsVisionFullyBlocked)
                        {
                            if (obstacleRestrictedCollisionSpaceSquaredDistance < 0 || computedSquaredDistance < obstacleRestrictedCollisionSpaceSquaredDistance)
                            {
                                obstacleRestrictedCollisionSpace = c.Add(normalizedDirection.Multiply(0.3f));
                                obstacleRestrictedCollisionSpaceSquaredDistance = THelperGeom_F.SquaredDistance2D(obstacleRestrictedCollisionSpace, origin);
                            }
                        }
                        else
                        {
                            if (obstacleSquaredDistance < 0 || computedSquaredDistance < obstacleSquaredDistance)
                            {
                                obstacle = c.Add(normalizedDirection.Multiply(0.01f));
                                obstacleSquaredDistance = THelperGeom_F.SquaredDistance2D(obstacle, origin);
                            }
                        }
                    }
                }
            }
            if(listSegmentInCollision.Count > 0)
            {
                // distReal holds the squared origin-to-target distance; all comparisons below are
                // between squared values.
                float distReal = THelperGeom_F.SquaredDistance2D(origin, targetPosition);
                //on detecte un obstacle, et aucunes final radius n'est définit donc on put voir jusqu'a l'obstacle
                if(obstacleRestrictedCollisionSpaceSquaredDistance < 0)
                {
                    //on voit au dela du soft vision radius
                    if (distReal <= m_SquaredSoftVisionRadius)
                    {
                        // A target inside the soft radius, e.g. squared distance 3 against 4, is
                        // visible through soft crossings.
                        firstObstacle = targetPosition;
                        return true;
                    }

                    // pas dinfo a proximité donc on peut voir (cas particulier, le player se cogne a un mur un peu plus grand que lui)
                    if (obstacleSquaredDistance < 0)
                    {
                        firstObstacle = targetPosition;
                        return true; 
                    }

                    //  on voit le bloqueur        
                    if( obstacleSquaredDistance > m_SquaredSoftVisionRadius )
                    {
                        // The nearest soft crossing lies beyond the soft radius, so sight ends
                        // just past it.
                        firstObstacle = obstacle;
                        return false;
                    }
                }
                else
                {
                    
                    //si il n'y a pas d'obstacle, 
                    //ou que l'obstacle est avant la restricition 
                    //ou que l'obstacle est avant le softvisionradius
                    if( obstacleSquaredDistance < 0 || obstacleRestrictedCollisionSpaceSquaredDistance < obstacleSquaredDistance || obstacleRestrictedCollisionSpaceSquaredDistance < m_SquaredSoftVisionRadius)
                    {                                        
                        // Sight ends at the nearest blocking point; if the target is more than 1
                        // unit beyond it, the reported point moves to 1 unit past it. Stored
                        // squared distance 9 gives dist 4, and a target at squared distance 20 >
                        // 16 reports origin plus 4 times the direction.
                        firstObstacle = obstacleRestrictedCollisionSpace;
                        if( obstacleRestrictedCollisionSpaceSquaredDistance > 0)
                        {
                            float delta = 1.0f;
                            float dist = (float)Math.Sqrt(obstacleRestrictedCollisionSpaceSquaredDistance) + delta;
                            if( distReal > dist*dist)
                            {
                                firstObstacle = origin.Add(normalizedDirection.Multiply(dist));
                            }
                        }
                        return false;
                    }
                    //si l'obstacle est vers destination
                    //   on voit l'obstacle a vision totel (point)
                    if (obstacleSquaredDistance > m_SquaredSoftVisionRadius )
                    {
                        // Soft crossing before the blocking point but beyond the soft radius:
                        // sight ends at that soft crossing.
                        firstObstacle = obstacle;
                        return false;
                    }                    
                }

                //l'obstacle est entre prev et soft (total)
                //  on collecte les colision segment sauf celle dues a un obstacle
                TVector2D_F obstacleSoft = TVector2D_F.Zero;
                float obstacleSoftSquaredDistance = -1;
                // Remaining case: the nearest soft crossing is within the soft radius. A crossing
                // stops sight if it is fully blocking or lies farther than one soft radius past
                // that first crossing. Example: a soft crossing at squared distance 1 with radius
                // 2 gives radius 3 and radiusSquared 9, so a crossing at squared distance 16
                // counts and one at 4 does not.
                float radius = (float)Math.Sqrt(obstacleSquaredDistance) + m_SoftVisionRadius;
                float radiusSquared = radius * radius;
                for (int i = 0; i < listSegmentInCollision.Count; i++)
                {
                    bool isVisionFullyBlockedSegment = listSegmentInCollision[i].First;
                    float dist = listSegmentInCollision[i].Third;
                    if (isVisionFullyBlockedSegment || dist > radiusSquared)
                    {
                        // Crossings at or beyond the nearest blocking point are skipped; the
                        // nearest remaining one becomes obstacleSoft.
                        if (obstacleRestrictedCollisionSpaceSquaredDistance < 0 || dist < obstacleRestrictedCollisionSpaceSquaredDistance)
                        {
                            if (obstacleSoftSquaredDistance < 0 || obstacleSoftSquaredDistance > dist)
                            {
                                obstacleSoftSquaredDistance = dist;
                                obstacleSoft = listSegmentInCollision[i].Second;
                            }
                        }
                    }
                }

                // With no stop within the soft radius, the point exactly one soft radius along the
                // ray is tested against candidate polygons, and sight ends there if a polygon
                // contains it.
                if (obstacleSoftSquaredDistance < 0 || obstacleSoftSquaredDistance > m_SquaredSoftVisionRadius)
                {                   
                    TVector2D_F destination = origin.Add(normalizedDirection.Multiply(m_SoftVisionRadius));

                    // on collecte les polygones construits se trouvant dans la marge dapres 
                    // Soft vision statique et restriction static

                    TListStruct10<TPolygon2D_F> polyOut = new TListStruct10<TPolygon2D_F>();
                    restrictedCollisionSpaceOrNull.Select(new TBoundingBox2D_F(origin, targetPosition), ref polyOut);

                    for (int i = 0; i < polyOut.Count; i++)
                    {
                        TPolygon2D_F poly = polyIn[i];

                        if (poly.Contains(destination))
                        {
                            obstacleSoftSquaredDistance = m_SquaredSoftVisionRadius;
                            obstacleSoft = destination;
                            break;
                        }
                    }
                }

                // Any stop found means the target is hidden.
                if (obstacleSoftSquaredDistance >= 0)
                {
                    firstObstacle = obstacleSoft;
                    return false;
                }

                firstObstacle = targetPosition;
                return true;
            }

            // No segment crossings: if the origin is inside a polygon and the target lies beyond
            // the soft radius, sight reaches one soft radius forward and ends there when that
            // point is inside a polygon.
            if(originInObstacle)
            {                    
                float dist = THelperGeom_F.SquaredDistance2D(origin, targetPosition);
                if (dist > m_SquaredSoftVisionRadius)
                {
                    //on voit le prochain point dans la direction de destination a concurrence de soft vision radius

                    TVector2D_F destination = origin.Add(normalizedDirection.Multiply(m_SoftVisionRadius));

                    // on collecte les polygones construits se trouvant dans la marge dapres 
                    // Soft vision statique et restriction static

                    TListStruct10<TPolygon2D_F> polyOut = new TListStruct10<TPolygon2D_F>();
                    // This lookup uses a box around the destination point only.
                    restrictedCollisionSpaceOrNull.Select(new TBoundingBox2D_F(destination), ref polyOut);

                    for (int i = 0; i < polyOut.Count; i++)
                    {
                        TPolygon2D_F poly = polyOut[i];

                        if (poly.Contains(destination))
                        {
                            firstObstacle = destination;
                            return false;
                        }
                    }
                }
            }

            firstObstacle = targetPosition;
            return true;
        }

        #endregion

        #region queries et utilitaire

        /// <summary>
        /// A unit is in the soft vision area only when its box centre and all four corners each lie
        /// inside some registered polygon overlapping its box; the first uncovered point returns
        /// false.
        /// </summary>
        public bool IsInSoftVisionArea(TUnit unit)
        {            
            TBoundingBox2D_F bb = unit.BoundingBox_F();

            TListStruct10<TVector2D_F> toCheck = new TListStruct10<TVector2D_F>();
            toCheck.Add(bb.Center);
            toCheck.Add(bb.Max);
            toCheck.Add(bb.MaxXMinY);
            toCheck.Add(bb.Min);
            toCheck.Add(bb.MinXMaxY);

            for (int i = 0; i < toCheck.Count; i++)
            {
                TVector2D_F position = toCheck[i];
                bool inSoftVisionOneTime = false;
                TListStruct10<TPolygon2D_F> polyIn = new TListStruct10<TPolygon2D_F>();
                // Candidates are selected again with the same box for each point.
                m_PolygonGrid.Select(bb, ref polyIn);

                for (int j = 0; j < polyIn.Count; j++)
                {
                    TPolygon2D_F polygon = polyIn[j];
                    if (polygon.Contains(position))
                    {
                        inSoftVisionOneTime = true;
                        break;
                    }
                }
                if (!inSoftVisionOneTime)
                {
                    return false;
                }
            }
            return true;            
        }

        /// <summary>
        /// A single point is in the area when any registered polygon selected for it contains the
        /// point.
        /// </summary>
        public bool IsInSoftVisionArea(TVector2D_F position)
        {
            bool inSoftVisionOneTime = false;

            foreach(TPolygon2D_F polygon in m_PolygonGrid.Select(new TBoundingBox2D_F(position)))
            {                
                if (polygon.Contains(position))
                {
                    inSoftVisionOneTime = true;
                    break;
                }
            }

            
            return inSoftVisionOneTime;
        }   

	#endregion

    }
}
