/*
 * Timestamped log of out-game actions: AddAction appends an action, stamps it with seconds since
 * StartDateTime, then fires an optional callback; ToDisplayableString prints one line per action.
 */
using System;
using System.Text;
using Common;
using Common.Generic;
using Common.ODX;

namespace Message.Action
{
	public class TOutGameActionList : TSuper
	{
		[ODXAttribute()]
		public DateTime StartDateTime;
		[ODXAttribute()]
		public TList<TOutGameAction> ActionList;
		/// <summary>
		/// Callback set through Init and not marked with ODXAttribute; it may stay null, in which
		/// case AddAction simply skips it.
		/// </summary>
		private System.Action m_OnActionAdded;
		public void Init(System.Action onActionAdded)
		{
			this.m_OnActionAdded = onActionAdded;
		}
		public void AddAction(TOutGameAction outGameAction)
		{
			// The list is created on first use, so a new or freshly read instance with a null list
			// still accepts actions.
			if (this.ActionList == null)
			{
				this.ActionList = new TList<TOutGameAction>();
			}
			this.ActionList.Add(outGameAction);
			// The offset is measured against DateTime.UtcNow, so it is only meaningful when
			// StartDateTime holds a UTC time; left at its default, it counts from
			// DateTime.MinValue.
			outGameAction.DeltaTime = (DateTime.UtcNow - this.StartDateTime).TotalSeconds;
			// The callback runs after the action is both added and stamped, so it sees the final
			// DeltaTime.
			if (this.m_OnActionAdded != null)
			{
				this.m_OnActionAdded();
			}
		}
		public string ToDisplayableString()
		{
			StringBuilder sb = new StringBuilder();
			if (this.ActionList != null)
			{
				foreach (var outGameAction in this.ActionList)
				{
					sb.AppendLine(outGameAction.ToDisplayableString());
				}
			}
			return sb.ToString();
		}
	}
}
