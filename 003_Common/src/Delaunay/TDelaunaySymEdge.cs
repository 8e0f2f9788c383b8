/*
 * Models a directed half-edge of the mesh topology. Each instance holds a Next link around its
 * face and a Rotate link, and Sym, Pri and Ret are composed from these two, so they work only once
 * the mesh has set both links on every half-edge involved. It also carries the vertex, edge and
 * face it belongs to, set by mesh code. The counting helpers walk the Nxt or Rot ring until it
 * returns to this half-edge, so they rely on those rings being closed.
 */
using Common.Helper;
using Common.Generic;
using Common.Geom;

namespace Common.Delaunay
{
  public class TDelaunaySymEdge : TKillable
  {
    /// <summary>
    /// Static switch for all instances; while it is false, CheckInvariant returns true at once.
    /// </summary>
    public static bool FULL_ASSERT = false;

    private int m_Id;
    private static int m_IdGenerator;
    private TDelaunaySymEdge m_Next;
    private TDelaunaySymEdge m_Rotate;
    private TDelaunayVertex m_Vertex;
    private TDelaunayEdge m_Edge;
    private TDelaunayFace m_Face;

    internal int Id
    {
      get
      {
        return m_Id;
      }
    }

    public TDelaunaySymEdge()
    {
      m_Id = m_IdGenerator;
      m_IdGenerator++;

      m_Next = null;
      m_Rotate = null;
      m_Vertex = null;
      m_Edge = null;
      m_Face = null;
    }

    protected override void OnKilled()
    {
      base.OnKilled();
    }

    #region access

    public TDelaunaySymEdge Nxt // next same Face
    {
      get
      {
        return m_Next;
      }
    }

    public TDelaunaySymEdge Pri // prior same Face
    {
      get
      {
        return m_Rotate.m_Next.m_Rotate;
      }
    }

    public TDelaunaySymEdge Rot // next same Edge & different Face
    {
      get
      {
        return m_Rotate;
      }
    }

    public TDelaunaySymEdge Ret // rotate prior
    {
      get
      {
        return m_Next.m_Rotate.m_Next;
      }
    }

    public TDelaunaySymEdge Sym // sym Edge
    {
      get
      {
        return m_Next.m_Rotate;
      }
    }

    public TDelaunayVertex Vertex
    {
      get
      {
        return m_Vertex;
      }
    }

    public TDelaunayEdge Edge
    {
      get
      {
        return m_Edge;
      }
    }

    public TDelaunayFace Face
    {
      get
      {
        return m_Face;
      }
    }

    public void SetVertex( TDelaunayVertex v )
    {
      m_Vertex = v;
    }

    public void SetEdge( TDelaunayEdge e )
    {
      m_Edge = e;
    }

    public void SetFace( TDelaunayFace f )
    {
      m_Face = f;
    }
    #endregion

    internal void SetNext( TDelaunaySymEdge next )
    {
      m_Next = next;
    }

    internal void SetRotate( TDelaunaySymEdge rotate )
    {
      m_Rotate = rotate;
    }

    public bool IsTriangle()
    {
      return Nxt.Nxt.Nxt==this;
    }

    public int NbEdgeInFace()
    {
      int i = 0;
      TDelaunaySymEdge e = this;
      do
      {
        i++;
        e = e.Nxt;
      }
      while( e!=this );
      return i;
    }

    public int NbEdgeFromVertex()
    {
      int i = 0;
      TDelaunaySymEdge e = this;
      do
      {
        i++;
        e = e.Rot;
      }
      while( e!=this );
      return i;
    }

    /// <summary>
    /// True when three things hold. The corner at this vertex, between the prior and next vertices
    /// of the face, is counterclockwise or flat (CCW&gt;=0). The face has more than three sides. No
    /// other vertex of the face lies in the triangle prior-this-next. Example: in a quadrilateral
    /// only the single opposite vertex is tested.
    /// </summary>
    internal bool IsFaceSplitableHere( bool beTolerantToAvoidNumericNightmare )
    {
      TDelaunaySymEdge na = this.Nxt;
      TDelaunaySymEdge pa = this.Pri;

      double fCCWEpsilon = THelperGeom.CCW( pa.Vertex.Point, this.Vertex.Point, na.Vertex.Point );

      if( fCCWEpsilon>=0 && !this.IsTriangle() )
      {
        TDelaunaySymEdge e = na.Nxt;
        while( e!=pa )
        {
          if( THelperGeom.IsPointInTriangle( pa.Vertex.Point, this.Vertex.Point, na.Vertex.Point, e.Vertex.Point, beTolerantToAvoidNumericNightmare ) )
            return false;
          e = e.Nxt;
        }
        return true;
      }
      return false;
    }

    internal bool CheckInvariant()
    {
      if( !FULL_ASSERT )
        return true;

      if( m_Id>50 )
      {
        TDelaunaySymEdge e = this;
        do
        {
          e = e.Nxt;
        }
        while( e!=this );
      }

      return true;
    }
  }
}
