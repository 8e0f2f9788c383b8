/*
 * Moves a unit to the people found by PeopleId and reports the update to the world.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPeople: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PeopleId;

    	////////
		public TCommandSetPeople(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// Whatever GetPeopleFromId returns is stored as it is before OnUnitUpdated is
				// called.
				unit.People = contextGetter.World.GetPeopleFromId(PeopleId);
				contextGetter.World.OnUnitUpdated(unit);
			}
		}
	}
}
