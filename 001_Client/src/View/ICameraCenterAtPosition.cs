/*
 * Contract with one method that takes a TVector2D position to center at.
 */
using Common.Geom;

namespace Client.View {
  public interface ICameraCenterAtPosition {
    void CenterAtPosition(TVector2D position);
  }
}
