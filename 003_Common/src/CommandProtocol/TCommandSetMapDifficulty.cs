/*
 * Sends the map difficulty as an int and turns it back into the world's EMapDifficulty on
 * execution. Easy, Normal and Hard map to 0, 1 and 2.
 */
using Common.CommandBase;
using Common.ODX;
using Common.World;

namespace Common.CommandProtocol {
	public class TCommandSetMapDifficulty: TCommandAtomic {
		
        [Common.ODX.ODX] public int MapDifficulty;

        ////////
		public TCommandSetMapDifficulty(): base() {
		}

        ////////
		public TCommandSetMapDifficulty(EMapDifficulty mapDifficulty): base() {
            // An enum value outside the three cases leaves MapDifficulty at its default 0, which
            // ExecuteAtomic reads as Easy.
            switch (mapDifficulty) {
                case EMapDifficulty.Easy: {
                    MapDifficulty = 0;
                    break;
                }
                case EMapDifficulty.Normal: {
                    MapDifficulty = 1;
                    break;
                }
                case EMapDifficulty.Hard: {
                    MapDifficulty = 2;
                    break;
                }
            }
		}

        ////////
        public override void ExecuteAtomic(IContextGetter contextGetter) {
            // Any value other than 0, 1 or 2 matches no case and leaves the world's difficulty
            // unchanged. For example, a received 3 has no effect.
            switch (MapDifficulty) {
                case 0: {
                    contextGetter.World.MapDifficulty = EMapDifficulty.Easy;
                    break;
                }
                case 1: {
                    contextGetter.World.MapDifficulty = EMapDifficulty.Normal;
                    break;
                }
                case 2: {
                    contextGetter.World.MapDifficulty = EMapDifficulty.Hard;
                    break;
                }
            }
		}
    }
}
