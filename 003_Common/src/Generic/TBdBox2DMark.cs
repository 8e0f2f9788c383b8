/*
 * Keeps time-limited markers in a 2D bounding-box tree, so callers can mark an area as occupied
 * until a given game time. Callers can later ask whether a point or box is still marked, or which
 * marker center is nearest. Expired markers are not removed on a timer. Instead, each Mark,
 * IsMarked and closest-marker query purges the expired markers it runs into, collecting them first
 * and removing them after the tree walk ends. The double-precision version can tie a marker to a
 * killable object so that killing it drops the marker early. The _F version repeats the logic with
 * float vectors and has no such link.
 */
#region Head

namespace Common.Generic
{
    using System;
    using System.Collections.Generic;
    using Common.Geom;
    using Common.Helper;

    #endregion

    /// <summary>
    /// One marker: creation time, expiry time and center, plus the tree it lives in so that it can
    /// remove itself.
    /// </summary>
    internal class TLocationMarkerWithLimitTime:TSuper,IOnKillableElementKilled
    {
        internal readonly double LimitGameTime;
        internal readonly TVector2D Center;
        internal readonly double CreationGameTime;
        private readonly IGIS<TLocationMarkerWithLimitTime> m_GIS;
        /// <summary>
        /// Created only when a killable is supplied. Its event calls OnKillableElementKilled on
        /// this marker.
        /// </summary>
        private TKillableRefWithEvent<TKillable> m_KillableRef;

        internal TLocationMarkerWithLimitTime(
            double creationGameTime,
            double limitGameTime,
            TVector2D center,
            IGIS<TLocationMarkerWithLimitTime> gis,
            TKillable killableToCancelOrNull)
        {
            m_GIS=gis;
            CreationGameTime=creationGameTime;
            LimitGameTime=limitGameTime;
            Center=center;
            if(killableToCancelOrNull!=null)
            {
                m_KillableRef=new TKillableRefWithEvent<TKillable>(this);
                m_KillableRef.Set(killableToCancelOrNull);
            }
        }

        #region IOnKillableElementKilled Members

        public void OnKillableElementKilled(TKillable killable,TKillableRefBase sender)
        {
            // The marker may already be gone because an earlier query purged it as expired, so the
            // removal is guarded by Contains.
            if(m_GIS.Contains(this))
            {
                m_GIS.Remove(this);
            }
        }

        #endregion
    }

    public class TGISLocationMarkerWithLimitTime:TSuper
    {
        private IGIS<TLocationMarkerWithLimitTime> m_GIS;

        public TGISLocationMarkerWithLimitTime()
            : base()
        {
            // Boxes stored in the tree are fattened by Fat with factor 0.1, so queries are tested
            // against the enlarged boxes rather than those passed to Mark.
            m_GIS=new TBoundingBox2DTree<TLocationMarkerWithLimitTime>(0.1);
        }

        public void Clear()
        {
            m_GIS.Clear();
        }

        /// <summary>
        /// Adds a marker covering boundingBox until currentGameTime+timeToWait. For example, with
        /// currentGameTime 10 and timeToWait 5, the area counts as marked up to and including time
        /// 15. Unexpired markers already overlapping the box are kept, so several markers can cover
        /// the same area.
        /// </summary>
        public void Mark(TBoundingBox2D boundingBox,TVector2D center,double currentGameTime,double timeToWait,TKillable killableToCancelOrNull)
        {
            TList<TLocationMarkerWithLimitTime> listRemove=null;
            // Expired markers are only collected here. Removing them inside the loop would change
            // the tree while Select's lazy walk is still traversing it.
            foreach(TLocationMarkerWithLimitTime locationMarkerWithLimitTime in m_GIS.Select(boundingBox))
            {
                if(locationMarkerWithLimitTime.LimitGameTime<currentGameTime)
                {
                    if(listRemove==null)
                    {
                        listRemove=new TList<TLocationMarkerWithLimitTime>();
                    }
                    listRemove.Add(locationMarkerWithLimitTime);
                }
            }
            if(listRemove!=null)
            {
                foreach(TLocationMarkerWithLimitTime locationMarkerWithLimitTime in listRemove)
                {
                    m_GIS.Remove(locationMarkerWithLimitTime);
                }
            }
            TLocationMarkerWithLimitTime locationMarkerToAdd=new TLocationMarkerWithLimitTime(
                        currentGameTime,
                        currentGameTime+timeToWait,
                        center,
                        m_GIS,
                        killableToCancelOrNull);
            m_GIS.Add(locationMarkerToAdd,boundingBox);
        }

