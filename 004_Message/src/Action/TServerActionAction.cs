/*
 * Abstract work item behind a server action, reporting its product type, a description, and
 * whether it needs an avatar.
 */
using Common;
using Common.Avatar;
using System;

namespace Message.Action
{
	public abstract class TServerActionAction : TSuper
	{
		public abstract int ProductType
		{
			get;
		}
		public abstract string GetDoc(IGetI18NValue getI18NValue);
		public abstract bool IsAvatarUseless
		{
			get;
		}
	}
}
