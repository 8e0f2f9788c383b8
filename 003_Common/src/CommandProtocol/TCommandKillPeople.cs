/*
 * Ends a people via the world's KillPeople. Although it derives from TCommandAtomicOnUnit, it
 * never resolves a unit; only PeopleId is read, and an unknown id does nothing.
 */
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandKillPeople : TCommandAtomicOnUnit
    {
        [ODX]
        public int PeopleId;

        public TCommandKillPeople()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TPeople people = contextGetter.World.GetPeopleFromId(PeopleId);
            if (people != null)
            {
                contextGetter.World.KillPeople(people);
            }
        }
    }
}
