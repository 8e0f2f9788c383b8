/*
 * Serializable list of TMsgStructString. The list constructor wraps each plain string with
 * ShouldBeTranslated set to false. Given null, it leaves StringList null.
 */
using System;
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Common
{
	public class TMsgStructStringList : TSuper
	{
		[ODX]
		public TList<TMsgStructString> StringList;

		public TMsgStructStringList ()
		{
		}

		public TMsgStructStringList(TList<string> list)
		{
			if (list != null)
			{
			this.StringList = new TList<TMsgStructString> (list.Count);
				foreach (string s in list)
					this.StringList.Add (new TMsgStructString (s, false));
			}
		}
	}
}
