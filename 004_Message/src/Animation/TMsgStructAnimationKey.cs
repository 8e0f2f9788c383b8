/*
 * Keyframe entry for animation messages that pairs a TMessageIdVerIdVer reference with a double
 * key value.
 */
using Common;
using Common.ODX;
using Message.Common;

namespace Message.Animation
{
	public class TMsgStructAnimationKey : TSuper
	{
		public TMsgStructAnimationKey()
		{
		}
		public TMsgStructAnimationKey(TMessageIdVerIdVer messageIdVerIdVer, double key)
		{
			this.MessageIdVerIdVer = messageIdVerIdVer;
			this.Key = key;
		}
		[ODXAttribute()]
		public TMessageIdVerIdVer MessageIdVerIdVer;
		[ODXAttribute()]
		public double Key;
	}
}
