/*
 * Runs two nested actions as one, each required by its attributes to be non-null and valid. The
 * pair counts as useless only when both parts are. DoIt runs Action1 and then Action2, skipping
 * any part that is useless for the target. GetDoc stacks both descriptions vertically.
 */
using Common.Avatar;
using Common.Geom;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Common
{
	[ODXDoc(Name = "AND", Tip = "Execute two actions.")]
	public class TActionOnUnit_AND : TActionOnUnit_OKForArtifact
	{
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action 1")]
		[ODX]
		public TActionOnUnit_OKForArtifact Action1;
		[ODX]
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action 2")]
		public TActionOnUnit_OKForArtifact Action2;

		public TActionOnUnit_AND()
		{ }

		public override bool IsUseless(TUnit targetUnit)
		{
			return Action1.IsUseless(targetUnit) && Action2.IsUseless(targetUnit);
		}

		public override bool DoIt(TUnit shooterUnit, TUnit targetUnit)
		{
			bool returnValue = false;

			if (Action1.IsUseless(targetUnit) == false)
				returnValue = Action1.DoIt(shooterUnit, targetUnit);

			// Action2's usefulness is checked after Action1 has run. Because |= does not
			// short-circuit, Action2 still runs when Action1 already returned true.
			if (Action2.IsUseless(targetUnit) == false)
				returnValue |= Action2.DoIt(shooterUnit, targetUnit);

			return returnValue;
		}

		public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
		{
			return TInterfaceBuilderGrid.EncapsulateInAGridVertical(Action1.GetDoc(getI18NValue), Action2.GetDoc(getI18NValue));
		}
	}
}
