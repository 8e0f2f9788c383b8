/*
 * Describes an animated minimap ring of a given color whose radius cycles once per
 * IterationDurationInSeconds, growing from the center or shrinking toward it. It runs for
 * NbIteration cycles, or without end when NbIteration is zero or less.
 */
using Common.Geom;
namespace Common.CommandIAClient
{
  public class TMinimapBlip : TSuper
  {
    public readonly int    NbIteration;
    public readonly bool   IsFromCenter;
    public readonly double MaxRadius;
    public readonly double IterationDurationInSeconds;
    public readonly Common.Geom.TColor Color;

    public TMinimapBlip(int nbIteration, bool isFromCenter, double maxRadius, double iterationDurationInSeconds, Common.Geom.TColor color)
    {
      NbIteration = nbIteration;
      IsFromCenter = isFromCenter;
      MaxRadius = maxRadius;
      IterationDurationInSeconds = iterationDurationInSeconds;
      Color = color;
    }

    /// <summary>
    /// Returns false with radius 0 once all iterations have elapsed, otherwise the radius for the
    /// fractional part of the current cycle. E.g. duration 2, MaxRadius 10 and 3 s elapsed give
    /// step 1.5, so the radius is 5 either way; with 2 iterations, 4 s gives step 2 and returns
    /// false.
    /// </summary>
    public bool CalculateRadius(double nbSecondEllapsed, out double radius)
    {
      double wStep = nbSecondEllapsed / this.IterationDurationInSeconds;

      if (NbIteration > 0 && wStep >= this.NbIteration)
      {
        radius = 0;
        return (false);
      }
      double wStepLess = wStep - System.Math.Floor(wStep);


      if (IsFromCenter)
      {
        radius = wStepLess * this.MaxRadius;
      }
      else
      {
        radius = (1.0 - wStepLess) * this.MaxRadius;
      }
      return (true);
    }
  }
}
