/*
 * Message returning one animation version with its ids, name, keywords, owner, keys and ping-pong
 * flag.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Animation
{
	public class TMessageGetAnimation : TMessage
	{
		[ODXAttribute()]
		public int IdAnimationVer;
		[ODXAttribute()]
		public int AnimationId;
		[ODXAttribute()]
		public int AnimationVersion;
		[ODXAttribute()]
		public string Name;
		[ODXAttribute()]
		public string KeyWords;
		[ODXAttribute()]
		public int IdUser;
		[ODXAttribute()]
		public TList<TMsgStructAnimationKey> Keys;
		[ODXAttribute()]
		public bool IsPingPong;
		#region TMessage Members
		/// <summary>
		/// This always returns true, marking messages of this type as ones that are not logged.
		/// </summary>
		public override bool DoNotLog
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// The result is declared cacheable with an expiry of 86400 seconds, which is 24 hours.
		/// </summary>
		public override bool IsResultCacheable(out double nbSecondsBeforeExpiration)
		{
			nbSecondsBeforeExpiration = 86400d;
			return true;
		}
		#endregion
	}
}
