/*
 * Represents a mesh face as a ring of SymEdge handles, starting at its own SymEdge and followed
 * through Nxt until the walk returns to the start; every query here walks that ring. Faces take a
 * sequential Id from a static counter when ConstructorCode runs. DestructorCode kills a lazily
 * created TKillable, so objects tied to the face, such as TDelaunayFaceKillable, are killed with
 * it.
 */
using System.Collections.Generic;
using Common;
using Common.Generic;
using Common.Geom;

namespace Common.Delaunay
{
    public class TDelaunayFace :
        TDelaunayElement,
        IPoolable
    {
        int m_Id;
        /// <summary>
        /// Shared by all faces and only incremented, so each ConstructorCode call takes the next
        /// Id, even on an object that already had one.
        /// </summary>
        static int m_IdGenerator;

        public int Id
        {
            get { return m_Id; }
        }

        TKillable m_WillBeKilledIfFaceKilled;

        public TKillable WillBeKilledIfFaceKilled
        {
            get
            {
                // Created on first access; DestructorCode kills it and clears the field, so a face
                // that is set up again gets a fresh one.
                if (m_WillBeKilledIfFaceKilled == null)
                {
                    m_WillBeKilledIfFaceKilled = new TKillable();
                }
                return m_WillBeKilledIfFaceKilled;
            }
        }

        public TDelaunayFace()
        {
        }

        public override void ConstructorCode()
        {
            base.ConstructorCode();
            m_Id = m_IdGenerator;
            m_IdGenerator++;
        }

        public override void DestructorCode()
        {
            if (m_WillBeKilledIfFaceKilled != null)
            {
                m_WillBeKilledIfFaceKilled.Kill();
                m_WillBeKilledIfFaceKilled = null;
            }
            base.DestructorCode();
        }

        public TVector2D Center
        {
            get
            {
                int n = 0;
                TVector2D p = TVector2D.Zero;
                var se = this.SymEdge;
                var seTmp = se;
                // Averages the ring's vertices; a triangle (0,0), (3,0), (0,3) gives the sum
                // (3,3), n = 3 and the center (1,1).
                do
                {
                    p = p.Add(seTmp.Vertex.Point);
                    n++;
                    seTmp = seTmp.Nxt;
                }
                while (se != seTmp);
                if (n == 0)
                {
                    return TVector2D.Zero;
                }
                p = p.Multiply(1d / n);
                return p;
            }
        }

        /// <summary>
        /// Return the faces considered neighbours if we have an object with "radius"
        /// that would go from this face to another one. It is a neighbour if:
        /// + The edge is not constrained
        /// + The edge is at least as long as twice the radius
        /// </summary>
        /// <param name="radius"></param>
        /// <returns></returns>
        public TList<TDelaunayFace> AvailableNeighbourList(double radius)
        {
            TList<TDelaunayFace> neighbourList = new TList<TDelaunayFace>();

            var se = this.SymEdge;
            var seTmp = se;
            do
            {
                // With radius 0.5, an unconstrained edge of length 1 or more passes, and the face
                // across it is reached through Sym.
                if (!seTmp.Edge.IsConstrained() &&
                    seTmp.Edge.Length >= 2 * radius)
                {
                    neighbourList.Add(seTmp.Sym.Face);
                }
                seTmp = seTmp.Nxt;
            }
            while (se != seTmp);

            return neighbourList;
        }

        #region Edges
        public void FillEdgeList(TList<TDelaunayEdge> edgeList)
        {
            var se = this.SymEdge;
            var seTmp = se;
            do
            {
                // Appends to the caller's list without clearing it, so repeated calls accumulate
                // edges.
                edgeList.Add(seTmp.Edge);
                seTmp = seTmp.Nxt;
            }
            while (se != seTmp);
        }

        public IEnumerable<TDelaunayEdge> GetEdgeList()
        {
            var se = this.SymEdge;
            var seTmp = se;
            do
            {
                // Lazy counterpart of FillEdgeList: the ring is walked as the caller iterates, so
                // changes to the ring during enumeration affect what is produced.
                yield return seTmp.Edge;
                seTmp = seTmp.Nxt;
            }
            while (se != seTmp);
        }
        #endregion
    }

    /// <summary>
    /// Killed when the face it refers to is killed
    /// </summary>
    public class TDelaunayFaceKillable : TKillable, IOnKillableElementKilled
    {
        TDelaunayFace m_DelaunayFace;
        public TDelaunayFace DelaunayFace
        {
            get { return m_DelaunayFace; }
        }

        /// <summary>
        /// Built with this object as listener, which is why the class implements
        /// IOnKillableElementKilled and receives the kill of the watched face object.
        /// </summary>
        TKillableRefWithEvent<TKillable> m_Ref;

        public TDelaunayFaceKillable(TDelaunayFace face)
        {
            m_DelaunayFace = face;
            m_Ref = new TKillableRefWithEvent<TKillable>(this);
            // Reading the property creates the face's killable if it does not exist yet.
            m_Ref.Set(m_DelaunayFace.WillBeKilledIfFaceKilled);
        }

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // The guard avoids a second Kill when this object was already killed directly.
            if (!Killed)
            {
                Kill();
            }
        }
    }
}
