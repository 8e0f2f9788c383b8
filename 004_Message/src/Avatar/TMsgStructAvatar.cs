/*
 * Serializable avatar snapshot: id, name, creation date, XP and level, a default flag, static info
 * and the linked campaign id.
 */
using System;
using Common.ODX;
using Common.Protocol;
using Common.Avatar;

namespace Message.Avatar
{
	public class TMsgStructAvatar : TSuper
	{
		[ODX]
		public int Id;

		[ODX]
		public string Name;

		[ODX]
		public DateTime CreationDate;

		[ODX]
		public int XP;

		[ODX]
		public int Level;

		[ODX]
		public bool IsDefault;

		[ODX]
		public TAvatarStaticInfo AvatarStaticInfo;

		[ODX]
		public int IdCampaign;

		public TMsgStructAvatar ()
		{
		}
	}
}
