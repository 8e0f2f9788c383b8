/*
 * Represents a mesh vertex with a position, a fake flag and the polygons attached to it as fake
 * constraints, and pools its instances. GetOrCreate takes an instance from a static cache or
 * allocates one. The finalizer resets the fields, puts the object back into the cache and
 * re-registers it for finalization, so it can be recycled again. The constraint queries walk the
 * Rot ring around the vertex, starting from its SymEdge.
 */
using System;
using Common.Generic;
using Common.Geom;

namespace Common.Delaunay
{
  public class TDelaunayVertex : TDelaunayElement
  {
    private TVector2D m_Vector2D;
    private bool m_IsFake;
    private TList<TDelaunayPolygon> m_FakeConstraintList;

    public TVector2D Point
    {
      get
      {
        return m_Vector2D;
      }
    }

    public bool IsFake
    {
      get
      {
        return m_IsFake;
      }
    }

    public TList<TDelaunayPolygon> FakeConstraintList
    {
      get
      {
        return m_FakeConstraintList;
      }
    }

    private TDelaunayVertex()
    { }

    #region static method

    private static TList<TDelaunayVertex> m_Cache = new TList<TDelaunayVertex>();
    public static TDelaunayVertex GetOrCreate()
    {
      TDelaunayVertex v;
      // The lock is needed because the finalizer adds to the same cache from the finalizer thread.
      lock( m_Cache )
      {
        if( m_Cache.Count>0 )
        {
          v = m_Cache.RemoveLastAndReturnIt();
        }
        else
        {
          v = new TDelaunayVertex();
        }
      }

      return v;
    }

    #endregion

    public void SetFake()
    {
      m_IsFake = true;
      if( m_FakeConstraintList==null )
        m_FakeConstraintList = new TList<TDelaunayPolygon>();
    }

    /// <summary>
    /// The reset keeps the list object allocated but empty, so a recycled vertex that had been fake
    /// still has a non-null FakeConstraintList.
    /// </summary>
    ~TDelaunayVertex()
    {
      if( m_FakeConstraintList!=null )
        m_FakeConstraintList.Clear();
      m_IsFake = false;
      m_Vector2D.X = 0.0;
      m_Vector2D.Y = 0.0;
      lock( m_Cache )
      {
        m_Cache.Add( this );
      }
      GC.ReRegisterForFinalize( this );
    }

    public void SetCoord( double x, double y )
    {
      m_Vector2D.X = x;
      m_Vector2D.Y = y;
    }

    /// <summary>
    /// Collects each polygon once from the constrained edges around the vertex; the Contains check
    /// makes this quadratic in the number of polygons.
    /// </summary>
    public TList<TDelaunayPolygon> GetConstraintList()
    {
      TList<TDelaunayPolygon> list = new TList<TDelaunayPolygon>();

      TDelaunaySymEdge symEdgeRef, symEdgeCurrent;
      symEdgeCurrent = symEdgeRef = this.SymEdge;

      do
      {
        TDelaunayEdge edge = symEdgeCurrent.Edge;

        if( edge.IsConstrained() )
        {
          foreach( TDelaunayPolygon polygon in edge.ConstraintList )
            if( !list.Contains( polygon ) )
              list.Add( polygon );
        }

        symEdgeCurrent = symEdgeCurrent.Rot;
      }
      while( symEdgeCurrent!=symEdgeRef );

      return list;
    }

    internal int NbConstrainedEdge()
    {
      int i = 0;
      TDelaunaySymEdge ref1 = this.SymEdge;

      TDelaunaySymEdge n = ref1;
      do
      {
        TDelaunayEdge edge = n.Edge;
        if( edge.IsConstrained() )
          i++;

        n = n.Rot;
      }
      while( n!=ref1 );

      return i;
    }

    internal void AddFakeConstraint( TDelaunayPolygon polygon )
    {
      if( m_FakeConstraintList==null )
        m_FakeConstraintList = new TList<TDelaunayPolygon>();

      m_FakeConstraintList.Add( polygon );
    }
  }
}
