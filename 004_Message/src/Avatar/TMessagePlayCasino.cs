/*
 * Message for an avatar's casino play: the play count, equipment, whether the stake is in
 * diamonds, the amount, three Id fields and a win ratio.
 */
using Common;
using Common.Avatar;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessagePlayCasino : TMessage
	{
		[ODXAttribute()]
		public int IdAvatar;
		[ODXAttribute()]
		public int NbCasinoPlays;
		[ODXAttribute()]
		public TEquipment Equipment;
		[ODXAttribute()]
		public bool IsDiamond;
		[ODXAttribute()]
		public int Amount;
		[ODXAttribute()]
		public int IdX;
		[ODXAttribute()]
		public int IdY;
		[ODXAttribute()]
		public int IdZ;
		[ODXAttribute()]
		public int WinRatio;
	}
}
