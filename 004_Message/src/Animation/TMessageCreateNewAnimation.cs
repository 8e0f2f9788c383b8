/*
 * Message that creates a new animation from a name, keywords, a list of timed image keys and a
 * ping-pong flag.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Animation
{
	public class TMessageCreateNewAnimation : TMessage
	{
		public TMessageCreateNewAnimation()
		{
		}
		/// <summary>
		/// This constructor assigns the fields one to one, and the keys list is stored as the same
		/// reference that was passed in.
		/// </summary>
		public TMessageCreateNewAnimation(string name, string keyWords, TList<TMsgStructAnimationKey> keys, bool isPingPong)
		{
			this.Name = name;
			this.KeyWords = keyWords;
			this.Keys = keys;
			this.IsPingPong = isPingPong;
		}
		[ODXAttribute()]
		public string Name;
		[ODXAttribute()]
		public string KeyWords;
		[ODXAttribute()]
		public TList<TMsgStructAnimationKey> Keys;
		[ODXAttribute()]
		public bool IsPingPong;
	}
}
