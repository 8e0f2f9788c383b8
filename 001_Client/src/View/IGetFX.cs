/*
 * Returns a TCommand for a given unit and state type.
 */
using Common.CommandBase;
using Common.Unit;

namespace Client.View {
  public interface IGetFX {
    TCommand GetFX(TUnit unit, TStateType stateType);
  }
}
