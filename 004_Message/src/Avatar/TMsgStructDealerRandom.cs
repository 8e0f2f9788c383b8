/*
 * Serializable random offer with an id, an icon, a gold price and three non-negative percentages.
 * IsConstraintMultiOk checks the three percentages together.
 */
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMsgStructDealerRandom : TSuper
	{
		[ODX]
		[ODXConstraintIsIntPositiveOrZero (Tip = "Id of gamble.")]
		public int Id;

		[ODXConstraintIsImage (Tip = "Icon.")]
		[ODX]
		public int Icon;

		[ODXConstraintIsIntStrictlyPositive (Tip = "Price in Gold.")]
		[ODX]
		public int Price;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero (Tip = "Percent of Uncommon Artifacts.")]
		public int PercentUncommon;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero (Tip = "Percent of Rare Artifacts.")]
		public int PercentRare;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero (Tip = "Percent of Epic Artifacts.")]
		public int PercentEpic;

		[ODXConstraintMethod]
		public bool IsConstraintMultiOk (out string error)
		{
			if (PercentUncommon + PercentRare + PercentEpic > 100) {
				error = "PercentUncommon + PercentRare + PercentEpic must be <= 100";
				return false;
			}
			error = null;
			return true;
		}

		public TMsgStructDealerRandom ()
		{
		}
	}
}
