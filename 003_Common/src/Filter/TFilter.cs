/*
 * Comparers that order positions or units by their distance to a center point, nearest first.
 */
using System;
using System.Collections.Generic;
using Common.Geom;
using Common.Helper;
using Common.Unit;

namespace Common.Filter
{
  #region TFilter

  public class TPositionComparerDistanceToPosition : TSuper, IComparer<TVector2D>
  {

    private TVector2D m_Center;
    public TPositionComparerDistanceToPosition(TVector2D center)
    {
      m_Center = center;
    }

    /// <summary>
    /// Comparing squared distances gives the same order as true distances, without a square root.
    /// </summary>
    public int Compare(TVector2D x, TVector2D y)
    {
      Double distance1 = THelperGeom.SquaredDistance2D(x, m_Center);
      Double distance2 = THelperGeom.SquaredDistance2D(y, m_Center);

      return distance1.CompareTo(distance2);
    }
  }
  public class TUnitComparerDistanceToPosition : TSuper, IComparer<TUnit>
  {

    /// <summary>
    /// The center can be set, so one comparer can be reused for different centers.
    /// </summary>
    public TVector2D Center { get; set;}
    public TUnitComparerDistanceToPosition(TVector2D center)
    {
      Center = center;
    }

    public int Compare(TUnit x, TUnit y)
    {
      Double distance1 = THelperGeom.SquaredDistance2D(x.Position2D, this.Center);
      Double distance2 = THelperGeom.SquaredDistance2D(y.Position2D, this.Center);

      return distance1.CompareTo(distance2);
    }
  }

  #endregion TFilter
}
