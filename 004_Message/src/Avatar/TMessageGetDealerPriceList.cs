/*
 * Message that returns a dealer's price list and random entries, with a reset flag, a random
 * number and that number's validity in seconds.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetDealerPriceList : TMessage
	{
		[ODXAttribute()]
		public int IdDealer;
		[ODXAttribute()]
		public bool Reset;
		[ODXAttribute()]
		public TList<TMsgStructArtifactPrice> PriceList;
		[ODXAttribute()]
		public TList<TMsgStructDealerRandom> RandomList;
		[ODXAttribute()]
		public int RandomNumber;
		[ODXAttribute()]
		public int RandomNumberValidityInSeconds;
	}
}
