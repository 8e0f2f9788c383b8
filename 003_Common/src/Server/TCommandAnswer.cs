/*
 * Abstract answer command carrying a serialized world id, cookie and comment.
 */
using Common.ODX;
using Common.World;
using Common.CommandBase;

namespace Common.Server
{
	public abstract class TCommandAnswer : TCommandAtomic
	{
		[ODX] // Needed for save and network
		public int WorldId;

		[ODX]
		public int Cookie;
		
		[ODX]
		public string Comment;
	}
}
