/*
 * Abstract base for computing a 2D position from a given unit.
 */
using Common.Geom;
namespace Common.CommandIAClient
{
  public abstract class TRelativePosition : TSuper
  {
    public abstract Common.Geom.TVector2D Calculate(Common.Unit.TUnit unit);
    public TRelativePosition()
    {
    }
  }
}