        /// <summary>
        /// A point query: the position is turned into a box built from that single point.
        /// </summary>
        public bool IsMarked(TVector2D position,double currentGameTime)
        {
            return IsMarked(new TBoundingBox2D(position),currentGameTime);
        }

        /// <summary>
        /// Returns true when any stored box overlapping boundingBox has not expired; a marker whose
        /// LimitGameTime equals currentGameTime still counts. The loop does not stop at the first
        /// hit, so every expired overlapping marker is gathered and purged.
        /// </summary>
        public bool IsMarked(TBoundingBox2D boundingBox,double currentGameTime)
        {
            TList<TLocationMarkerWithLimitTime> listSelect=null;
            bool result=false;
            foreach(TLocationMarkerWithLimitTime locationMarkerWithLimitTime in m_GIS.Select(boundingBox))
            {
                if(locationMarkerWithLimitTime.LimitGameTime>=currentGameTime)
                {
                    result=true;
                }
                else
                {
                    if(listSelect==null)
                    {
                        listSelect=new TList<TLocationMarkerWithLimitTime>();
                    }
                    listSelect.Add(locationMarkerWithLimitTime);
                }
            }
            if(listSelect!=null)
            {
                foreach(TLocationMarkerWithLimitTime locationMarkerWithLimitTime in listSelect)
                {
                    m_GIS.Remove(locationMarkerWithLimitTime);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the center of the nearest marker that meets four conditions: its stored box
        /// contains position, it has not expired, it was created at or after minGameTime, and it
        /// lies within limitRadius. If none qualifies, it returns TVector2D.Null. Only markers hit
        /// by the point query are considered, so limitRadius narrows the choice but never widens
        /// the search.
        /// </summary>
        public TVector2D GetClosestOrNull(TVector2D position,double limitRadius,double currentGameTime,double minGameTime)
        {
            TVector2D result=TVector2D.Null;
            IEnumerable<TLocationMarkerWithLimitTime> enumerable=m_GIS.Pick(position);
            // Pick returns null rather than an empty sequence when nothing lies under the
            // position.
            if(enumerable!=null)
            {
                bool resultIsValid=false;
                // Distances are compared squared, which avoids square roots. For example,
                // limitRadius 3 gives 9, so a center at squared distance 4 is accepted and one at
                // squared distance 16 is rejected.
                double limitRadiusPow2=limitRadius*limitRadius;
                TList<TLocationMarkerWithLimitTime> listSelect=null;
                foreach(TLocationMarkerWithLimitTime locationMarkerWithLimitTime in enumerable)
                {
                    if(locationMarkerWithLimitTime.LimitGameTime>=currentGameTime)
                    {
                        if(locationMarkerWithLimitTime.CreationGameTime>=minGameTime)
                        {
                            double distancePow2=THelperGeom.SquaredDistance2D(position,locationMarkerWithLimitTime.Center);
                            // The first accepted candidate skips the comparison, because result
                            // still holds TVector2D.Null. Later candidates replace it only when
                            // strictly closer, so a tie keeps the earlier marker.
                            if(!resultIsValid||distancePow2<THelperGeom.SquaredDistance2D(position,result))
                            {
                                if(limitRadiusPow2>=distancePow2)
                                {
                                    resultIsValid=true;
                                    result=locationMarkerWithLimitTime.Center;
                                }
                            }
                        }
                    }
                    else
                    {
                        if(listSelect==null)
                        {
                            listSelect=new TList<TLocationMarkerWithLimitTime>();
                        }
                        listSelect.Add(locationMarkerWithLimitTime);
                    }
                }
                if(listSelect!=null)
                {
                    foreach(TLocationMarkerWithLimitTime locationMarkerWithLimitTime in listSelect)
                    {
                        m_GIS.Remove(locationMarkerWithLimitTime);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Float counterpart of the marker, without a killable link. It leaves the tree only through
    /// expiry purging or Clear.
    /// </summary>
    internal class TLocationMarkerWithLimitTime_F:TSuper
    {
        internal readonly double CreationGameTime;
        internal readonly double LimitGameTime;
        internal readonly TVector2D_F Center;

        #region Constructors

        internal TLocationMarkerWithLimitTime_F(
            double creationGameTime,
            double limitGameTime,
            TVector2D_F center)
        {
            CreationGameTime=creationGameTime;
            LimitGameTime=limitGameTime;
            Center=center;
        }

        #endregion
    }

    public class TGISLocationMarkerWithLimitTime_F:TSuper
    {
        private IGIS_F<TLocationMarkerWithLimitTime_F> m_GIS;

        #region Constructors

        public TGISLocationMarkerWithLimitTime_F()
            : base()
        {
            // Uses the same 0.1 fat factor as the double version, given as a float.
            m_GIS=new TBoundingBox2DTree_F<TLocationMarkerWithLimitTime_F>(0.1f);
        }

        #endregion

        public void Clear()
        {
            m_GIS.Clear();
        }

        /// <summary>
        /// Behaves like the double-precision Mark: it purges expired overlapping markers, then adds
        /// one lasting until currentGameTime+timeToWait.
        /// </summary>
        public void Mark(TBoundingBox2D_F boundingBox,TVector2D_F center,double currentGameTime,double timeToWait)
        {
            TList<TLocationMarkerWithLimitTime_F> listRemove=null;
            foreach(TLocationMarkerWithLimitTime_F locationMarkerWithLimitTime in m_GIS.Select(boundingBox))
            {
                if(locationMarkerWithLimitTime.LimitGameTime<currentGameTime)
                {
                    if(listRemove==null)
                    {
                        listRemove=new TList<TLocationMarkerWithLimitTime_F>();
                    }
                    listRemove.Add(locationMarkerWithLimitTime);
                }
            }
            if(listRemove!=null)
            {
                foreach(TLocationMarkerWithLimitTime_F locationMarkerWithLimitTime in listRemove)
                {
                    m_GIS.Remove(locationMarkerWithLimitTime);
                }
            }
            TLocationMarkerWithLimitTime_F locationMarkerToAdd=new TLocationMarkerWithLimitTime_F(
                        currentGameTime,
                        currentGameTime+timeToWait,
                        center);
            m_GIS.Add(locationMarkerToAdd,boundingBox);
        }

        public bool IsMarked(TVector2D_F position,double currentGameTime)
        {
            return IsMarked(new TBoundingBox2D_F(position),currentGameTime);
        }

        /// <summary>
        /// Follows the same rule as the double version: true if any overlapping marker has a
        /// LimitGameTime at or after currentGameTime, and every expired marker seen is purged.
        /// </summary>
        public bool IsMarked(TBoundingBox2D_F boundingBox,double currentGameTime)
        {
            TList<TLocationMarkerWithLimitTime_F> listSelect=null;
            bool result=false;
            foreach(TLocationMarkerWithLimitTime_F locationMarkerWithLimitTime in m_GIS.Select(boundingBox))
            {
                if(locationMarkerWithLimitTime.LimitGameTime>=currentGameTime)
                {
                    result=true;
                }
                else
                {
                    if(listSelect==null)
                    {
                        listSelect=new TList<TLocationMarkerWithLimitTime_F>();
                    }
                    listSelect.Add(locationMarkerWithLimitTime);
                }
            }
            if(listSelect!=null)
            {
                foreach(TLocationMarkerWithLimitTime_F locationMarkerWithLimitTime in listSelect)
                {
                    m_GIS.Remove(locationMarkerWithLimitTime);
                }
            }
            return result;
        }

        /// <summary>
        /// Works like GetClosestOrNull but returns TVector2D_F.Zero when no marker qualifies.
        /// </summary>
        public TVector2D_F getClosestOrZero(TVector2D_F position,double limitRadius,double currentGameTime,double minGameTime)
        {
            TVector2D_F result=TVector2D_F.Zero;
            // Null means the point query hit nothing.
            IEnumerable<TLocationMarkerWithLimitTime_F> enumerable=m_GIS.Pick(position);
            if(enumerable!=null)
            {
                bool resultIsValid=false;
                double limitRadiusPow2=limitRadius*limitRadius;
                TList<TLocationMarkerWithLimitTime_F> listSelect=null;
                foreach(TLocationMarkerWithLimitTime_F locationMarkerWithLimitTime in enumerable)
                {
                    if(locationMarkerWithLimitTime.LimitGameTime>=currentGameTime)
                    {
                        if(locationMarkerWithLimitTime.CreationGameTime>=minGameTime)
                        {
                            double distancePow2=THelperGeom_F.SquaredDistance2D(position,locationMarkerWithLimitTime.Center);
                            if(!resultIsValid||distancePow2<THelperGeom_F.SquaredDistance2D(position,result))
                            {
                                if(limitRadiusPow2>=distancePow2)
                                {
                                    resultIsValid=true;
                                    result=locationMarkerWithLimitTime.Center;
                                }
                            }
                        }
                    }
                    else
                    {
                        if(listSelect==null)
                        {
                            listSelect=new TList<TLocationMarkerWithLimitTime_F>();
                        }
                        listSelect.Add(locationMarkerWithLimitTime);
                    }
                }
                if(listSelect!=null)
                {
                    foreach(TLocationMarkerWithLimitTime_F locationMarkerWithLimitTime in listSelect)
                    {
                        m_GIS.Remove(locationMarkerWithLimitTime);
                    }
                }
            }
            return result;
        }
    }
}
