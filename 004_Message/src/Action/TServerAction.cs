/*
 * Purchasable server action: a price in either diamonds or gold, an icon, a campaign scope, and
 * the TServerActionAction that does the actual work. The multi-field check requires exactly one of
 * the two prices to be set. ProductType, GetDoc and IsAvatarUseless all forward to ServerAction,
 * so that field must be non-null before any of them is read.
 */
using Common;
using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Message.Ressource;
using System;

namespace Message.Action
{
	public class TServerAction : TSuper
	{
		#region For ODX
		[ODXAttribute()]
		[ODXConstraintIsIntPositiveOrZeroAttribute(Tip = "Price in Diamonds.")]
		public int PriceDiamond;
		[ODXConstraintIsIntPositiveOrZeroAttribute(Tip = "Price in Gold.")]
		[ODXAttribute()]
		public int PriceGold;
		[ODXAttribute()]
		[ODXConstraintIsImageAttribute(Tip = "Icon.")]
		public int Icon;
		/// <summary>
		/// Zero applies the action to every campaign; any other value restricts it to that
		/// campaign.
		/// </summary>
		[ODXConstraintIsIntPositiveOrZeroAttribute(Tip = "Id Campaign or Zero for all campaigns.")]
		[ODXAttribute()]
		public int IdCampaignOrZero;
		[ODXAttribute()]
		[ODXConstraintIsObjectNotNullAndConstraintOKAttribute(Tip = "Action.")]
		public TServerActionAction ServerAction;
		/// <summary>
		/// The cross-field check passes only when exactly one price is non-zero: gold 0 and diamond
		/// 0 fail, gold 50 and diamond 0 pass, and gold 50 with diamond 5 fail. The check tests
		/// only zero against non-zero; the sign of a price is not examined here.
		/// </summary>
		[ODXConstraintMethodAttribute()]
		public bool IsConstraintMultiOk(out string error)
		{
			if (this.PriceGold == 0 && this.PriceDiamond == 0)
			{
				error = "PriceEuro or PriceDiamond must be greater than zero.";
				return false;
			}
			else if (this.PriceGold != 0 && this.PriceDiamond != 0)
			{
				error = "PriceEuro and PriceDiamond can't be defined together.";
				return false;
			}
			error = null;
			return true;
		}
		#endregion
		public int ProductType
		{
			get
			{
				return this.ServerAction.ProductType;
			}
		}
		public string GetDoc(IGetI18NValue getI18NValue)
		{
			return this.ServerAction.GetDoc(getI18NValue);
		}
		public bool IsAvatarUseless
		{
			get
			{
				return this.ServerAction.IsAvatarUseless;
			}
		}
	}
}
