/*
 * Message listing the updates for one animation version.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Message.Common;

namespace Message.Animation
{
	public class TMessageGetAnimationUpdate : TMessage
	{
		[ODXAttribute()]
		public int IdAnimationVer;
		[ODXAttribute()]
		public TList<TMsgStructUpdate> UpdateList;
		/// <summary>
		/// This returns true when at least one update is listed. UpdateList must be set, otherwise
		/// reading Count throws.
		/// </summary>
		public bool NeedsUpdate()
		{
			return this.UpdateList.Count > 0;
		}
	}
}
