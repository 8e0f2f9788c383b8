/*
 * Value-type keyframe pairing a single integer IdVer with a double key value.
 */
using Common;
using Common.ODX;

namespace Message.Animation
{
	public struct TStructAnimationKey
	{
		public TStructAnimationKey(int idVer, double key)
		{
			this.IdVer = idVer;
			this.Key = key;
		}
		[ODXAttribute()]
		public int IdVer;
		[ODXAttribute()]
		public double Key;
	}
}
