/*
 * Points a unit property at another unit, given either by world id or by local-variable id.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPropertyUnit: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PropertyIndice;
		[Common.ODX.ODX] public int TargetLocalVariableId;
		[Common.ODX.ODX] public int TargetUnitId;

    	////////
		public TCommandSetPropertyUnit(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				TPropertyUnit propertyUnit = unit.PropertyList[PropertyIndice] as TPropertyUnit;
				// A nonzero TargetUnitId wins over the local variable. If that id is missing from
				// UnitDico, nothing changes and the local variable is not tried.
				if (TargetUnitId != 0) {
					if (contextGetter.World.UnitDico.ContainsKey(TargetUnitId)) {
						propertyUnit.UnitValue = contextGetter.World.UnitDico[TargetUnitId];
					}
				} else {
					// With no target id, the local variable is used, and a null result leaves the
					// property unchanged.
					if (contextGetter.LocalVariable.GetUnit(TargetLocalVariableId) != null) {
						propertyUnit.UnitValue = contextGetter.LocalVariable.GetUnit(TargetLocalVariableId);
					}
				}
			}
		}
	}
}
