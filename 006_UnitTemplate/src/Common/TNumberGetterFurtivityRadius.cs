/*
 * Number getter that yields the context unit's furtivity radius by passing the unit itself to its
 * unit type's RetrieveFurtivityRadiusOrBigNumber.
 */
using Common.World;
using Common.ODX;
using Common.CommandBase;
using Common.Unit;

namespace UnitTemplate.Common
{
    [ODXDoc(Name="Furtivity Radius",Tip="Furtivity Radius of unit.")]
	public class TNumberGetterFurtivityRadius : TNumberGetter
	{
		public TNumberGetterFurtivityRadius()
			:base()
		{
			
		}
		
		public override double GetNumber(IContextGetter contextGetter)
		{
			double ret = contextGetter.Unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(contextGetter.Unit);
			
			return ret;
		}
	}
}
