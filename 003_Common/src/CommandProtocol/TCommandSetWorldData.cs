/*
 * Replaces the world's WorldData object with the one the command carries.
 */
using Common.CommandBase;
using Common.ODX;
using Common.World;

namespace Common.CommandProtocol {
	public class TCommandSetWorldData: TCommandAtomic {
		
        [Common.ODX.ODX] public TWorldData WorldData;

        ////////
		public TCommandSetWorldData(): base() {
		}

        ////////
        public override void ExecuteAtomic(IContextGetter contextGetter) {
            // There is no null check, so a null WorldData is stored as it is.
            contextGetter.World.WorldData = WorldData;
		}

	}
}
