/*
 * Composite server action that bundles several items. Its product type comes from the first item,
 * its description joins all items, and it needs an avatar if any of its items does.
 */
using Common;
using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Message.Ressource;
using System;
using System.Collections.Generic;

namespace Message.Action
{
	public class TServerActionActionList : TServerActionAction
	{
		[ODXAttribute()]
		[ODXConstraintIsListNotEmptyAndConstraintOKAttribute(Tip = "Action List.")]
		public TList<TServerActionAction> ActionList;
		#region TServerActionAction Members
		/// <summary>
		/// The first item decides the type, so ActionList must be non-null and non-empty, otherwise
		/// indexing fails.
		/// </summary>
		public override int ProductType
		{
			get
			{
				return this.ActionList[0].ProductType;
			}
		}
		/// <summary>
		/// The descriptions are joined with a newline and a "+ " prefix. For example, credit then
		/// gold gives "5 Credit", a line break, and "+ 100 Gold".
		/// </summary>
		public override string GetDoc(IGetI18NValue getI18NValue)
		{
			var result = this.ActionList[0].GetDoc(getI18NValue);
			for (int i = 1; i < this.ActionList.Count; i++)
			{
				result += Environment.NewLine + "+ " + this.ActionList[i].GetDoc(getI18NValue);
			}
			return result;
		}
		/// <summary>
		/// An avatar is treated as useless only when every item says so; the first item that needs
		/// an avatar returns false. An empty list returns true.
		/// </summary>
		public override bool IsAvatarUseless
		{
			get
			{
				foreach (var item in this.ActionList)
				{
					if (!item.IsAvatarUseless)
					{
						return false;
					}
				}
				return true;
			}
		}
		#endregion
	}
}
