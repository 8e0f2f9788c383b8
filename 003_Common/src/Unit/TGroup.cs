/*
 * A named group of units, registered in the world's group dictionary by id. It kills itself when
 * its unit list is empty after a unit dies, and it removes itself from that dictionary when
 * killed.
 */
namespace Common.Unit
{
    public class TGroup : TKillable, IOnKillableElementKilled
    {
        public readonly TKillableListWithEvent<TUnit> UnitList;
        public readonly World.TWorld World;
        public readonly int Id;
        public string Name;
        
        internal TGroup(World.TWorld world, int id, string name)
        {
            Id = id;
            World = world;
            // The list is given this group as its event target, which is how unit deaths reach
            // OnKillableElementKilled.
            UnitList = new TKillableListWithEvent<TUnit>(this);
            Name = name;
        }

        protected override void OnKilled()
        {
            base.OnKilled();
            World.GroupDico.Remove(Id);
        }

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // The Killed check stops a second kill when several units die.
            if (Killed == false && UnitList.Count == 0)
            {
                Kill();
            }
        }
    }
}
