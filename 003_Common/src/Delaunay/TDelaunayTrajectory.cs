/*
 * Builds and replays a moving unit's path as an ordered list of timed elements: straight segments,
 * circular arcs, in-place rotations and waits. TTrajectory builds that list from a TDelaunayCurve
 * in Init and Join, or a plain move and wait in InitPuppet. To answer a query it converts clock
 * time into distance travelled, (time − TimeBegin) × Speed, then walks the running sum of element
 * lengths to find the current element and the proportion along it. Every element follows the same
 * contract: a length, a position and heading at a proportion in [0,1], and in-place trimming of
 * either end. Save and Load convert the list to and from the [ODX] TSave* records, passing each
 * element its predecessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.ODX;

namespace Common.Delaunay
{
  #region TSaveTrajectory

  /// <summary>
  /// Stored form of TTrajectoryArc: the end points are not kept, only the center, radius, side and
  /// both angles, so Load rebuilds the points from the angles.
  /// </summary>
  public class TSaveTrajectoryArc : TSaveTrajectoryElement
  {
    [ODX]
    public Boolean IsCenterOnTheLeftOfTheCurve;
    [ODX]
    public TVector2D Center;
    /// <summary>
    /// Holds the begin angle and the end angle, each squeezed into a short by THelperCompress and
    /// joined into this one Int32; write it only through SetAngles so the packing order matches
    /// GetAngles.
    /// </summary>
    [ODX]
    public Int32 CompressedAnglesBeginAndEnd;
    [ODX]
    public Double Radius;

    /// <summary>
    /// Ignores previous and uses the angle-based constructor, so Begin and End are recomputed on
    /// the circle from the decompressed angles and match the saved arc only to the precision of the
    /// short encoding.
    /// </summary>
    public override TTrajectoryElement Load(TSaveTrajectoryElement previous)
    {
      Double angleBegin; Double angleEnd;
      GetAngles(out angleBegin, out angleEnd);
      TTrajectoryArc result = new TTrajectoryArc(Center, IsCenterOnTheLeftOfTheCurve, Radius, angleBegin, angleEnd);
      return result;
    }

    /// <summary>
    /// The begin angle is packed first and GetAngles unpacks in the same order; swapping them would
    /// make the reloaded arc start at the old end.
    /// </summary>
    public void SetAngles(Double angleBegin, Double angleEnd)
    {
      // la precision est suffisante
      short angleBeginShort = THelperCompress.CompressAngleToShort(angleBegin);
      short angleEndShort = THelperCompress.CompressAngleToShort(angleEnd);
      CompressedAnglesBeginAndEnd = THelperCompress.ConcatTwoShortInAInt(angleBeginShort, angleEndShort);
    }
    private void GetAngles(out Double angleBegin, out Double angleEnd)
    {
      short angleBeginShort; short angleEndShort;
      THelperCompress.DeConcatAIntToTwoShort(CompressedAnglesBeginAndEnd, out angleBeginShort, out angleEndShort);
      angleBegin = THelperCompress.DeCompressShortToAngle(angleBeginShort);
      angleEnd = THelperCompress.DeCompressShortToAngle(angleEndShort);
    }
  }

  /// <summary>
  /// Stored form of TTrajectoryRotate: position, radius and the two heading angles, packed the same
  /// way as for arcs.
  /// </summary>
  public class TSaveTrajectoryRotate : TSaveTrajectoryElement
  {
    [ODX]
    public TVector2D Position;
    [ODX]
    public Int32 CompressedAnglesBeginAndEnd;
    [ODX]
    public Double Radius;

    /// <summary>
    /// The angles are turned back into direction vectors because the TTrajectoryRotate constructor
    /// takes orientations and re-derives the angles from them with Angle().
    /// </summary>
    public override TTrajectoryElement Load(TSaveTrajectoryElement previous)
    {
      Double angleBegin; Double angleEnd;
      GetAngles(out angleBegin, out angleEnd);
      TTrajectoryRotate result = new TTrajectoryRotate(Position, new TVector2D(angleBegin), new TVector2D(angleEnd), Radius);
      return result;
    }

    public void SetAngles(Double angleBegin, Double angleEnd)
    {
      // la precision est suffisante
      short angleBeginShort = THelperCompress.CompressAngleToShort(angleBegin);
      short angleEndShort = THelperCompress.CompressAngleToShort(angleEnd);
      CompressedAnglesBeginAndEnd = THelperCompress.ConcatTwoShortInAInt(angleBeginShort, angleEndShort);
    }
    private void GetAngles(out Double angleBegin, out Double angleEnd)
    {
      short angleBeginShort; short angleEndShort;
      THelperCompress.DeConcatAIntToTwoShort(CompressedAnglesBeginAndEnd, out angleBeginShort, out angleEndShort);
      angleBegin = THelperCompress.DeCompressShortToAngle(angleBeginShort);
      angleEnd = THelperCompress.DeCompressShortToAngle(angleEndShort);
    }
  }

  /// <summary>
  /// Plain copy of a wait: nothing is compressed, and Load ignores previous.
  /// </summary>
  public class TSaveTrajectoryWait : TSaveTrajectoryElement
  {
    [ODX]
    public TVector2D Position;
    [ODX]
    public TVector2D Orientation;
    [ODX]
    public Double TimeToWait;
    public TSaveTrajectoryWait()
    {
    }

    public override TTrajectoryElement Load(TSaveTrajectoryElement previous)
    {
      TTrajectoryElement result = new TTrajectoryWait(Position, Orientation, TimeToWait);
      return result;
    }

  }

  #endregion

  /// <summary>
  /// Contract for every piece of a trajectory: proportion runs from 0 at Begin to 1 at End,
  /// Length(speed) is the distance the piece uses up on the trajectory's distance clock, CutEnd
  /// keeps the part before a proportion and CutBegin the part after it, both in place.
  /// </summary>
  public abstract class TTrajectoryElement : TSuper
  {
    /// <summary>
    /// The speed argument matters only for waits, whose duration must be turned into distance; the
    /// moving elements ignore it.
    /// </summary>
    abstract internal Double Length(Double speed);
    abstract internal TVector2D End { get; }
    abstract internal TVector2D Begin { get; }
    abstract internal void CalculatePosition(Double proportion, out TVector2D position, out TVector2D orientation);
    abstract internal void CutEnd(Double proportion);
    abstract internal void CutBegin(Double proportion);

    /// <summary>
    /// previous is the element saved just before this one, or null for the first; only segments
    /// read it.
    /// </summary>
    abstract internal TSaveTrajectoryElement Save(TTrajectoryElement previous);

    internal TTrajectoryElement()
    {
    }
  }

  /// <summary>
  /// Straight move between two points. m_IsReverse leaves the position interpolation unchanged but
  /// flips the reported heading, so the unit faces back toward Begin while it moves toward End.
  /// </summary>
  internal class TTrajectorySegment : TTrajectoryElement
  {

    private TVector2D m_Begin;
    private TVector2D m_End;
    private Boolean m_IsReverse;

    internal override TVector2D End { get { return m_End; } }
    internal override TVector2D Begin { get { return m_Begin; } }

    internal TTrajectorySegment(TVector2D begin, TVector2D end, Boolean isReverse)
    {
      m_Begin = begin;
      m_End = end;
      m_IsReverse = isReverse;
    }

    internal override Double Length(Double speed)
    {
      Double result = THelperGeom.Distance2D(m_Begin, m_End);
      return result;
    }

    /// <summary>
    /// Example: Begin (0,0), End (10,0), proportion 0.25 gives position (2.5,0) and heading (1,0),
    /// or (−1,0) when reversed. A zero-length segment reports the fixed heading (1,0), so no
    /// division by zero happens.
    /// </summary>
    internal override void CalculatePosition(Double proportion, out TVector2D position, out TVector2D orientation)
    {
      Double deltaX = m_End.X - m_Begin.X;
      Double deltaY = m_End.Y - m_Begin.Y;

      // on peut realiser une interpolation lineaire entre le debut et la fin puisque l'arc est un segment
      position = new TVector2D(m_Begin.X + proportion * deltaX, m_Begin.Y + proportion * deltaY);

      Double length = this.Length(0);
      if (length == 0)
        orientation = new TVector2D(1.0, 0.0);
      else
      {
        if (m_IsReverse)
          orientation = new TVector2D(-deltaX / length, -deltaY / length);
        else
          orientation = new TVector2D(deltaX / length, deltaY / length);
      }


    }

    /// <summary>
    /// Begin stays fixed and End moves to the interpolated point, e.g. (0,0)-(10,0) cut at 0.4 ends
    /// at (4,0); proportion 1.0 leaves the segment unchanged.
    /// </summary>
    internal override void CutEnd(Double proportion)
    {
      Double deltaX = m_End.X - m_Begin.X;
      Double deltaY = m_End.Y - m_Begin.Y;

      m_End = new TVector2D(m_Begin.X + proportion * deltaX, m_Begin.Y + proportion * deltaY);
    }

    /// <summary>
    /// End stays fixed and Begin moves back from End by (1 − proportion) of the vector, e.g.
    /// (0,0)-(10,0) cut at 0.3 begins at (3,0); proportion 1.0 collapses the segment onto End.
    /// </summary>
    internal override void CutBegin(Double proportion)
    {
      Double deltaX = m_End.X - m_Begin.X;
      Double deltaY = m_End.Y - m_Begin.Y;

      m_Begin = new TVector2D(m_End.X - deltaX * (1.0 - proportion), m_End.Y - deltaY * (1.0 - proportion));
    }

    /// <summary>
    /// When the preceding element is a segment that ends exactly where this one starts, only the
    /// IsBeginSameAsEndOfPrevious flag is written in place of Begin; any other predecessor, or a
    /// gap, stores Begin explicitly.
    /// </summary>
    internal override TSaveTrajectoryElement Save(TTrajectoryElement previous)
    {
      TSaveTrajectorySegment result = new TSaveTrajectorySegment();
      if (previous is TTrajectorySegment)
      {
        if ((previous as TTrajectorySegment).End.IsEqual(m_Begin))
        {
          result.IsBeginSameAsEndOfPrevious = true;
        }
        else
          result.Begin = m_Begin;
      }
      else
        result.Begin = m_Begin;
      result.End = m_End;
      result.IsReverse = m_IsReverse;
      return result;
    }
  }

  /// <summary>
  /// Circular move around m_Center. The side flag fixes the direction of travel: with the center on
  /// the left the unit goes counterclockwise (m_DeltaAngle ≥ 0), with it on the right clockwise
  /// (m_DeltaAngle ≤ 0). m_DeltaAngle and m_Length are cached, so Init must run after any angle
  /// change.
  /// </summary>
  internal class TTrajectoryArc : TTrajectoryElement
  {
    private TVector2D m_Center;
    private Boolean m_IsCenterOnTheLeftOfTheCurve;
    private Double m_Radius;
    private TVector2D m_Begin;
    private TVector2D m_End;

    private Double m_Length;
    private Double m_AngleBegin;
    private Double m_AngleEnd;
    private Double m_DeltaAngle;

    /// <summary>
    /// Used when building from a curve: the angles come from the given points. Length and
    /// CalculatePosition use the radius rather than the points, so the points must lie on the
    /// circle for the positions at proportions 0 and 1 to match Begin and End.
    /// </summary>
    public TTrajectoryArc(TVector2D center, Boolean isCenterOnTheLeftOfTheCurve, Double radius, TVector2D begin, TVector2D end)
    {
      m_Center = center;
      m_IsCenterOnTheLeftOfTheCurve = isCenterOnTheLeftOfTheCurve;
      m_Radius = radius;
      m_Begin = begin;
      m_End = end;

      m_AngleBegin = THelperGeom.GetAngle(begin.X - center.X, begin.Y - center.Y);
      m_AngleEnd = THelperGeom.GetAngle(end.X - center.X, end.Y - center.Y);

      Init();
    }

    /// <summary>
    /// Used by Load: the points are rebuilt from the angles, so Begin and End lie exactly on the
    /// circle.
    /// </summary>
    public TTrajectoryArc(TVector2D center, Boolean isCenterOnTheLeftOfTheCurve, Double radius, Double angleBegin, Double angleEnd)
    {
      m_Center = center;
      m_IsCenterOnTheLeftOfTheCurve = isCenterOnTheLeftOfTheCurve;
      m_Radius = radius;
      
      m_AngleBegin = angleBegin;
      m_AngleEnd = angleEnd;
      
      m_Begin = new TVector2D(angleBegin).Multiply(radius).Add(center);
      m_End = new TVector2D(angleEnd).Multiply(radius).Add(center);

      Init();
    }

    /// <summary>
    /// Forces the sweep to match the side. Example: begin 3.0 rad, end 0.5 rad, center on the left:
    /// the raw delta −2.5 becomes −2.5 + 2π ≈ 3.78, a counterclockwise sweep with length 3.78 ×
    /// radius. With the center on the right, a positive delta is shifted down by 2π instead. Equal
    /// angles keep a delta of 0, so the arc never becomes a full circle.
    /// </summary>
    private void Init()
    {
      m_DeltaAngle = m_AngleEnd - m_AngleBegin;
      if (m_IsCenterOnTheLeftOfTheCurve && m_DeltaAngle < 0.0)
      {
        m_DeltaAngle = m_DeltaAngle + Math.PI * 2.0; // Deux Pi
        // If one 2π shift is not enough, the sweep collapses to zero rather than winding further.
        if (m_DeltaAngle < 0.0)
          m_DeltaAngle = 0;

     
      }
      else if (!m_IsCenterOnTheLeftOfTheCurve && m_DeltaAngle > 0.0)
      {
        m_DeltaAngle = m_DeltaAngle - Math.PI * 2.0; // Deux Pi
        if (m_DeltaAngle > 0.0)
          m_DeltaAngle = 0;
      }

      m_Length = m_Radius * Math.Abs(m_DeltaAngle);

    }

    internal override Double Length(Double speed)
    {
      return m_Length;
    }

    internal override TVector2D End { get { return m_End; } }
    internal override TVector2D Begin { get { return m_Begin; } }

    /// <summary>
    /// The heading is the unit tangent in the direction of travel: (−sin, cos) for
    /// counterclockwise, (sin, −cos) for clockwise. Example: angle 0 with the center on the left
    /// gives position center + (r,0) and heading (0,1).
    /// </summary>
    internal override void CalculatePosition(Double proportion, out TVector2D position, out TVector2D orientation)
    {
      Double angle = m_AngleBegin + proportion * m_DeltaAngle;
      Double cos = Math.Cos(angle);
      Double sin = Math.Sin(angle);
      position = new TVector2D(m_Center.X + m_Radius * cos,
                     m_Center.Y + m_Radius * sin);
      if (m_IsCenterOnTheLeftOfTheCurve)
        orientation = new TVector2D(-sin, cos);
      else
        orientation = new TVector2D(sin, -cos);
    }

    /// <summary>
    /// The new end angle is taken along the current sweep, so when Init runs again its delta is
    /// proportion × the old delta, reached after at most one 2π shift, and the direction of travel
    /// is kept.
    /// </summary>
    internal override void CutEnd(Double proportion)
    {
      Double angle = m_AngleBegin + proportion * m_DeltaAngle;
      Double cos = Math.Cos(angle);
      Double sin = Math.Sin(angle);

      m_End = new TVector2D(m_Center.X + m_Radius * cos, m_Center.Y + m_Radius * sin);
      m_AngleEnd = angle;
      Init();
    }
    /// <summary>
    /// Moves the start to the point at proportion; once Init has run, the remaining sweep is (1 −
    /// proportion) × the old one, in the same direction.
    /// </summary>
    internal override void CutBegin(Double proportion)
    {
      Double angle = m_AngleBegin + proportion * m_DeltaAngle;
      Double cos = Math.Cos(angle);
      Double sin = Math.Sin(angle);

      m_Begin = new TVector2D(m_Center.X + m_Radius * cos, m_Center.Y + m_Radius * sin);
      m_AngleBegin = angle;

      Init();
    }

    internal override TSaveTrajectoryElement Save(TTrajectoryElement previous)
    {
      TSaveTrajectoryArc result = new TSaveTrajectoryArc();
      result.Center = m_Center;
      result.SetAngles(m_AngleBegin, m_AngleEnd);
      result.Radius = m_Radius;
      result.IsCenterOnTheLeftOfTheCurve = m_IsCenterOnTheLeftOfTheCurve;
      return result;
    }

  }

  /// <summary>
  /// Turn in place at m_Position from one heading to another. It covers no ground but still uses
  /// |delta angle| × m_Radius of distance, so at the trajectory's speed the turn takes time.
  /// </summary>
  public class TTrajectoryRotate : TTrajectoryElement
  {
    private TVector2D m_Position;
    private Double m_AngleBegin;
    private Double m_AngleEnd;
    private Double m_DeltaAngle;
    private Double m_Radius;

    public TTrajectoryRotate(TVector2D position, TVector2D beginOrientation, TVector2D endOrientation, Double radius)
    {
      m_Position = position;
      m_Radius = radius;

      m_AngleBegin = beginOrientation.Angle();
      m_AngleEnd = endOrientation.Angle();

      Init();
    }


    /// <summary>
    /// Brings the delta into (−π, π] so the turn goes the short way. Example: begin 0.1, end 6.0
    /// gives 5.9, which is above π, so the delta becomes about −0.38 rad (clockwise). Begin 6.0,
    /// end 0.1 gives −5.9, which becomes 0.38.
    /// </summary>
    private void Init()
    {
      m_DeltaAngle = m_AngleEnd - m_AngleBegin;
      if (m_DeltaAngle < 0.0)
      {
        m_DeltaAngle = m_DeltaAngle + Math.PI * 2.0; // Deux Pi

      }

      if (m_DeltaAngle > Math.PI)
      {
        m_DeltaAngle = m_DeltaAngle - Math.PI * 2.0; // Deux Pi

      }

    }


    internal override Double Length(Double speed)
    {
      Double absDeltaAngle = Math.Abs(m_DeltaAngle);
      Double result = absDeltaAngle * m_Radius;
      return result;
    }

    internal override TVector2D End { get { return m_Position; } }
    internal override TVector2D Begin { get { return m_Position; } }

    /// <summary>
    /// The position stays fixed; only the heading turns, linearly with proportion.
    /// </summary>
    internal override void CalculatePosition(Double proportion, out TVector2D position, out TVector2D orientation)
    {
      position = m_Position;
      Double angle = m_AngleBegin + proportion * m_DeltaAngle;
      
      orientation = new TVector2D(angle);
    }

    /// <summary>
    /// Keeps the first part of the turn. Re-running Init keeps the sign of the delta because
    /// |proportion × delta| ≤ π.
    /// </summary>
    internal override void CutEnd(Double proportion)
    {
      m_AngleEnd = m_AngleBegin + proportion * m_DeltaAngle;
      
      Init();
    }
    /// <summary>
    /// Keeps the last part of the turn: the new begin angle lies (1 − proportion) × delta before
    /// the end angle.
    /// </summary>
    internal override void CutBegin(Double proportion)
    {
      m_AngleBegin = m_AngleEnd - ((1.0 - proportion) * m_DeltaAngle);

      Init();
    }

    internal override TSaveTrajectoryElement Save(TTrajectoryElement previous)
    {
      TSaveTrajectoryRotate result = new TSaveTrajectoryRotate();
      result.Position = m_Position;
      result.SetAngles(m_AngleBegin, m_AngleEnd);
      result.Radius = m_Radius;
      return result;
    }

  }

  /// <summary>
  /// Stationary pause at a fixed heading. Its length is speed × TimeToWait, so on the distance
  /// clock it lasts exactly TimeToWait at any speed; e.g. speed 2 and a 3 s wait give 6 units.
  /// </summary>
  public class TTrajectoryWait : TTrajectoryElement
  {
    private TVector2D m_Position;
    private TVector2D m_Orientation;
    private Double m_TimeToWait;
    public TTrajectoryWait(TVector2D position, TVector2D orientation, Double timeToWait)
    {
      m_Position = position;
      m_Orientation = orientation;
      m_TimeToWait = timeToWait;
    }

    internal override Double Length(Double speed)
    {
      return speed * m_TimeToWait;
    }

    internal override TVector2D End { get { return m_Position; } }
    internal override TVector2D Begin { get { return m_Position; } }

    internal override void CalculatePosition(Double proportion, out TVector2D position, out TVector2D orientation)
    {
      position = m_Position;
      orientation = m_Orientation;
    }

    /// <summary>
    /// Trimming scales the wait time: CutEnd(0.4) of a 5 s wait keeps 2 s, and CutBegin(0.4) keeps
    /// 3 s.
    /// </summary>
    internal override void CutEnd(Double proportion)
    {
      m_TimeToWait = m_TimeToWait * proportion;
    }
    internal override void CutBegin(Double proportion)
    {
      m_TimeToWait = m_TimeToWait * ( 1.0 - proportion);
    }

    internal override TSaveTrajectoryElement Save(TTrajectoryElement previous)
    {
      TSaveTrajectoryWait result = new TSaveTrajectoryWait();
      result.Position = m_Position;
      result.Orientation = m_Orientation;
      result.TimeToWait = m_TimeToWait;
      return result;
    }

  }

  /// <summary>
  /// Owns the element list and the clock that drives it. Distance done is (time − m_TimeBegin) ×
  /// m_Speed, frozen at m_StartPauseTime during a pause and never below m_MinimalDistanceDone.
  /// Init, InitPuppet or Load must run before any query, because they create m_ElementList.
  /// </summary>
  public class TTrajectory : TSuper, ITrajectory
  {
    #region Attributes

    /// <summary>
    /// The final target: set by the constructor, replaced by curve.End in Join and by the trimmed
    /// end in Cut. CalculatePosition returns it when the list is empty.
    /// </summary>
    private TVector2D m_WantedDestination;

    private TList<TTrajectoryElement> m_ElementList;

    /// <summary>
    /// attention qui permet d'arreter/de reculer le temps, mais pas trop en arriere
    /// </summary>
    private Double m_MinimalDistanceDone;

    /// <summary>
    /// la vitesse à appliquer dans les lignes droites, 
    /// </summary>
    private Double m_Speed;

    /// <summary>
    /// Clock time at which distance zero applies; StopPause moves it later by the paused time, and
    /// Patch resets it.
    /// </summary>
    private Double m_TimeBegin;

    /// <summary>
    /// Non-zero while paused, and used in place of the current time by queries. The position code
    /// tests this value rather than m_IsPause, so 0.0 counts as not paused.
    /// </summary>
    private Double m_StartPauseTime;

    private Boolean m_IsPause;

    #endregion Attributes

    #region Accesseurs

    public TVector2D WantedDestination
    {
      get { return m_WantedDestination; }
    }

    public Double Speed
    {
      get { return m_Speed; }
    }

    public Double StartPauseTime
    {
      get { return m_StartPauseTime; }
    }

    public Boolean IsPause
    {
      get { return m_IsPause; }
    }

    /// <summary>
    /// Only records the pause; the frozen time takes effect at the next query.
    /// </summary>
    internal void StartPause(Double startPauseTime)
    {
      m_IsPause = true;
      m_StartPauseTime = startPauseTime;
    }

    /// <summary>
    /// timeLost is added to m_TimeBegin so distance resumes where it froze. Example: paused at t=10
    /// and resumed with timeLost 4, time 15 then gives the same distance that time 11 would have
    /// given.
    /// </summary>
    internal void StopPause(Double timeLost)
    {
      m_IsPause = false;
      m_TimeBegin += timeLost;
      m_StartPauseTime = 0.0;
    }

    #endregion Accesseurs


    #region Constructeurs

    // on redonne ou elle avait l'air d'aller pour pouvoir éviter un stop dans la route
    public TTrajectory(TVector2D wantedDestination)
    {
      m_WantedDestination = wantedDestination;
    }

    #endregion Constructeurs

    /// <summary>
    /// Load a trajectory from a save. The trajectory is reseted.
    /// </summary>
    /// <param name="saveTrajectory">The save of a TTrajectory.</param>
    internal void Load(TSaveTrajectory saveTrajectory)
    {
      // Rebuilds the elements in saved order, giving each record the record before it, in the same
      // way Save gave each element its predecessor.
      m_ElementList = new TList<TTrajectoryElement>(saveTrajectory.ElementList.Count);
      m_Speed = saveTrajectory.Speed;
      m_TimeBegin = saveTrajectory.TimeBegin;
      m_IsPause = saveTrajectory.IsPause;
      m_StartPauseTime = saveTrajectory.StartPauseTime;


      // on charge les trajectoire
      TSaveTrajectoryElement previous = null;
      TTrajectoryElement trajectoryElement;
      foreach (TSaveTrajectoryElement saveTrajectoryElement in saveTrajectory.ElementList)
      {
        trajectoryElement = saveTrajectoryElement.Load(previous);
        m_ElementList.Add(trajectoryElement);
        previous = saveTrajectoryElement;
      }

    }

    /// <summary>
    /// A trajectory without a curve: an optional straight move from startPosition to
    /// m_WantedDestination, then an optional wait at the point of arrival.
    /// </summary>
    public void InitPuppet(Double timeBegin, Double speed,
    TVector2D startPosition, Double timeToWait)
    {

      m_ElementList = new TList<TTrajectoryElement>();
      m_Speed = speed;

      m_TimeBegin = timeBegin;

      m_StartPauseTime = 0.0;
      m_IsPause = false;

      TTrajectorySegment segment = null;
      // With zero or negative speed no move is added and m_Speed becomes 1.0, so the wait still
      // has a positive length and the divisions by speed in the time queries have a non-zero
      // divisor.
      if (speed > 0.0)
      {
        // The segment is reversed, so the unit faces back toward startPosition while it moves away
        // from it.
        segment = new TTrajectorySegment(startPosition, m_WantedDestination, true);
        m_ElementList.Add(segment);
      }
      else
        m_Speed = 1.0;

      // The wait starts where the move ended and keeps the move's heading; with no move it stays
      // at startPosition with a random heading.
      if (timeToWait > 0)
      {
        TVector2D position; TVector2D orientation;
        if (segment != null) 
          segment.CalculatePosition(1.0, out position, out orientation);
        else
        {
          position = startPosition;
          orientation = TVector2D.RandomUnitary();
        }
        TTrajectoryWait wait = new TTrajectoryWait(position, orientation, timeToWait);
        m_ElementList.Add(wait);
      }

    }

    /// <summary>
    /// Turns a curve into elements starting at timeBegin. A radius of 0 gives a polyline through
    /// the turn centers; otherwise the path follows tangents between circles of curve.Radius around
    /// each turn. Unless isInstantRotate is set, turns in place are added, each with half of
    /// unitRadius as its radius.
    /// </summary>
    public void Init(TDelaunayCurve curve, 
      Double timeBegin, Double speed, 
      TVector2D unitOrientation, Boolean isInstantRotate, Double unitRadius)
    {
      m_ElementList = new TList<TTrajectoryElement>();
      m_Speed = speed;

      m_TimeBegin = timeBegin;

      m_StartPauseTime = 0;
      m_IsPause = false;

      if (curve.Radius == 0.0)
      {
        TVector2D begin;
        TVector2D end;
        TVector2D center;

        TVector2D previousDirection; TVector2D newDirection;

        begin = curve.Start; // compilateur debile
        previousDirection = unitOrientation;
        // Polyline case: one leg per turn center plus a last leg to curve.End, e.g. 2 turns give
        // Start→T0, T0→T1, T1→End. A rotate goes before a leg only when the leg's direction
        // differs from the heading held so far, which starts as unitOrientation.
        for (Int32 i = 0; i < curve.TurnList.Count; i++)
        {

          center = curve.TurnList[i].Center;

          TVector2D diff = center.Remove(begin);

          newDirection = diff.Normalize();

          if (!isInstantRotate && !newDirection.IsEqual(previousDirection))
            m_ElementList.Add(new TTrajectoryRotate(begin, previousDirection, newDirection, unitRadius*0.5));
          
          m_ElementList.Add(new TTrajectorySegment(begin, center, false));

          previousDirection = newDirection;
          begin = center;

        }

        end = curve.End;

        newDirection = end.Remove(begin).Normalize();

        if (!isInstantRotate && !newDirection.IsEqual(previousDirection))
          m_ElementList.Add(new TTrajectoryRotate(begin, previousDirection, newDirection, unitRadius * 0.5));

        m_ElementList.Add(new TTrajectorySegment(begin, end, false));
      }
      else
      {
        // Tangent case with TurnList.Count + 1 legs, each from a circle (or Start) to the next
        // circle (or End). Start and End are passed as right-hand points with the last-turn flags
        // set.
        for (Int32 i = 0; i < (curve.TurnList.Count + 1); i++)
        {

          // on recupère les param de la "route"
          TVector2D fromCenter = (i == 0) ? curve.Start : curve.TurnList[i - 1].Center;
          Boolean fromIsLastTurn = (i == 0);
          Boolean fromIsRight = (i != 0) ? !curve.TurnList[i - 1].IsCenterOnTheLeftOfCurve : true;

          TVector2D toCenter = (i == curve.TurnList.Count) ? curve.End : curve.TurnList[i].Center;
          Boolean toIsLastTurn = (i == curve.TurnList.Count) ? true : false;
          Boolean toIsRight = (i != curve.TurnList.Count) ? !curve.TurnList[i].IsCenterOnTheLeftOfCurve : true;


          TVector2D beginTangentPosition;
          TVector2D endTangentPosition;

          // endTangentPosition is where the leg leaves the from-circle and beginTangentPosition is
          // where it meets the to-circle. The segment joins the two, and the next leg's arc covers
          // the gap on that to-circle.
          THelperGeom.CalculateMove(fromCenter, fromIsLastTurn, fromIsRight,
                                    toCenter, toIsLastTurn, toIsRight,
                                    curve.Radius, 0.0001,
                                    out endTangentPosition, out beginTangentPosition);


          // The first leg gets no arc because nothing comes before it. Later legs add an arc
          // around fromCenter from the previous element's end to the new leaving point; a
          // right-hand turn gives a clockwise arc.
          if (m_ElementList.Count > 0 &&
              THelperGeom.SquaredDistance2D(m_ElementList[m_ElementList.Count - 1].End, endTangentPosition) > 0)
          {
            TTrajectoryArc arc = new TTrajectoryArc(fromCenter, !fromIsRight,
              curve.Radius, m_ElementList[m_ElementList.Count - 1].End, endTangentPosition);
            m_ElementList.Add(arc);

          }

          // Coincident tangent points add no zero-length segment.
          if (THelperGeom.SquaredDistance2D(endTangentPosition, beginTangentPosition) > 0)
          {
            TTrajectorySegment segment = new TTrajectorySegment(endTangentPosition, beginTangentPosition, false);

            m_ElementList.Add(segment);
          }


        }
      }


      // The opening turn goes from unitOrientation to the first element's heading at proportion 0,
      // and is put at index 0 so it plays before any movement.
      if (m_ElementList.Count > 0 && !isInstantRotate)
      {
        TVector2D p; TVector2D o;
        m_ElementList[0].CalculatePosition(0.0, out p, out o);
        TTrajectoryRotate rotate = new TTrajectoryRotate(p, unitOrientation, o, unitRadius * 0.5);
        m_ElementList.Insert(0, rotate);
      }

    }

    private Boolean CheckInvariant()
    {
      return true;
    }

    /// <summary>
    /// Performs the same distance walk as CalculatePosition, but returns the element and proportion
    /// without evaluating them or moving the floor. Example: lengths 4 and 6, speed 2, 3 s after
    /// m_TimeBegin: distance 6 passes the first element and falls in the second at (6 − 4) / 6 ≈
    /// 0.33. Past the total length it returns the last element at 1.0; an empty list gives null.
    /// </summary>
    private void FindElementAndProportion(Double currentTime, out TTrajectoryElement trajectoryElement, out Double proportion, out Double distanceDone)
    {

      if (m_StartPauseTime != 0.0)
      {
        currentTime = m_StartPauseTime;
      }

      distanceDone = (currentTime - m_TimeBegin) * m_Speed;
      if (distanceDone < 0.0)
        distanceDone = 0.0;

      if (distanceDone < m_MinimalDistanceDone)
        distanceDone = m_MinimalDistanceDone;

      Double sumLength = 0.0;
      for (int i = 0; i < m_ElementList.Count; i++)
      {
        TTrajectoryElement element = m_ElementList[i];
        Double elementLength = element.Length(m_Speed);

        // Because the test is >=, a distance that falls exactly on a boundary resolves to the
        // earlier element at 1.0; e.g. distance 4 above gives the first element at 1.0.
        if (elementLength + sumLength >= distanceDone)
        {

          proportion = 0;
          if (elementLength > 0)
          {
            proportion = (distanceDone - sumLength) / elementLength;
          }
          if (proportion > 1.0)
            proportion = 1.0;

          trajectoryElement = element;
          return;
        }
        sumLength += elementLength;
      }
      if (m_ElementList.Count > 0)
      {
        trajectoryElement = m_ElementList[m_ElementList.Count - 1];
        proportion = 1.0;
      }
      else
      {
        trajectoryElement = null;
        proportion = 0.0;
      }
    }

    /// <summary>
    /// Truncates the list at the point reached by currentTime: the element there is trimmed at its
    /// proportion, every later element is removed, and the destination becomes the trimmed end. The
    /// distance reached becomes the new floor, so later queries stay at or after the cut.
    /// </summary>
    private void Cut(Double currentTime)
    {


      TTrajectoryElement element;
      Double proportion; Double distanceDone;
      FindElementAndProportion(currentTime, out element, out proportion, out distanceDone);
      m_MinimalDistanceDone = distanceDone;


      if (element != null)
      {
        element.CutEnd(proportion);
        while (m_ElementList[m_ElementList.Count - 1] != element)
          m_ElementList.RemoveAt(m_ElementList.Count - 1);
        m_WantedDestination = element.End;
      }


      // CutEnd(1.0) leaves the geometry as it is; for arcs and rotations it re-runs their Init.
      if (m_ElementList.Count > 0)
        m_ElementList[m_ElementList.Count - 1].CutEnd(1.0);

    }

    /// <summary>
    /// Replaces the part of the path before endTime with straight segments through patchedPath, and
    /// restarts the clock at beginTime. It needs at least two points and a non-empty list, because
    /// the element at endTime is dereferenced.
    /// </summary>
    public void Patch(Double beginTime, Double endTime, TList<TVector2D> patchedPath)
    {
      TTrajectoryElement elementToCutAtTheBegin;
      Double proportionToCutAtTheBegin;
      Double distanceDone;
      FindElementAndProportion(beginTime, out elementToCutAtTheBegin, out proportionToCutAtTheBegin, out distanceDone);

      TTrajectoryElement elementToCutAtTheEnd;
      Double proportionToCutAtTheEnd;
      Double distanceDone2;
      FindElementAndProportion(endTime, out elementToCutAtTheEnd, out proportionToCutAtTheEnd, out distanceDone2);

      // CutBegin(1.0) collapses the element at endTime onto its end, e.g. a segment's Begin
      // becomes its End, so the patch reconnects at that point.
      elementToCutAtTheEnd.CutBegin(1.0);

      m_TimeBegin = beginTime;

      m_StartPauseTime = 0.0;
      m_IsPause = false;

      TList<TTrajectoryElement> list = new TList<TTrajectoryElement>();

      // Segments join patchedPath[0] through patchedPath[Count−2], and the last leg runs from
      // patchedPath[Count−2] to the collapsed element's Begin, which takes the place of the last
      // point. Example: P0..P3 give P0→P1, P1→P2, and P2→joining point.
      for (Int32 i = 0; i < patchedPath.Count - 2; i++)
      {
        TTrajectorySegment segment = new TTrajectorySegment(patchedPath[i], patchedPath[i + 1], false);

        list.Add(segment);
      }

      TTrajectorySegment newSegment = new TTrajectorySegment(patchedPath[patchedPath.Count - 2], elementToCutAtTheEnd.Begin, false);
      list.Add(newSegment);

      // The collapsed element and every element after it are kept in order. The floor is reset to
      // 0 because distances now count from beginTime.
      Int32 indexOfStartSegmentToKeep = m_ElementList.IndexOf(elementToCutAtTheEnd);
      for (Int32 i = indexOfStartSegmentToKeep; i < m_ElementList.Count; i++)
      {
        list.Add(m_ElementList[i]);
      }

      m_ElementList = list;

      m_MinimalDistanceDone = 0.0;
    }

    /// <summary>
    /// Replaces the rest of the trajectory with a new curve without restarting the clock. It takes
    /// the position at currentTime (which also raises the distance floor), cuts the list there, and
    /// appends the new elements from index fromList.
    /// </summary>
    public void Join(TDelaunayCurve curve, Double currentTime, 
      TVector2D unitOrientation, Boolean isInstantRotate, Double unitRadius)
    {

      TVector2D oldPosition;
      TVector2D oldOrientation;
      Boolean oldIsFinished;
      TTrajectoryElement oldElement;
      CalculatePosition(currentTime, true, out oldPosition, out oldOrientation, out oldIsFinished, out oldElement);

      // oldElement is null when the list is empty or the distance is past the total length. In
      // that case the curve becomes a fresh trajectory starting at currentTime.
      if (oldElement == null)
      {
        Init(curve, currentTime, m_Speed, unitOrientation, isInstantRotate, unitRadius);
        m_WantedDestination = curve.End;
        return; // on a terminé la route precedente en meme temps que l'on l'avait commencee
      }

      // on coupe la liste en 2 : ce qui est forcement fait et ce qu'il faut recalculer  
      Cut(currentTime);

      m_StartPauseTime = 0.0;
      m_IsPause = false;


      // fromList marks the first new element; the arc and rotate checks below look only at
      // elements from this index on.
      Int32 fromList = m_ElementList.Count;

      // on retransforme la dernière partie en une courbe
      if (curve.Radius == 0.0)
      {
        TVector2D begin;
        TVector2D end;
        TVector2D center;

        TVector2D previousDirection; TVector2D newDirection;

        begin = curve.Start; // compilateur debile
        previousDirection = unitOrientation;
        for (Int32 i = 0; i < curve.TurnList.Count; i++)
        {

          center = curve.TurnList[i].Center;

          TVector2D diff = center.Remove(begin);

          newDirection = diff.Normalize();

          if (!isInstantRotate && !newDirection.IsEqual(previousDirection))
            m_ElementList.Add(new TTrajectoryRotate(begin, previousDirection, newDirection, unitRadius*0.5));

          m_ElementList.Add(new TTrajectorySegment(begin, center, false));

          previousDirection = newDirection;
          begin = center;

        }

        end = curve.End;

        newDirection = end.Remove(begin).Normalize();

        if (!isInstantRotate && !newDirection.IsEqual(previousDirection))
          m_ElementList.Add(new TTrajectoryRotate(begin, previousDirection, newDirection, unitRadius * 0.5));

        m_ElementList.Add(new TTrajectorySegment(begin, end, false));
      }
      else
      {
        // on em réinitialise les tangentes
        for (Int32 i = 0; i < (curve.TurnList.Count + 1); i++)
        {

          // on recupère les param de la "route"
          Boolean fromIsLastTurn = (i == 0);
          Boolean fromIsRight = (i != 0) ? !curve.TurnList[i - 1].IsCenterOnTheLeftOfCurve : true;


          TVector2D toCenter = (i == curve.TurnList.Count) ? curve.End : curve.TurnList[i].Center;
          Boolean toIsLastTurn = (i == curve.TurnList.Count) ? true : false;
          Boolean toIsRight = (i != curve.TurnList.Count) ? !curve.TurnList[i].IsCenterOnTheLeftOfCurve : true;


          TVector2D fromCenter;
          // A new position is on a center  ?
          if (i == 0)
          {
            // The first leg starts at the unit's current position instead of curve.Start, unless
            // that position is closer than curve.Radius to the first target; then curve.Start is
            // used.
            fromCenter = oldPosition;
            // special case old position is too close from start position
            if (THelperGeom.SquaredDistance2D(fromCenter, toCenter) < curve.Radius * curve.Radius)
              fromCenter = curve.Start;
          }
          else
            fromCenter = curve.TurnList[i - 1].Center;

          TVector2D beginTangentPosition;
          TVector2D endTangentPosition;

          THelperGeom.CalculateMove(fromCenter, fromIsLastTurn, fromIsRight,
                                    toCenter, toIsLastTurn, toIsRight,
                                    curve.Radius, 0.0001,
                                    out endTangentPosition, out beginTangentPosition);


          // The check uses fromList, so no arc is drawn from the end of the kept part of the old
          // trajectory to the first new leg.
          if (m_ElementList.Count > fromList &&
              THelperGeom.SquaredDistance2D(m_ElementList[m_ElementList.Count - 1].End, endTangentPosition) > 0)
          {
            TTrajectoryArc arc = new TTrajectoryArc(fromCenter, !fromIsRight,
              curve.Radius, m_ElementList[m_ElementList.Count - 1].End, endTangentPosition);
            m_ElementList.Add(arc);

          }

          if (THelperGeom.SquaredDistance2D(endTangentPosition, beginTangentPosition) > 0)
          {
            TTrajectorySegment segment = new TTrajectorySegment(endTangentPosition, beginTangentPosition, false);

            m_ElementList.Add(segment);
          }
        }
      }

      // The turn from unitOrientation to the first new heading is put at fromList, between the
      // kept part and the new path.
      if (m_ElementList.Count > fromList && !isInstantRotate)
      {
        TVector2D p; TVector2D o;
        m_ElementList[fromList].CalculatePosition(0.0, out p, out o);
        TTrajectoryRotate rotate = new TTrajectoryRotate(p, unitOrientation, o, unitRadius * 0.5);
        m_ElementList.Insert(fromList, rotate);
      }

      m_WantedDestination = curve.End;
    }


    /// <summary>
    /// Sum of the element lengths at m_Speed, including the distance that rotations and waits use
    /// up.
    /// </summary>
    public Double Length
    {
      get
      {
        Double length = 0.0;
        for (int i = 0; i < m_ElementList.Count; i++)
        {
          TTrajectoryElement element = m_ElementList[i];
          length += element.Length(m_Speed);
        }
        return length;
      }
    }

    /// <summary>
    /// Uses elapsed time only, without the pause or the distance floor. Example: length 20, speed
    /// 2, 4 s elapsed gives 12; any time before m_TimeBegin gives the whole length.
    /// </summary>
    public Double RemainingLength(Double currentTime)
    {
      if (currentTime >= m_TimeBegin)
      {
        Double travelledLength = (currentTime - m_TimeBegin) * m_Speed;
        Double length = this.Length;
        return Math.Max(0.0, length - travelledLength);
      }
      else
        return this.Length;
    }
    
    /// <summary>
    /// The total time is the length divided by speed; elapsed time is taken off and the result is
    /// kept at 0 or above. Example: length 20, speed 2, 4 s elapsed gives 6 s.
    /// </summary>
    public Double RemainingTime(Double currentTime)
    {
      Double length = this.Length;
      Double travelTime = length / m_Speed;
      if (currentTime >= m_TimeBegin)
      {
        return Math.Max(0.0, travelTime - (currentTime - m_TimeBegin));
      }
      else
        return travelTime;
    }
    public Double TotalTime()
    {
      Double length = this.Length;
      Double travelTime = length / m_Speed;

      return travelTime;
    }

    public void CalculatePosition(Double currentTime, Boolean updateMinimalDistanceDone,
      out TVector2D position, out TVector2D orientation, out Boolean isFinished)
    {
      TTrajectoryElement element;
      CalculatePosition(currentTime, updateMinimalDistanceDone, out position, out orientation, out isFinished, out element);
    }
    /// <summary>
    /// Evaluates the trajectory at currentTime. isFinished is true only when the distance is past
    /// the total length or the list is empty; currentElement then stays null, and the last
    /// element's end, or m_WantedDestination with heading (1,0), is returned.
    /// </summary>
    public void CalculatePosition(Double currentTime, 
      Boolean updateMinimalDistanceDone, 
      out TVector2D position, out TVector2D orientation, out Boolean isFinished,
      out TTrajectoryElement currentElement)
    {
      currentElement = null;

      if (m_StartPauseTime != 0.0)
      {
        currentTime = m_StartPauseTime;
      }

      Double distanceDone = (currentTime - m_TimeBegin) * m_Speed;
      if (distanceDone < 0.0)
        distanceDone = 0.0;
      if (distanceDone < m_MinimalDistanceDone)
        distanceDone = m_MinimalDistanceDone;

      // The clamped distance becomes the new floor only on request; after that, earlier times hold
      // this position instead of moving back.
      if (updateMinimalDistanceDone)
        m_MinimalDistanceDone = distanceDone;

      Double sumLength = 0.0;
      isFinished = false;
      for (int i = 0; i < m_ElementList.Count; i++)
      {
        TTrajectoryElement element = m_ElementList[i];
        Double elementLength = element.Length(m_Speed);
        
        if (elementLength + sumLength >= distanceDone)
        {
          
          Double proportion = 0;
          if (elementLength > 0)
          {
            proportion = (distanceDone - sumLength) / elementLength;
          }
          if (proportion > 1.0)
            proportion =  1.0;

          element.CalculatePosition(proportion, out position, out orientation);

          currentElement = element;
          return;
        }
        sumLength += elementLength;
      }
      if (m_ElementList.Count > 0)
      {
        TVector2D pos; TVector2D ori;
        m_ElementList[m_ElementList.Count - 1].CalculatePosition(1.0, out pos, out ori);
        position = pos;
        orientation = ori;
      }
      else
      {
        position = m_WantedDestination;
        orientation = new TVector2D(1.0, 0.0);
      }
      isFinished = true;
    }

    /// <summary>
    /// Each element gets its predecessor so that joined segments can share an end point.
    /// m_MinimalDistanceDone is not stored.
    /// </summary>
    public TSaveTrajectory Save()
    {
      TSaveTrajectory result = new TSaveTrajectory();
      result.WantedDestination = m_WantedDestination;
      result.Speed = m_Speed;
      result.TimeBegin = m_TimeBegin;
      result.ElementList = new TList<TSaveTrajectoryElement>(m_ElementList.Count);
      result.StartPauseTime = m_StartPauseTime;

      TTrajectoryElement previous = null;
      foreach (TTrajectoryElement trajectoryElement in m_ElementList)
      {
        result.ElementList.Add(trajectoryElement.Save(previous));
        previous = trajectoryElement;
      }

      result.IsPause = this.IsPause;

      return result;
    }
  }
}
