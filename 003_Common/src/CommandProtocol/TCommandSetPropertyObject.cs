/*
 * Stores an object in a unit property and can restart the unit's thinking at once.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPropertyObject: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PropertyIndice;
		[Common.ODX.ODX] public TSuper TargetObject;
		[Common.ODX.ODX] public bool LaunchThinkAfter;

    	////////
		public TCommandSetPropertyObject(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				TPropertyObject propertyObject = unit.PropertyList[PropertyIndice] as TPropertyObject;
				propertyObject.ObjectValue = TargetObject;
				// The restart happens only for a master or slave-master unit that already has a
				// state. The old state is killed and cleared, then a new think task runs at the
				// scheduler's current game time.
				if (LaunchThinkAfter && (unit.IsMaster || unit.IsSlaveMaster) && unit.State != null) {
					unit.State.Kill();
                    unit.State = null;
					TTaskThink taskThink = new TTaskThink(unit.World, unit, false);
					taskThink.Run(contextGetter.World.Scheduler.GameTimeInSeconds);
				}
			}
		}
	}
}
