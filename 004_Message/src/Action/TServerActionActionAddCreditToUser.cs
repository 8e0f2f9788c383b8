/*
 * Server action item that adds a quantity of credits to the user's account.
 */
using Common;
using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Message.Ressource;
using System;

namespace Message.Action
{
	public class TServerActionActionAddCreditToUser : TServerActionAction
	{
		[ODXAttribute()]
		[ODXConstraintIsIntStrictlyPositiveAttribute(Tip = "Quantity of Credits to Add.")]
		public int Quantity;
		#region TServerActionAction Members
		public override int ProductType
		{
			get
			{
				return TTargetProductTypeConst.CREDIT;
			}
		}
		/// <summary>
		/// The text "{0} Credit" is formatted with Quantity, so a Quantity of 5 yields "5 Credit"
		/// before any translation.
		/// </summary>
		public override string GetDoc(IGetI18NValue getI18NValue)
		{
			return getI18NValue.GetI18NValue(true, "{0} Credit", this.Quantity);
		}
		/// <summary>
		/// This always returns true because credits go to the user, so no avatar is required.
		/// </summary>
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
