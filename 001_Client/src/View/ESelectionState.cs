/*
 * Selection states that are passed to ISetSelectionState.SetSelectionState together with a mode
 * flag.
 */
namespace Client.View {
  public enum ESelectionState {
    Nothing,
    Highlighted,
    Selected,
    HighlightedInSelection
  }
}
