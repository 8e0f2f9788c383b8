/*
 * Writes a string into one of the unit's properties, picked by its index.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPropertyString: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PropertyIndice;
		[Common.ODX.ODX] public string TargetString;

    	////////
		public TCommandSetPropertyString(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// PropertyIndice must address a TPropertyString, since the as cast gives null for
				// any other type. A null TargetString is stored as it is.
				TPropertyString propertyString = unit.PropertyList[PropertyIndice] as TPropertyString;
				propertyString.StringValue = TargetString;
			}
		}
	}
}
