/*
 * Abstract base for recorded out-game actions: each subclass stores a timestamp offset and
 * supplies a name and a one-line display string.
 */
using System;
using Common;
using Common.Generic;
using Common.ODX;

namespace Message.Action
{
	public abstract class TOutGameAction : TSuper
	{
		/// <summary>
		/// Seconds elapsed since the owning list's StartDateTime, written by
		/// TOutGameActionList.AddAction.
		/// </summary>
		[ODXAttribute()]
		public double DeltaTime;
		public abstract string Name
		{
			get;
		}
		internal abstract string ToDisplayableString();
	}
}
