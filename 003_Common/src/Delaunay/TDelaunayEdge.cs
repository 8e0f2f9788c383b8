/*
 * Represents one mesh edge reached through its SymEdge handle, answers geometric questions about
 * it, and holds the polygons that constrain it. Endpoints come from the handle and its Sym twin,
 * and the Delaunay tests read the vertex two Nxt steps along each side's ring, which is the
 * opposite corner when both faces are triangles. Instances are recycled: the finalizer empties the
 * constraint list, parks the object in a static cache and re-registers itself, and GetOrCreate
 * hands out cached objects before allocating new ones.
 */
using System;
using Common;
using Common.Generic;
using Common.Geom;
using Common.Helper;

namespace Common.Delaunay
{
    public class TDelaunayEdge :
        TDelaunayElement
    {
        /// <summary>
        /// Created lazily by the first AddConstraint call; null and empty both mean unconstrained,
        /// as IsConstrained checks.
        /// </summary>
        TList<TDelaunayPolygon> m_ConstraintList;

        public TList<TDelaunayPolygon> ConstraintList
        {
            get { return m_ConstraintList; }
        }

        private TDelaunayEdge()
        {
        }

        ~TDelaunayEdge()
        {
            if (m_ConstraintList != null)
            {
                m_ConstraintList.Clear();
            }
            // Locked because finalizers run on the finalizer thread while GetOrCreate may run on
            // another.
            lock (m_Cache)
            {
                m_Cache.Add(this);
            }
            // Without this, the resurrected object would not be finalized again after its next
            // release and would never return to the cache a second time.
            GC.ReRegisterForFinalize(this);
        }

        static TList<TDelaunayEdge> m_Cache = new TList<TDelaunayEdge>();

        public static TDelaunayEdge GetOrCreate()
        {
            TDelaunayEdge edge;
            lock (m_Cache)
            {
                if (m_Cache.Count > 0)
                {
                    // A reused edge comes back as it was cached, with only its constraint list
                    // emptied by the finalizer.
                    edge = m_Cache.RemoveLastAndReturnIt();
                }
                else
                {
                    edge = new TDelaunayEdge();
                }
            }
            return edge;
        }

        public TVector2D P1
        {
            get { return this.SymEdge.Vertex.Point; }
        }

        public TVector2D P2
        {
            get { return this.SymEdge.Sym.Vertex.Point; }
        }

        public double Length
        {
            get { return THelperGeom.Distance2D(this.P1, this.P2); }
        }

        public TVector2D Center
        {
            get { return THelperGeom.Middle(this.P1, this.P2); }
        }

        public bool IsDelaunay()
        {
            var se = SymEdge;
            var sym_se = se.Sym;
            var nextNext_sym_se = sym_se.Nxt.Nxt;
            var nextNext_se = se.Nxt.Nxt;
            // Passes the edge's two endpoints, the far vertex of this side's face and the far
            // vertex of the other side's face; a true result marks the edge as not Delaunay, which
            // is then negated.
            bool isNotDelaunay = THelperGeom.IsPointInCircle(se.Vertex.Point, sym_se.Vertex.Point, nextNext_se.Vertex.Point, nextNext_sym_se.Vertex.Point);
            return !isNotDelaunay;
        }

        public bool IsFlippableAndNotDelaunay()
        {
            var se = SymEdge;
            var sym_se = se.Sym;
            var nextNext_sym_se = sym_se.Nxt.Nxt;
            var nextNext_se = se.Nxt.Nxt;
            // Both triangles that the flipped diagonal would form, built from the two far vertices
            // and one endpoint each, must be strictly counter-clockwise; a zero result means
            // collinear points and also rejects the flip.
            if (THelperGeom.CCW(nextNext_sym_se.Vertex.Point, sym_se.Vertex.Point, nextNext_se.Vertex.Point) <= 0 ||
                THelperGeom.CCW(nextNext_se.Vertex.Point, se.Vertex.Point, nextNext_sym_se.Vertex.Point) <= 0)
            {
                return false; // We don't flip non-flippable edges
            }
            return THelperGeom.IsPointInCircle(se.Vertex.Point, sym_se.Vertex.Point, nextNext_se.Vertex.Point, nextNext_sym_se.Vertex.Point);
        }

        public bool IsConstrained()
        {
            return m_ConstraintList != null && m_ConstraintList.Count > 0;
        }

        internal void AddConstraint(TDelaunayPolygon polygon)
        {
            if (m_ConstraintList == null)
            {
                m_ConstraintList = new TList<TDelaunayPolygon>();
            }
            m_ConstraintList.Add(polygon);
        }

        /// <summary>
        /// Unlike AddConstraint, skips a polygon already present, so each polygon is stored once;
        /// AddConstraints uses the plain variant and can store duplicates.
        /// </summary>
        internal void AddConstraint_IFN(TDelaunayPolygon polygon)
        {
            if (m_ConstraintList == null)
            {
                m_ConstraintList = new TList<TDelaunayPolygon>();
            }
            if (!m_ConstraintList.Contains(polygon))
            {
                m_ConstraintList.Add(polygon);
            }
        }

        internal void AddConstraints(TList<TDelaunayPolygon> polygons)
        {
            foreach (TDelaunayPolygon polygon in polygons)
            {
                AddConstraint(polygon);
            }
        }

        /// <summary>
        /// Expects an earlier AddConstraint, since the list only exists after one.
        /// </summary>
        internal void RemoveConstraint(TDelaunayPolygon polygon)
        {
            m_ConstraintList.Remove(polygon);
        }

        internal bool HasConstraint(TDelaunayPolygon polygon)
        {
            return m_ConstraintList != null && m_ConstraintList.Contains(polygon);
        }

        /// <summary>
        /// Tests both sides of each edge and returns the face on this edge's matching side; null
        /// when the two edges share no face.
        /// </summary>
        internal TDelaunayFace CommonFace(TDelaunayEdge edge)
        {
            if (SymEdge.Face == edge.SymEdge.Face ||
                SymEdge.Face == edge.SymEdge.Sym.Face)
            {
                return SymEdge.Face;
            }
            else if (SymEdge.Sym.Face == edge.SymEdge.Face ||
                SymEdge.Sym.Face == edge.SymEdge.Sym.Face)
            {
                return SymEdge.Sym.Face;
            }
            return null; // shouldn't happen
        }
    }
}
