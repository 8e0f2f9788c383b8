/*
 * Gives one people a new camera move. An unknown PeopleId is ignored.
 */
using Common.ODX;
using Common.CommandBase;
using Common.World;
using Common.Unit;

namespace Common.CommandProtocol {
    ////////
    public class TCommandSetPeopleMoveCamera: TCommandAtomic {
        ////////
        [Common.ODX.ODX] public TMoveCamera MoveCamera;
        [Common.ODX.ODX] public int PeopleId;

		////////
		public TCommandSetPeopleMoveCamera(): base() {
		}

        ////////
        public override void ExecuteAtomic(IContextGetter contextGetter) {
			// The people lookup may return null, and that case skips the assignment and leaves no
			// other trace.
			TPeople People = contextGetter.World.GetPeopleFromId(PeopleId);
			if (People != null) {
	            People.MoveCamera = MoveCamera;
			}
		}
    }
}
