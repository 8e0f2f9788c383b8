/*
 * Message that creates an animation together with its images in one request, pairing the images
 * with keys given as integer-double structures.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Message.Common;
using Message.Image;

namespace Message.Animation
{
	public class TMessageCreateNewAnimationAndImages : TMessage
	{
		[ODXAttribute()]
		public string Name;
		[ODXAttribute()]
		public string KeyWords;
		[ODXAttribute()]
		public TList<TMsgStructImage> Images;
		[ODXAttribute()]
		public TList<TMsgStructIntDouble> Keys;
		[ODXAttribute()]
		public bool IsPingPong;
	}
}
