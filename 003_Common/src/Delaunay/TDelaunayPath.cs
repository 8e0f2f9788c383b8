/*
 * Turns a chain of crossed Delaunay edges into a curve of turns around corners, for a path of
 * given radius between a start and an end point. Callers add A* nodes with AddNode and then call
 * Prepare. Prepare reads each node's edge, puts the endpoint it adds on the left or right side,
 * and feeds it to a funnel. The funnel's apex moves forward and records a turn in m_Curve each
 * time it jumps to a real vertex. Every funnel test compares move vectors from CalculateMove,
 * which offsets segments by the curve radius, and feeding stops once any left vertex comes within
 * one diameter of any right vertex.
 */
using Common.Generic;
using Common.Geom;
using Common.Helper;

namespace Common.Delaunay
{
  public class TDelaunayPath : TSuper
  {
    public readonly double NbIteration;
    private double m_PrepareTimeMs;
    /// <summary>
    /// Null until the first AddNode; Prepare skips all funnel work while it is null, and NodeList
    /// then returns null.
    /// </summary>
    private TList<TDelaunayAStarNode> m_NodeList;
    /// <summary>
    /// Built in the constructor; Prepare appends turns to it through AddTurn, and its Radius drives
    /// both the offset moves and the channel width test.
    /// </summary>
    private TDelaunayCurve m_Curve;
    private bool m_IsPrepared;

    public double PrepareTimeMs
    {
      get
      {
        return m_PrepareTimeMs;
      }
    }

    public TList<TDelaunayAStarNode> NodeList
    {
      get
      {
        return m_NodeList;
      }
    }

    public TDelaunayCurve Curve
    {
      get
      {
        return m_Curve;
      }
    }

    public TDelaunayPath( TVector2D begin, TVector2D end, double radius, double nbIteration )
    {
      m_Curve = new TDelaunayCurve( begin, end, radius );
      NbIteration = nbIteration;
    }

    /// <summary>
    /// Nodes must be added in path order, because Prepare expects each edge to share one endpoint
    /// with the previous left or right vertex.
    /// </summary>
    internal void AddNode( TDelaunayAStarNode node )
    {
      if( m_NodeList==null )
        m_NodeList = new TList<TDelaunayAStarNode>();
      m_NodeList.Add( node );
    }

    private bool CheckFunnelDistanceToApex( TVector2D apex, bool isApexAPoint, TList<TDelaunayVertex> funnel )
    {
      foreach( TDelaunayVertex v in funnel )
      {
      }
      return true;
    }

