/*
 * Server action item that adds an amount of gold to one avatar.
 */
using Common;
using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Message.Ressource;
using System;

namespace Message.Action
{
	public class TServerActionActionAddGoldToAvatar : TServerActionAction
	{
		[ODXAttribute()]
		[ODXConstraintIsIntStrictlyPositiveAttribute(Tip = "Amount of Gold to Add.")]
		public int Amount;
		#region TServerActionAction Members
		public override int ProductType
		{
			get
			{
				return TTargetProductTypeConst.GOLD;
			}
		}
		/// <summary>
		/// The text "{0} Gold" is formatted with Amount, so an Amount of 100 yields "100 Gold"
		/// before any translation.
		/// </summary>
		public override string GetDoc(IGetI18NValue getI18NValue)
		{
			return getI18NValue.GetI18NValue(true, "{0} Gold", this.Amount);
		}
		/// <summary>
		/// This always returns false because gold is tied to an avatar, so the action needs one.
		/// </summary>
		public override bool IsAvatarUseless
		{
			get
			{
				return false;
			}
		}
		#endregion
	}
}
