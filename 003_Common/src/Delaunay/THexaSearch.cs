/*
 * Runs an A* search on a hexagonal lattice stretched between a unit's position and a destination,
 * with the end node at lattice (nbSteps, 0). The constructor sizes the step, builds the
 * lattice-to-world matrix and seeds the open set with a start node whose orientation comes from
 * the unit's heading. SearchPath repeatedly expands the open node of lowest F, keeping neighbours
 * from NextNodes whose straight moves the collision tester accepts. It stops at the end position
 * or at the iteration limit. The path is then rebuilt from the end, shortened where a straight
 * move is clear, reversed and stripped of repeated points.
 */
using System;
using System.Collections.Generic;
using Common.Geom;
using Common.Generic;
using Common.Base;
using Common.Helper;
using Common.Unit;
using Common.World;

namespace Common.Delaunay
{
  public class THexaSearch : TSuper
  {
    private TDictionary<TString, THexaNode> m_DicoOpenNodes;
    private TDictionary<TString, THexaNode> m_DicoCloseNodes;

    private THexaNode m_EndNode;
    private TMatrix2D m_MatrixHexaToOrthogonal;
    private TMatrix2D m_MatrixHexaToWorld;

    private ICollisionTester m_CollisionTester;

    private TVector2D m_Destination;
    private double m_Unity;

    public THexaSearch( bool isMoving, TVector2D originPosition, TVector2D originOrientation, TVector2D destinationPosition, double stepDistance, ICollisionTester collisionTester )
    {
      m_Destination = destinationPosition;
      m_CollisionTester = collisionTester;

      // The coefficients 0.5 and √3/2 are the cosine and sine of 60 degrees, giving the lattice's
      // skewed axes at unit spacing; the heuristic also measures in this space.
      m_MatrixHexaToOrthogonal = TMatrix2D.CreateFree( 1.0, 0.5, 0.0, 0.0, 0.5*Math.Sqrt( 3.0 ), 0.0 );
      m_DicoOpenNodes = new TDictionary<TString, THexaNode>();
      m_DicoCloseNodes = new TDictionary<TString, THexaNode>();

      double distance = THelperGeom.Distance2D( originPosition, destinationPosition );
      // Rounding the step count up and dividing back keeps every step equal and no longer than
      // stepDistance: a distance of 10 with stepDistance 3 gives 4 steps of 2.5.
      int nbSteps = (int)Math.Ceiling( distance/stepDistance );

      m_Unity = distance/nbSteps;

      m_EndNode = new THexaNode( nbSteps, 0, 0, false );

      TVector2D direction = destinationPosition.Remove( originPosition ).Normalize();
      // Heading minus direction, in degrees; adding 4π (720 degrees) offsets negative differences
      // before the loop brings the value below 360. It is then rounded to a 60-degree sector.
      // Example: 350 degrees rounds to 6, which %6 turns into 0.
      double angle = ( originOrientation.Angle()-direction.Angle()+4.0*Math.PI )*180.0/Math.PI;
      while( angle>=360.0 )
        angle -= 360.0;
      int orientation = (int)Math.Round( angle/60.0 )%6;

      THexaNode startNode = new THexaNode( 0, 0, orientation, isMoving );
      startNode.G = 0.0;
      startNode.H = Heuristic( startNode, m_EndNode );

      m_MatrixHexaToWorld = TMatrix2D.CreateLocalToWorld( originPosition, direction, m_Unity ).Multiply( m_MatrixHexaToOrthogonal );

      m_DicoOpenNodes.Add( startNode.Hash, startNode );
    }

