/*
 * Serializable string paired with a flag that says whether the receiver should translate the text.
 */
using System;
using Common.Protocol;
using Common.ODX;

namespace Message.Common
{
	public class TMsgStructString : TSuper
	{
		[ODX]
		public string String;

		[ODX]
		public bool ShouldBeTranslated;

		public TMsgStructString()
		{
		}

		public TMsgStructString(string s, bool shouldBeTranslated)
		{
			String = s;
			ShouldBeTranslated = shouldBeTranslated;
		}
	}
}
