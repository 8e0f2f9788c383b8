/*
 * Abstract base for objects that produce a unit group from a world and can check their settings
 * against that world first through IsValid.
 */
using Common.ODX;
using Common.Unit;
using Common.World;

namespace UnitTemplate.Common
{
	public abstract class TGroupSelecter : TSuper
	{
		public TGroupSelecter()
			:base()
		{
			
		}
		
		public abstract TGroup GetGroup(TWorld world);
		public abstract bool IsValid(TWorld world, out string error);
	}
}
