/*
 * Search node for an A*-style walk over Delaunay edges, holding a parent link, the face it was
 * reached through, and a point.
 */
using System;

using Common.Geom;

namespace Common.Delaunay
{
    public class TDelaunayAStarNode : TSuper, IEquatable< TDelaunayAStarNode >
    {
        TDelaunayEdge m_Edge;
        public TDelaunayEdge Edge { get { return m_Edge; } }

        public TDelaunayAStarNode Parent;
        public TDelaunayFace ParentFace;
        public double G;
        public double H;

        public TVector2D Point;

        public TDelaunayAStarNode( TDelaunayEdge edge )
        {
            m_Edge = edge;
        }

        /// <summary>
        /// Identity depends on the edge alone, so nodes for the same edge collide in hash sets and
        /// dictionaries whatever their other fields hold.
        /// </summary>
        public bool Equals( TDelaunayAStarNode other )
        {
            return m_Edge.Equals( other.Edge );
        }
        public override bool Equals( object obj )
        {
            return m_Edge.Equals( ((TDelaunayAStarNode)obj).Edge );
        }
        public override int GetHashCode()
        {
            return m_Edge.GetHashCode();
        }
    }
}
