/*
 * Carries one artifact's dealer prices as a serialized structure: four buy prices and four sell
 * prices, one per artifact quality, plus a diamond flag. Every price field has a strictly positive
 * constraint for ODX validation. The two lookup methods turn an EArtifactInstanceQuality into the
 * matching buy or sell field.
 */
using Common.ODX;
using Common.Protocol;
using Common.Avatar;

namespace Message.Avatar
{
	public class TMsgStructArtifactPrice : TSuper
	{
		[ODX]
		[ODXConstraintIsArtifactNotNull (Tip = "Artifact sold by dealer.")]
		public int IdArtifact;

		[ODXConstraintIsIntStrictlyPositive (Tip = "Price in Gold for Common Artifacts.")]
		[ODX]
		public int PriceCommon;

		[ODX]
		[ODXConstraintIsIntStrictlyPositive (Tip = "Price in Gold for Uncommon Artifacts.")]
		public int PriceUncommon;

		[ODX]
		[ODXConstraintIsIntStrictlyPositive (Tip = "Price in Gold for Rare Artifacts.")]
		public int PriceRare;

		[ODXConstraintIsIntStrictlyPositive (Tip = "Price in Gold for Epic Artifacts.")]
		[ODX]
		public int PriceEpic;

		[ODXConstraintIsIntStrictlyPositive (Tip = "Sell Price in Gold for Common Artifacts.")]
		[ODX]
		public int PriceSellCommon;

		[ODX]
		[ODXConstraintIsIntStrictlyPositive (Tip = "Sell Price in Gold for Uncommon Artifacts.")]
		public int PriceSellUncommon;

		[ODX]
		[ODXConstraintIsIntStrictlyPositive (Tip = "Sell Price in Gold for Rare Artifacts.")]
		public int PriceSellRare;

		[ODX]
		[ODXConstraintIsIntStrictlyPositive (Tip = "Sell Price in Gold for Epic Artifacts.")]
		public int PriceSellEpic;

		[ODXConstraintIsBoolean (Tip = "Is Price in Diamonds?")]
		[ODX]
		public bool IsDiamond;

		public TMsgStructArtifactPrice ()
		{
		}
		/// <summary>
		/// Maps quality to the sell field, so Rare returns PriceSellRare. Any enum value outside
		/// the four cases keeps the -1 sentinel. That value cannot collide with a real price,
		/// because the constraints require every price to be above zero.
		/// </summary>
		public int GetPriceSellFromQuality(EArtifactInstanceQuality quality)
		{
			int price = -1;
			switch (quality) {
			case EArtifactInstanceQuality.Common:
				price = PriceSellCommon;
				break;
			case EArtifactInstanceQuality.Uncommon:
				price = PriceSellUncommon;
				break;
			case EArtifactInstanceQuality.Rare:
				price = PriceSellRare;
				break;
			case EArtifactInstanceQuality.Epic:
				price = PriceSellEpic;
				break;
			}
			return price;
		}
		/// <summary>
		/// Same switch as GetPriceSellFromQuality, but it reads the buy fields. Callers should
		/// treat -1 as meaning no price exists for that quality.
		/// </summary>
		public int GetPriceFromQuality(EArtifactInstanceQuality quality)
		{
			int price = -1;
			switch (quality) {
			case EArtifactInstanceQuality.Common:
				price = PriceCommon;
				break;
			case EArtifactInstanceQuality.Uncommon:
				price = PriceUncommon;
				break;
			case EArtifactInstanceQuality.Rare:
				price = PriceRare;
				break;
			case EArtifactInstanceQuality.Epic:
				price = PriceEpic;
				break;
			}
			return price;
		}
	}
}
