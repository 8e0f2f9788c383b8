/*
 * Sets a double property either to an absolute value or by adding a delta that is clamped to a
 * range.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPropertyDouble: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PropertyIndice;
		[Common.ODX.ODX] public double TargetDouble;
		[Common.ODX.ODX] public double TargetDoubleToAdd;
		[Common.ODX.ODX] public double TargetMinDoubleIfAdd;
		[Common.ODX.ODX] public double TargetMaxDoubleIfAdd;

    	////////
		public TCommandSetPropertyDouble(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				TPropertyDouble propertyDouble = unit.PropertyList[PropertyIndice] as TPropertyDouble;
				// A zero delta picks the absolute branch, so an add of exactly 0 cannot be sent.
				if (TargetDoubleToAdd != 0) {
					double newValue = propertyDouble.DoubleValue;
					newValue += TargetDoubleToAdd;
					// Clamp example: the value is 8, the delta is 5, and the range is 0..10. The
					// sum of 13 is over 10, so 10 is stored. If the min and max are left at 0, any
					// add stores 0.
					if (newValue > TargetMaxDoubleIfAdd) {
						newValue = TargetMaxDoubleIfAdd;
					} else if(newValue < TargetMinDoubleIfAdd) {
						newValue = TargetMinDoubleIfAdd;
					}
					propertyDouble.DoubleValue = newValue;
				} else {
					propertyDouble.DoubleValue = TargetDouble;
				}
			}
		}
	}
}
