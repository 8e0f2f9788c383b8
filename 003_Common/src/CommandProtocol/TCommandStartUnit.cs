/*
 * Calls Start on a unit and then reports the update to the world.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandStartUnit: TCommandAtomicOnUnit {
		
    	////////
		public TCommandStartUnit(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
				if (unit != null) {
					unit.Start();
					// The world is notified only after Start returns, so listeners see the started
					// unit.
					contextGetter.World.OnUnitUpdated(unit);
				}
			}
	}
}
