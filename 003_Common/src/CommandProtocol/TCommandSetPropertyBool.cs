/*
 * Writes a bool into one of the unit's properties, picked by its index.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPropertyBool: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PropertyIndice;
		[Common.ODX.ODX] public bool TargetBool;

    	////////
		public TCommandSetPropertyBool(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// PropertyIndice must address a TPropertyBool. The as cast yields null for any
				// other property type, and the next line needs a real object.
				TPropertyBool propertyBool = unit.PropertyList[PropertyIndice] as TPropertyBool;
				propertyBool.BoolValue = TargetBool;
			}
		}
	}
}
