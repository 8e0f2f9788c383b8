/*
 * Sets an int property either to TargetInt or by adding TargetIntToAdd, clamped between the min
 * and max fields.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPropertyInt: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PropertyIndice;
		[Common.ODX.ODX] public int TargetInt;
		[Common.ODX.ODX] public int TargetIntToAdd;
		[Common.ODX.ODX] public int TargetMinIntIfAdd;
		[Common.ODX.ODX] public int TargetMaxIntIfAdd;

    	////////
		public TCommandSetPropertyInt(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				TPropertyInt propertyInt = unit.PropertyList[PropertyIndice] as TPropertyInt;
				// A TargetIntToAdd of 0 selects the absolute branch, even if TargetInt is also 0.
				if (TargetIntToAdd != 0) {
					int newValue = propertyInt.IntValue;
					newValue += TargetIntToAdd;
					// Example: the value is 3, the delta is -5, and the range is 0..100. The sum
					// of -2 is below 0, so 0 is stored. The max is tested first, so the range must
					// have min <= max.
					if (newValue > TargetMaxIntIfAdd) {
						newValue = TargetMaxIntIfAdd;
					} else if(newValue < TargetMinIntIfAdd) {
						newValue = TargetMinIntIfAdd;
					}
					propertyInt.IntValue = newValue;
				} else {
					propertyInt.IntValue = TargetInt;
				}
			}
		}
	}
}
