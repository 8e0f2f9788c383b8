/*
 * Base for mesh faces and edges: each keeps one SymEdge handle into the half-edge structure and an
 * integer mark that traversal code can set and read. ConstructorCode repeats the constructor's
 * reset and subclasses extend it, while DestructorCode is an empty hook that faces override.
 */
using Common;
using Common.Generic;

namespace Common.Delaunay
{
    public abstract class TDelaunayElement :
        TSuper,
        IPoolable
    {
        TDelaunaySymEdge m_SymEdge;
        int m_MarkingIndex;

        public TDelaunaySymEdge SymEdge
        {
            get { return m_SymEdge; }
        }

        public void SetSymEdge(TDelaunaySymEdge symEdge)
        {
            m_SymEdge = symEdge;
        }

        public int MarkingIndex
        {
            get { return m_MarkingIndex; }
            set { m_MarkingIndex = value; }
        }

        public TDelaunayElement()
        {
            m_MarkingIndex = 0;
            m_SymEdge = null;
        }

        #region Manage data structure

        public virtual void ConstructorCode()
        {
            m_MarkingIndex = 0;
            m_SymEdge = null;
        }

        public virtual void DestructorCode()
        {
        }

        #endregion
    }
}
