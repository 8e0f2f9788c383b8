/*
 * Out-game action recording that a named page was loaded.
 */
using System;
using Common;
using Common.Generic;
using Common.ODX;

namespace Message.Action
{
	public class TOutGameActionLoadPage : TOutGameAction
	{
		public TOutGameActionLoadPage()
		{
		}
		public TOutGameActionLoadPage(string pageName)
		{
			this.PageName = pageName;
		}
		[ODXAttribute()]
		public string PageName;
		/// <summary>
		/// With DeltaTime 12.5 and PageName "Shop", this gives "12.5: Load Page Shop".
		/// </summary>
		internal override string ToDisplayableString()
		{
			return this.DeltaTime + ": Load Page " + this.PageName;
		}
		#region TOutGameAction Members
		/// <summary>
		/// Name is "Page " plus the page name; a null PageName from the parameterless constructor
		/// yields just "Page ".
		/// </summary>
		public override string Name
		{
			get
			{
				return "Page " + this.PageName;
			}
		}
		#endregion
	}
}
