/*
 * Server action item that adds a number of subscription months to the user, with no avatar
 * required.
 */
using Common;
using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Message.Ressource;
using System;

namespace Message.Action
{
	public class TServerActionActionAddSubscriptionToUser : TServerActionAction
	{
		[ODXAttribute()]
		[ODXConstraintIsIntStrictlyPositiveAttribute(Tip = "Number of Month to Add.")]
		public int NumberOfMonth;
		#region TServerActionAction Members
		public override int ProductType
		{
			get
			{
				return TTargetProductTypeConst.SUBSCRIPTION;
			}
		}
		/// <summary>
		/// More than 9000 months is described as unlimited credits, and that test runs first. A
		/// whole number of years of 12 or more is shown in years, so 24 gives 2 and 12 gives 1.
		/// Anything else is shown in months, so 18 stays 18.
		/// </summary>
		public override string GetDoc(IGetI18NValue getI18NValue)
		{
			if (this.NumberOfMonth > 9000)
			{
				return getI18NValue.GetI18NValue(true, "Unlimited Credits");
			}
			else if (this.NumberOfMonth >= 12 && this.NumberOfMonth % 12 == 0)
			{
				return getI18NValue.GetI18NValue(true, "{0} Year Subscription", this.NumberOfMonth / 12);
			}
			else
			{
				return getI18NValue.GetI18NValue(true, "{0} Month Subscription", this.NumberOfMonth);
			}
		}
		public override bool IsAvatarUseless
		{
			get
			{
				return true;
			}
		}
		#endregion
	}
}
