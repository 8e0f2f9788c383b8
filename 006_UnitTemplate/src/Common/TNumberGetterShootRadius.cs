/*
 * Number getter that yields the context unit's maximum shoot radius from its unit type, discarding
 * the tag range returned through the out parameter.
 */
using Common.World;
using Common.ODX;
using Common.CommandBase;
using Common.Unit;

namespace UnitTemplate.Common
{
    [ODXDoc(Name="Shoot Radius",Tip="Shoot Radius of unit.")]
	public class TNumberGetterShootRadius : TNumberGetter
	{
		public TNumberGetterShootRadius()
			:base()
		{
			
		}
		
		public override double GetNumber(IContextGetter contextGetter)
		{
			double tagRange;
			double ret = contextGetter.Unit.UnitType.RetrieveMaxShootRadius(contextGetter.Unit,out tagRange);
			
			return ret;
		}
	}
}
