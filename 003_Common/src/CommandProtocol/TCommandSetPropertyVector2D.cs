/*
 * Writes a 2D vector into one of the unit's vector properties, picked by its index.
 */
using Common.ODX;
using Common.World;
using Common.Geom;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPropertyVector2D: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PropertyIndice;
		[Common.ODX.ODX] public TVector2D TargetVector2D;

    	////////
		public TCommandSetPropertyVector2D(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// PropertyIndice must address a TPropertyVector2D. The vector object itself is
				// assigned, with no copy made here.
				TPropertyVector2D propertyVector2D = unit.PropertyList[PropertyIndice] as TPropertyVector2D;
				propertyVector2D.Vector2DValue = TargetVector2D;
			}
		}
	}
}
