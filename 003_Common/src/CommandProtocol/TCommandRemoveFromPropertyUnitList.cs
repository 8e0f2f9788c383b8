/*
 * Takes one unit out of a unit-list property of the command's unit, by the target's world id.
 */
using System.Collections.Generic;
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandRemoveFromPropertyUnitList: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int TargetUnitId;
		[Common.ODX.ODX] public int PropertyIndice;

    	////////
		public TCommandRemoveFromPropertyUnitList(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// PropertyIndice must address a TPropertyUnitList; for any other property type the
				// as cast gives null.
				TPropertyUnitList propertyUnitList = unit.PropertyList[PropertyIndice] as TPropertyUnitList;
				// A TargetUnitId of 0, or one missing from UnitDico, leaves the list unchanged.
				if (TargetUnitId != 0 && contextGetter.World.UnitDico.ContainsKey(TargetUnitId)) {
					propertyUnitList.Remove(contextGetter.World.UnitDico[TargetUnitId]);
				}

			}
		}
	}
}
