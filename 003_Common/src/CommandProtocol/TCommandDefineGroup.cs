/*
 * Records a people's group definition. TMsgGroup carries the group id, its unit ids as bytes and
 * two view flags. TCommandDefineGroup runs the base atomic step, then stores its TMsgGroup in the
 * people's DicoGroups.
 */
using Common.CommandBase;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TMsgGroup : TSuper
    {
        [ODX]
        public int GroupId;
        [ODX]
        public byte[] UnitIdList;
        [ODX]
        public bool IsActionMode;
        [ODX]
        public bool IsCameraFollow;

        public TMsgGroup()
            : base()
        {
        }
    }

    public class TCommandDefineGroup : TCommandAtomic
    {
        [ODX]
        public int PeopleId;
        [ODX]
        public TMsgGroup MsgGroup;

        public TCommandDefineGroup()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            base.ExecuteAtomic(contextGetter);

            TPeople peopleInfo = contextGetter.World.GetPeopleFromId(PeopleId);
            if (peopleInfo != null)
            {
                // Uses indexer assignment, so a repeated GroupId replaces the previous definition
                // instead of failing. An unknown PeopleId stores nothing.
                peopleInfo.DicoGroups[MsgGroup.GroupId] = this.MsgGroup;
            }
        }
    }
}
