/*
 * Receives an ESelectionState together with a hack-and-slash mode flag.
 */
using Client.Particle;

namespace Client.View {
  public interface ISetSelectionState {
    void SetSelectionState(ESelectionState selectionState, bool isHackAndSlashMode);
  }
}
