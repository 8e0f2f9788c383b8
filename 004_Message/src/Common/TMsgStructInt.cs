/*
 * Serializable wrapper around one int, so a bare integer can travel as a structure.
 */
using Common.Protocol;
using Common.ODX;

namespace Message.Common
{
	public class TMsgStructInt : TSuper
	{
		[ODX]
		public int Integer;

		public TMsgStructInt ()
		{
		}

		public TMsgStructInt (int i)
		{
			Integer = i;
		}
	}
}
