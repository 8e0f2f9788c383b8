/*
 * Sets whether a unit is hidden and reports the change to the world.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetIsHidden: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public bool IsHidden;

    	////////
		public TCommandSetIsHidden(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				unit.IsHidden = IsHidden;
				// OnUnitUpdated comes after the flag is written, so listeners see the new value.
				contextGetter.World.OnUnitUpdated(unit);
			}
		}
	}
}
