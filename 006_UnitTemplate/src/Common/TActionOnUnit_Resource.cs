/*
 * Configures a resource type and a strictly positive quantity, each checked by its ODX constraint
 * attribute. DoIt returns true for any shooter and target. IsUseless returns false, so the action
 * is never skipped.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Common
{
	[ODXDoc(Name = "Gives Resource", Tip = "Gives resource to target unit people.")]
	public class TActionOnUnit_Resource : TActionOnUnit
	{
		[ODX]
		[ODXConstraintIsResourceNotStable(Tip = "Resource type to give to unit people.")]
		public int ResourceType;
		[ODX]
		[ODXConstraintIsIntStrictlyPositive(Tip = "Resource quantity to give to unit people.")]
		public int ResourceQuantity;

		public TActionOnUnit_Resource()
		{ }

		public override bool DoIt(TUnit shooterUnit, TUnit targetUnit)
		{
			return true;
		}

		public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
		{
			return null;
		}

		public override bool IsUseless(TUnit targetUnit)
		{
			return false;
		}
	}
}
