/*
 * Describes a path from a start point to an end point at one radius, with an ordered list of
 * turns, each pairing a center point with a flag for which side of the curve that center lies on.
 * Callers construct the curve and then call AddTurn once per turn, in path order.
 */
using Common;
using Common.Generic;
using Common.Geom;

namespace Common.Delaunay
{
    public struct TDelaunayTurn
    {
        public TVector2D Center;
        public bool IsCenterOnTheLeftOfCurve;

        public TDelaunayTurn(TVector2D center, bool isCenterOnTheLeftOfCurve)
        {
            Center = center;
            IsCenterOnTheLeftOfCurve = isCenterOnTheLeftOfCurve;
        }
    }

    public class TDelaunayCurve : TSuper
    {
        TVector2D m_Start;
        TVector2D m_End;
        double m_Radius;
        /// <summary>
        /// Created empty in the constructor, so it is never null and a curve with no turns has an
        /// empty list.
        /// </summary>
        TList<TDelaunayTurn> m_TurnList;

        public TVector2D Start
        {
            get { return m_Start; }
        }

        public TVector2D End
        {
            get { return m_End; }
        }

        public double Radius
        {
            get { return m_Radius; }
        }

        public TList<TDelaunayTurn> TurnList
        {
            get { return m_TurnList; }
        }

        public TDelaunayCurve(TVector2D start, TVector2D end, double radius)
        {
            m_Start = start;
            m_End = end;
            m_Radius = radius;
            m_TurnList = new TList<TDelaunayTurn>();
        }

        /// <summary>
        /// Appends at the end, so list order is the order of the calls; a repeated center is stored
        /// again.
        /// </summary>
        public void AddTurn(TVector2D center, bool isCenterOnTheLeftOfCurve)
        {
            m_TurnList.Add(new TDelaunayTurn(center, isCenterOnTheLeftOfCurve));
        }
    }
}
