/*
 * Number getter that yields the context unit's vision radius from its unit type, discarding the
 * reveal-tag-only flag returned through the out parameter.
 */
using Common.World;
using Common.ODX;
using Common.CommandBase;
using Common.Unit;

namespace UnitTemplate.Common
{
    [ODXDoc(Name="Vision Radius",Tip="Vision Radius of unit.")]
	public class TNumberGetterVisionRadius : TNumberGetter
	{
		public TNumberGetterVisionRadius()
			:base()
		{
			
		}
		
		public override double GetNumber(IContextGetter contextGetter)
		{
			bool revealTagOnly;
			double ret = contextGetter.Unit.UnitType.RetrieveVisionRadius(contextGetter.Unit,out revealTagOnly);
			
			return ret;
		}
	}
}
