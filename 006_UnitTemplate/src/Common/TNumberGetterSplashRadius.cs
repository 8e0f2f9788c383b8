/*
 * Number getter that yields the splash range of the skill the context unit is currently using.
 */
using Common.World;
using Common.ODX;
using Common.CommandBase;
using Common.Unit;

namespace UnitTemplate.Common
{
    [ODXDoc(Name="Skill Splash Radius",Tip="Splash Radius of unit for current skill.")]
	public class TNumberGetterSplashRadius : TNumberGetter
	{
		public TNumberGetterSplashRadius()
			:base()
		{
			
		}
		
		public override double GetNumber(IContextGetter contextGetter)
		{
			// Only a TStateParamAll state carries a skill index, in IntValue; any other state
			// parameter gives 0.
			if (contextGetter.Unit.State.StateParam is TStateParamAll)
			{
				TSkill s = contextGetter.Unit.UnitType.FindSkillOrNull(contextGetter.Unit,(contextGetter.Unit.State.StateParam as TStateParamAll).IntValue);
				
				return s.StateOfUnit.SplashRange;
			}
			return 0;
		}
	}
}
