/*
 * Groups a constraint polygon's geometry with the mesh vertices tied to it, kept as separate lists
 * of ordinary and fake vertices, plus a ground-occupation flag fixed at construction.
 */
using Common.Helper;
using Common.Geom;
using Common.Generic;

namespace Common.Delaunay
{
  public class TDelaunayPolygon : TSuper
  {
    private int m_Id;
    private static int m_IdGenerator;
    private TPolygon2D m_Polygon;
    private TList<TDelaunayVertex> m_VertexList;
    private TList<TDelaunayVertex> m_FakeVertexList;
    public readonly bool IsStaticGroundOccupation;

    public int Id
    {
      get
      {
        return m_Id;
      }
    }

    public TPolygon2D Polygon
    {
      get
      {
        return m_Polygon;
      }
      set
      {
        m_Polygon = value;
      }
    }

    public TList<TDelaunayVertex> VertexList
    {
      get
      {
        return m_VertexList;
      }
    }

    public TList<TDelaunayVertex> FakeVertexList
    {
      get
      {
        return m_FakeVertexList;
      }
    }

    public TDelaunayPolygon( bool isStaticGroundOccupation )
    {
      // Ids count up from 0 through a static counter shared by all instances, one per
      // construction.
      m_Id = m_IdGenerator;
      m_IdGenerator++;
      m_Polygon = new TPolygon2D();
      m_VertexList = new TList<TDelaunayVertex>();
      m_FakeVertexList = new TList<TDelaunayVertex>();
      IsStaticGroundOccupation = isStaticGroundOccupation;
    }
  }
}
