/*
 * Holds one avatar: name, id, creation date and static type info are fixed at construction, while
 * level, XP, equipment and characteristics stay settable. The constructor leaves Equipment and
 * Caracteristics unset, so they are null until assigned.
 */
using System;
using Common.ODX;
using Common.Unit;

namespace Common.Avatar
{
    public class TAvatar : TSuper
    {
        public readonly string Name;
        public readonly int Id;
        public readonly DateTime CreationDate;
        public int Level { get; set; }
        public int XP { get; set; }
        
        public TEquipment Equipment { get; set; }
        public TCaracteristics Caracteristics { get; set; }

		public readonly TAvatarStaticInfo AvatarStaticInfo;
		
		public TAvatar(int id, string name, DateTime creationDate, int level, int xp, TAvatarStaticInfo avatarStaticInfo)
        {
			Id = id;
            Name = name;
            CreationDate = creationDate;
            Level = level;
            XP = xp;
			AvatarStaticInfo = avatarStaticInfo;
        }
    }
}
