/*
 * Passes the carried FreeValue to the unit's type, which stores it on the unit.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetFreeValue: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public TSuper FreeValue;
    	
		////////
		public TCommandSetFreeValue(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// The unit type does the write, so how the value is kept is decided there.
				unit.UnitType.SetFreeValue(unit, FreeValue);
			}
		}
	}
}
