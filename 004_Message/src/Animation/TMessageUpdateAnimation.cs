/*
 * Message that replaces the name, keywords, keys and ping-pong flag of an existing animation
 * version identified by IdAnimationVer.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Animation
{
	public class TMessageUpdateAnimation : TMessage
	{
		public TMessageUpdateAnimation()
		{
		}
		/// <summary>
		/// Unlike the create message, this constructor needs the target IdAnimationVer, and the
		/// keys list is stored by reference.
		/// </summary>
		public TMessageUpdateAnimation(int idAnimationVer, string name, string keyWords, TList<TMsgStructAnimationKey> keys, bool isPingPong)
		{
			this.IdAnimationVer = idAnimationVer;
			this.Keys = keys;
			this.Name = name;
			this.KeyWords = keyWords;
			this.IsPingPong = isPingPong;
		}
		[ODXAttribute()]
		public int IdAnimationVer;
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
