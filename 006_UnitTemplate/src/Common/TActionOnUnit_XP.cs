/*
 * Calls THelperLevel.TryToRaiseLevel on a target that tracks kills, capped by MaxKillOrZero, and
 * keeps its spent mana matched to the resulting kill count. It returns false for units without a
 * kill count, gives no documentation and is never skipped as useless.
 */
using Common.Avatar;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Common
{
	[ODXDoc(Name = "Raise Unit XP", Tip = "Target unit gets one more kill.")]
	public class TActionOnUnit_XP : TActionOnUnit
	{
		[ODX]
		[ODXConstraintIsIntBorne(Tip = "Maximum number of Kills (0=level0, 1=level1, 3=level2, 6=level3)", Min = 0, Max = 6)]
		public int MaxKillOrZero;

		public TActionOnUnit_XP()
		{ }

		public override bool DoIt(TUnit shooterUnit, TUnit targetUnit)
		{
			if (THelperLevel.HasNbKill(targetUnit))
			{
				// A cap of 0 means no limit. With a cap of 3, a unit already at 3 kills is left
				// unchanged and false is returned.
				if (MaxKillOrZero == 0 || THelperLevel.GetNbKill(targetUnit) < MaxKillOrZero)
				{
					bool ret = THelperLevel.TryToRaiseLevel(targetUnit);
					// Runs after the raise so the mana total follows the updated kill count; its
					// result does not affect the return value.
					THelperMana.TryToSetManaTotalSpentMatchingNbKill(targetUnit, THelperLevel.GetNbKill(targetUnit));
					return ret;
				}

				return false;
			}

			return false;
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
