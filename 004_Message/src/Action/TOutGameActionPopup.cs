/*
 * Out-game action recording that a named popup was shown.
 */
using System;
using Common;
using Common.Generic;
using Common.ODX;

namespace Message.Action
{
	public class TOutGameActionPopup : TOutGameAction
	{
		public TOutGameActionPopup()
		{
		}
		public TOutGameActionPopup(string popupName)
		{
			this.PopupName = popupName;
		}
		[ODXAttribute()]
		public string PopupName;
		/// <summary>
		/// With DeltaTime 3 and PopupName "Shop", this gives "3: Popup Shop".
		/// </summary>
		internal override string ToDisplayableString()
		{
			return this.DeltaTime + ": Popup " + this.PopupName;
		}
		#region TOutGameAction Members
		/// <summary>
		/// Name is "Popup " plus the popup name; a null PopupName from the parameterless
		/// constructor yields just "Popup ".
		/// </summary>
		public override string Name
		{
			get
			{
				return "Popup " + this.PopupName;
			}
		}
		#endregion
	}
}
