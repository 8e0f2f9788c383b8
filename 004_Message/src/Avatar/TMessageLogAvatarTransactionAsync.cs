/*
 * Message that logs one avatar transaction: an artifact or a unit type version, or zero, with
 * location, level and price.
 */
using Common;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageLogAvatarTransactionAsync : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public int IdArtifactOrZero;
		[ODXAttribute()]
		public int IdUnitTypeVerOrZero;
		[ODXAttribute()]
		public int Location;
		[ODXAttribute()]
		public int Level;
		[ODXAttribute()]
		public int Price;
	}
}
