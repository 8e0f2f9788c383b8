/*
 * Switches a unit's thinking AI on or off and reports the change to the world.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetThinkingAI: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public bool NoThinkingAI;
		
    	////////
		public TCommandSetThinkingAI(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// The field is NoThinkingAI, so true turns thinking off.
				unit.NoThinkingAI = NoThinkingAI;
				contextGetter.World.OnUnitUpdated(unit);
			}
		}
	}
}