    internal TList<TVector2D> SearchPath( TUnit unit, int nbIterLimit )
    {
      // The collision space covers a square around the unit and the destination, grown by ten
      // steps; it is released on each of the three returns.
      TBoundingBox2D box = new TBoundingBox2D( unit.Position2D, m_Destination ).Square().Grow( 10.0*m_Unity );
      TRestrictedCollisionSpace restrictedCollisionSpace = unit.World.WorldClientData.PrepareRestrictedCollisionSpace( unit, unit.UnitType, box );

      int nbIter = 0;
      while( m_DicoOpenNodes.Count>0 )
      {
        THexaNode bestNode = FindBestNode();

        // Only the position is compared, so reaching the end cell with any orientation ends the
        // search.
        if( bestNode.HexaCoord.HexaPosition.X==m_EndNode.HexaCoord.HexaPosition.X && bestNode.HexaCoord.HexaPosition.Y==m_EndNode.HexaCoord.HexaPosition.Y )
        {
          TList<TVector2D> list = new TList<TVector2D>();

          // The far offset makes the first point differ from prev so it is always kept; nodes that
          // differ only by orientation map to the same point and are skipped.
          TVector2D prev = m_MatrixHexaToWorld.Multiply( new TVector2D( bestNode.HexaCoord.HexaPosition.X, bestNode.HexaCoord.HexaPosition.Y ) ).Add( new TVector2D( -1000000.0, -1000000.0 ) );
          while( bestNode!=null )
          {
            TVector2D cur = m_MatrixHexaToWorld.Multiply( new TVector2D( bestNode.HexaCoord.HexaPosition.X, bestNode.HexaCoord.HexaPosition.Y ) );
            if( !cur.IsEqual( prev ) )
            {
              // The list is built from the end. When the point before the last can reach cur in a
              // clear straight move, the last point is dropped: A, B then C with A to C clear
              // leaves A, C.
              if( list.Count>=2 && IsPathOk( unit, list[list.Count-2], cur, restrictedCollisionSpace ) )
                list.RemoveAt( list.Count-1 );
              list.Add( cur );
              prev = cur;
            }
            bestNode = bestNode.Previous;
          }
          list.Reverse();
          unit.World.WorldClientData.ReleaseRestrictedCollisionSpace( restrictedCollisionSpace );
          return RemoveDoblons( list );
        }

        nbIter++;

        if( nbIter>nbIterLimit )
        {
          unit.World.WorldClientData.ReleaseRestrictedCollisionSpace( restrictedCollisionSpace );
          return null;
        }

        m_DicoOpenNodes.Remove( bestNode.Hash );
        m_DicoCloseNodes[bestNode.Hash] = bestNode;

        THexaCoord hexaCoord = bestNode.HexaCoord;
        foreach( THexaCoordWithCost hexaCoordWithCost in hexaCoord.NextNodes() )
        {
          THexaCoordWithCost hexaCoordFiltred = hexaCoordWithCost;
          string hashCode = hexaCoordFiltred.HexaCoord.CalculateHash();

          // Closed nodes are never reopened, even if a cheaper route to them turns up later.
          if( !m_DicoCloseNodes.ContainsKey( hashCode ) )
          {
            if( IsPathOk( unit, bestNode.HexaCoord.HexaPosition, hexaCoordFiltred.HexaCoord.HexaPosition, restrictedCollisionSpace ) )
            {
              double g = bestNode.G+hexaCoordFiltred.Cost;

              bool isMustAdd = false;

              THexaNode node;
              if( !m_DicoOpenNodes.TryGetValue( hashCode, out node ) )
              {
                node = new THexaNode( hexaCoordFiltred.HexaCoord );
                m_DicoOpenNodes[hashCode] = node;
                isMustAdd = true;
              }
              else if( g<node.G )
              {
                isMustAdd = true;
              }

              if( isMustAdd )
              {
                node.Previous = bestNode;
                node.G = g;
                node.H = Heuristic( node, m_EndNode );
              }
            }
          }
        }
      }

      unit.World.WorldClientData.ReleaseRestrictedCollisionSpace( restrictedCollisionSpace );
      return null;
    }

    /// <summary>
    /// A first pass looks for any consecutive equal pair and returns the same list when there is
    /// none. Otherwise it copies the list, skipping each point equal to the one before. The first
    /// comparison uses list[0] shifted by one unit, so the first point is always kept.
    /// </summary>
    private TList<TVector2D> RemoveDoblons( TList<TVector2D> list )
    {
      if( list.Count>0 )
      {
        bool doblon = false;
        TVector2D last = list[0].Add( new TVector2D( 1.0, 0.0 ) );
        for( int i = 0; i<list.Count; i++ )
        {
          TVector2D cur = list[i];
          if( cur.IsEqual( last ) )
          {
            doblon = true;
            break;
          }
          last = cur;
        }

        if( doblon )
        {
          TList<TVector2D> filtred = new TList<TVector2D>();
          last = list[0].Add( new TVector2D( 1.0, 0.0 ) );
          for( int i = 0; i<list.Count; i++ )
          {
            TVector2D cur = list[i];
            if( !cur.IsEqual( last ) )
              filtred.Add( cur );
            last = cur;
          }
          return filtred;
        }
        return list;
      }
      return list;
    }

    private bool IsPathOk( TUnit unit, THexaPosition hexaPosition1, THexaPosition hexaPosition2, TRestrictedCollisionSpace restrictedCollisionSpace )
    {
      // Moves that keep the lattice position are accepted without a collision test.
      if( hexaPosition1.X==hexaPosition2.X && hexaPosition1.Y==hexaPosition2.Y )
        return true;

      TVector2D position1 = m_MatrixHexaToWorld.Multiply( new TVector2D( hexaPosition1.X, hexaPosition1.Y ) );
      TVector2D position2 = m_MatrixHexaToWorld.Multiply( new TVector2D( hexaPosition2.X, hexaPosition2.Y ) );
      return IsPathOk( unit, position1, position2, restrictedCollisionSpace );
    }

    private bool IsPathOk( TUnit unit, TVector2D position1, TVector2D position2, TRestrictedCollisionSpace restrictedCollisionSpace )
    {
      return !m_CollisionTester.IsCollision( unit, position1, position2, true, restrictedCollisionSpace );
    }

    /// <summary>
    /// Linear scan of the open set on every pop; on equal F the first node met is kept.
    /// </summary>
    private THexaNode FindBestNode()
    {
      THexaNode result = null;
      foreach( THexaNode node in m_DicoOpenNodes.Values )
      {
        if( result==null )
        {
          result = node;
        }
        else if( result.F>node.F )
        {
          result = node;
        }
      }
      return result;
    }

    private double Heuristic( THexaNode node1, THexaNode node2 )
    {
      TVector2D v1 = m_MatrixHexaToOrthogonal.Multiply( new TVector2D( node1.HexaCoord.HexaPosition.X, node1.HexaCoord.HexaPosition.Y ) );
      TVector2D v2 = m_MatrixHexaToOrthogonal.Multiply( new TVector2D( node2.HexaCoord.HexaPosition.X, node2.HexaCoord.HexaPosition.Y ) );
      return THelperGeom.Distance2D( v1, v2 );
    }
  }
}
