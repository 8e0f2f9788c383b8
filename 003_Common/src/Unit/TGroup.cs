namespace Common.Unit
{
    /// <summary>
    /// A named set of units; it kills itself when its last unit dies and then leaves the world's
    /// group dictionary.
    /// </summary>
    public class TGroup : Generic.TKillable, Generic.IOnKillableElementKilled
    {
        public readonly Generic.TKillableListWithEvent<TUnit> UnitList;
        public readonly World.TWorld World;
        public readonly int Id;
        public string Name;
        
        internal TGroup(World.TWorld world, int id, string name)
        {
            Id = id;
            World = world;
            UnitList = new Generic.TKillableListWithEvent<TUnit>(this);
            Name = name;
        }

        protected override void OnKilled()
        {
            base.OnKilled();
            // Removal on kill keeps GroupDico holding only live groups.
            World.GroupDico.Remove(Id);
        }

        public void OnKillableElementKilled(Generic.TKillable killable, Generic.TKillableRefBase sender)
        {
            // Only an empty list kills the group; a dead unit with others left keeps it alive.
            if (Killed == false && UnitList.Count == 0)
            {
                Kill();
            }
        }
    }
}