    /// <summary>
    /// Adds newVertex to one side of the funnel, then advances the apex. On the chosen side, the
    /// last vertex of the chain is popped while the move towards the new vertex does not turn
    /// strictly the right way relative to the move towards that last vertex. Both moves start from
    /// the vertex before the last, or from the apex when one vertex remains. The test is
    /// CCW(m,n)&lt;=0 on the right and &gt;=0 on the left, so a flat case pops on both sides.
    /// Updates previousLeftVertex or previousRightVertex, which Prepare uses to sort the next edge.
    /// </summary>
    private void InsertVertexInFunnel( TDelaunayVertex newVertex, bool isNewVertexAPoint, bool isNewVertexOnTheRight, ref TDelaunayVertex previousLeftVertex, ref TDelaunayVertex previousRightVertex, TList<TDelaunayVertex> funnelLeft, TList<TDelaunayVertex> funnelRight, double epsilon, ref TVector2D apex, ref bool isApexOnTheLeft, ref bool isApexAPoint )
    {
      if( isNewVertexOnTheRight )
      {
        bool rightChainIsConvex = false;
        while( !rightChainIsConvex && funnelRight.Count>0 )
        {
          TVector2D m, n;
          if( funnelRight.Count>1 )
          {
            CalculateMove( funnelRight[funnelRight.Count-2].Point, funnelRight[funnelRight.Count-2].IsFake, true, newVertex.Point, isNewVertexAPoint, true, epsilon, out m );
            CalculateMove( funnelRight[funnelRight.Count-2].Point, funnelRight[funnelRight.Count-2].IsFake, true, funnelRight[funnelRight.Count-1].Point, funnelRight[funnelRight.Count-1].IsFake, true, epsilon, out n );
          }
          else
          {
            // With a single vertex left, the move starts at the apex, whose side flag is the
            // opposite of isApexOnTheLeft; at the start point the apex is a point.
            CalculateMove( apex, isApexAPoint, !isApexOnTheLeft, newVertex.Point, isNewVertexAPoint, true, epsilon, out m );
            CalculateMove( apex, isApexAPoint, !isApexOnTheLeft, funnelRight[0].Point, funnelRight[0].IsFake, true, epsilon, out n );
          }
          if( THelperGeom.CCW( m, n )<=0 )
          {
            funnelRight.RemoveAt( funnelRight.Count-1 );
          }
          else
          {
            rightChainIsConvex = true;
          }
        }
        funnelRight.Add( newVertex );
        previousRightVertex = newVertex;
      }
      else
      {
        bool leftChainIsConvex = false;
        while( !leftChainIsConvex && funnelLeft.Count>0 )
        {
          TVector2D m, n;
          if( funnelLeft.Count>1 )
          {
            CalculateMove( funnelLeft[funnelLeft.Count-2].Point, funnelLeft[funnelLeft.Count-2].IsFake, false, newVertex.Point, isNewVertexAPoint, false, epsilon, out m );
            CalculateMove( funnelLeft[funnelLeft.Count-2].Point, funnelLeft[funnelLeft.Count-2].IsFake, false, funnelLeft[funnelLeft.Count-1].Point, funnelLeft[funnelLeft.Count-1].IsFake, false, epsilon, out n );
          }
          else
          {
            CalculateMove( apex, isApexAPoint, !isApexOnTheLeft, newVertex.Point, isNewVertexAPoint, false, epsilon, out m );
            CalculateMove( apex, isApexAPoint, !isApexOnTheLeft, funnelLeft[0].Point, funnelLeft[0].IsFake, false, epsilon, out n );
          }
          if( THelperGeom.CCW( m, n )>=0 )
          {
            funnelLeft.RemoveAt( funnelLeft.Count-1 );
          }
          else
          {
            leftChainIsConvex = true;
          }
        }
        funnelLeft.Add( newVertex );
        previousLeftVertex = newVertex;
      }

      // While both chains are non-empty, compare the moves from the apex to the first left and
      // first right vertices. If CCW(m,p)>0 the sides have crossed, so the head with the shorter
      // move becomes the apex, is recorded as a turn and is removed, and the loop checks the new
      // heads. A fake head is never promoted, so b stays false and the loop ends.
      int i = 0;
      bool b = true;
      while( funnelRight.Count>0 && funnelLeft.Count>0 && b!=false )
      {
        i++;

        b = false;
        TVector2D m, p;
        CalculateMove( apex, isApexAPoint, !isApexOnTheLeft, funnelLeft[0].Point, funnelLeft[0].IsFake, false, epsilon, out m );
        CalculateMove( apex, isApexAPoint, !isApexOnTheLeft, funnelRight[0].Point, funnelRight[0].IsFake, true, epsilon, out p );
        if( THelperGeom.CCW( m, p )>0 )
        {
          // Example: squared lengths 4 and 9 pick the left head; on a tie the right head is taken.
          if( m.NormeSquared()<p.NormeSquared() )
          {
            if( !funnelLeft[0].IsFake )
            {
              apex = funnelLeft[0].Point;
              // A real corner is now the apex, so later moves start from it with a side rather
              // than as a point.
              isApexAPoint = false;
              isApexOnTheLeft = true;
              if( !funnelLeft[0].IsFake ) // ne garde pas les fausses coordonnées dans la Curve
              {
                m_Curve.AddTurn( apex, isApexOnTheLeft );
              }
              funnelLeft.RemoveAt( 0 );
              b = true;
            }
          }
          else
          {
            if( !funnelRight[0].IsFake )
            {
              apex = funnelRight[0].Point;
              isApexAPoint = false;
              isApexOnTheLeft = false;
              if( !funnelRight[0].IsFake ) // ne garde pas les fausses coordonnées dans la Curve
              {
                m_Curve.AddTurn( apex, isApexOnTheLeft );
              }
              funnelRight.RemoveAt( 0 );
              b = true;
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds the end point to both chains as one fake mesh vertex flagged as a point, so the funnel
    /// closes on it. The side whose last vertex is farther from the apex is fed first: when the
    /// left one is nearer, the order is right then left. Being fake, it never becomes the apex or a
    /// turn.
    /// </summary>
    private void InsertFinalVertexInFunnel( TVector2D point, ref TDelaunayVertex previousLeftVertex, ref TDelaunayVertex previousRightVertex, TList<TDelaunayVertex> funnelLeft, TList<TDelaunayVertex> funnelRight, double epsilon, ref TVector2D apex, ref bool isApexOnTheLeft, ref bool isApexAPoint, TDelaunayMesh mesh )
    {
      TDelaunayVertex vertex = mesh.CreateFakeVertex();
      vertex.SetCoord( point.X, point.Y );
      if( THelperGeom.SquaredDistance2D( apex, previousLeftVertex.Point ) < THelperGeom.SquaredDistance2D( apex, previousRightVertex.Point ) )
      {
        InsertVertexInFunnel( vertex, true, true, ref previousLeftVertex, ref previousRightVertex, funnelLeft, funnelRight, epsilon, ref apex, ref isApexOnTheLeft, ref isApexAPoint );
        InsertVertexInFunnel( vertex, true, false, ref previousLeftVertex, ref previousRightVertex, funnelLeft, funnelRight, epsilon, ref apex, ref isApexOnTheLeft, ref isApexAPoint );
      }
      else
      {
        InsertVertexInFunnel( vertex, true, false, ref previousLeftVertex, ref previousRightVertex, funnelLeft, funnelRight, epsilon, ref apex, ref isApexOnTheLeft, ref isApexAPoint );
        InsertVertexInFunnel( vertex, true, true, ref previousLeftVertex, ref previousRightVertex, funnelLeft, funnelRight, epsilon, ref apex, ref isApexOnTheLeft, ref isApexAPoint );
      }
    }

    /// <summary>
    /// Keeps only the direction of the radius-offset move, b minus a; the funnel compares these
    /// vectors with CCW and by their squared lengths.
    /// </summary>
    private void CalculateMove( TVector2D origin, bool originIsPoint, bool originIsOnTheRight, TVector2D end, bool endIsPoint, bool endIsOnTheRight, double epsilon, out TVector2D p )
    {
      TVector2D a, b;
      THelperGeom.CalculateMove( origin, originIsPoint, originIsOnTheRight, end, endIsPoint, endIsOnTheRight, m_Curve.Radius, epsilon, out a, out b );
      p.X = b.X-a.X;
      p.Y = b.Y-a.Y;
    }

    /// <summary>
    /// When the list exists it must hold at least one node, since the edge of node 0 seeds both
    /// chains. m_PrepareTimeMs receives the elapsed milliseconds of the whole call.
    /// </summary>
    internal void Prepare( double epsilon, TDelaunayMesh mesh )
    {
      long tick = Common.RealTime.TPerf.TickGenerator.GetCurrentTick();
      m_IsPrepared = true;

      bool hasChannelGoneTooThin = false;
      TList<TDelaunayVertex> listLeftVertex = new TList<TDelaunayVertex>();
      TList<TDelaunayVertex> listRightVertex = new TList<TDelaunayVertex>();

      if( m_NodeList!=null )
      {
        TVector2D apex = m_Curve.Start;
        bool isApexAPoint = true;
        bool isApexOnTheLeft = false;

        TList<TDelaunayVertex> funnelLeft = new TList<TDelaunayVertex>();
        TList<TDelaunayVertex> funnelRight = new TList<TDelaunayVertex>();

        TDelaunayVertex previousLeftVertex, previousRightVertex;
        // If apex, first endpoint and second endpoint turn clockwise (CCW<0), the first endpoint
        // is the left one.
        if( THelperGeom.CCW( apex, m_NodeList[0].Edge.SymEdge.Vertex.Point, m_NodeList[0].Edge.SymEdge.Sym.Vertex.Point )<0 )
        {
          previousLeftVertex = m_NodeList[0].Edge.SymEdge.Vertex;
          previousRightVertex = m_NodeList[0].Edge.SymEdge.Sym.Vertex;
        }
        else
        {
          previousRightVertex = m_NodeList[0].Edge.SymEdge.Vertex;
          previousLeftVertex = m_NodeList[0].Edge.SymEdge.Sym.Vertex;
        }
        funnelLeft.Add( previousLeftVertex );
        funnelRight.Add( previousRightVertex );
        listLeftVertex.Add( previousLeftVertex );
        listRightVertex.Add( previousRightVertex );

        for( int i = 1; i<m_NodeList.Count; i++ )
        {
          TDelaunayAStarNode node = m_NodeList[i];
          TDelaunayEdge edge = node.Edge;
          TDelaunayVertex vertex;
          bool isVertexOnTheRight;
          // The endpoint shared with the previous edge decides the side: sharing the previous left
          // vertex puts the new endpoint on the right, and sharing the previous right vertex puts
          // it on the left. The last branch covers the remaining case, where the second endpoint
          // is the shared right vertex.
          if( edge.SymEdge.Vertex==previousLeftVertex )
          {
            vertex = edge.SymEdge.Sym.Vertex;
            isVertexOnTheRight = true;
          }
          else if( edge.SymEdge.Vertex==previousRightVertex )
          {
            vertex = edge.SymEdge.Sym.Vertex;
            isVertexOnTheRight = false;
          }
          else if( edge.SymEdge.Sym.Vertex==previousLeftVertex )
          {
            vertex = edge.SymEdge.Vertex;
            isVertexOnTheRight = true;
          }
          else
          {
            vertex = edge.SymEdge.Vertex;
            isVertexOnTheRight = false;
          }

          if( isVertexOnTheRight )
          {
            listRightVertex.Add( vertex );
          }
          else
          {
            listLeftVertex.Add( vertex );
          }

          // The width test runs on lists that already include this vertex, so the vertex that
          // first makes the channel too thin is still inserted; later vertices and the end point
          // are not.
          if( !hasChannelGoneTooThin )
          {
            hasChannelGoneTooThin = !IsChannelLargeEnough( listLeftVertex, listRightVertex );
            InsertVertexInFunnel( vertex, false, isVertexOnTheRight, ref previousLeftVertex, ref previousRightVertex, funnelLeft, funnelRight, epsilon, ref apex, ref isApexOnTheLeft, ref isApexAPoint );
          }
        }

        if( !hasChannelGoneTooThin )
          InsertFinalVertexInFunnel( m_Curve.End, ref previousLeftVertex, ref previousRightVertex, funnelLeft, funnelRight, epsilon, ref apex, ref isApexOnTheLeft, ref isApexAPoint, mesh );
      }

      m_PrepareTimeMs = Common.RealTime.TPerf.TickGenerator.GetMillisecondsFromTick( Common.RealTime.TPerf.TickGenerator.GetCurrentTick()-tick );
    }

    /// <summary>
    /// Compares every left vertex seen so far with every right one, so each call costs the left
    /// count times the right count. Example: radius 0.5 gives diametreSquared 1.0, and a pair 0.9
    /// apart gives 0.81 and fails. With radius 0, d&lt;0 can never hold, and only the d==0 test
    /// rejects overlapping vertices.
    /// </summary>
    private bool IsChannelLargeEnough( TList<TDelaunayVertex> listLeftVertex, TList<TDelaunayVertex> listRightVertex )
    {
      double diametreSquared = 2*m_Curve.Radius * (2*m_Curve.Radius);

      for( int i = 0; i<listLeftVertex.Count; i++ )
      {
        TDelaunayVertex vl = listLeftVertex[i];
        for( int j = 0; j<listRightVertex.Count; j++ )
        {
          TDelaunayVertex vr = listRightVertex[j];
          double d = THelperGeom.SquaredDistance2D( vl.Point, vr.Point );
          if( d==0 ) // vertex overlap
            return false;
          if( d<diametreSquared ) // vertex too close
            return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Linear scan comparing edge references; returns false when no node was ever added.
    /// </summary>
    public bool ContainsEdge( TDelaunayEdge edge )
    {
      if( m_NodeList!=null )
        foreach( TDelaunayAStarNode node in m_NodeList )
          if( node.Edge==edge )
            return true;
      return false;
    }
  }
}
