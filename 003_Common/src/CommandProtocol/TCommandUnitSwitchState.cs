using Common.ODX;
using Common.World;
using Common.Unit;
using Common.CommandBase;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandUnitSwitchState: TCommandAtomicOnUnit {
        //////// For RandomIntBetweenZeroAnd99, the server choose the value in order to have a unique value between Java and .CS (which use a different random function)
        ////////
		[Common.ODX.ODX] public int StateTypeIndice;
		[Common.ODX.ODX] public TSaveStateParam StateParam;
		[Common.ODX.ODX] public int RandomIntBetweenZeroAnd99;
	
        ////////
		public TCommandUnitSwitchState(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// The previous state is killed and cleared before the new one is created, so the
				// old state is not left running beside it.
				if (unit.State != null) {
					unit.State.Kill();
			        unit.State = null;
				}
                TStateType stateType = unit.UnitType.StateList[StateTypeIndice];
                TStateParam stateParam = null;
                if (StateParam != null) {
                    // StateParam is loaded against the world's unit table.
                    stateParam = StateParam.Load(contextGetter.World.UnitDico);
                }
                // The server-chosen random value is passed in so that every side creates the same
                // state.
                unit.State = stateType.CreateState(unit, stateParam, RandomIntBetweenZeroAnd99);
                contextGetter.World.OnUnitUpdated(unit);
			}
		}
	}
}
