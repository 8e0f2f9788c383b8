/*
 * Serializable pair of an int and a string, both settable through the two-argument constructor.
 */
using System;
using Common.Protocol;
using Common.ODX;

namespace Message.Common
{
	public class TMsgStructIntString : TSuper
	{
		[ODX]
		public int Integer;

		[ODX]
		public string String;

		public TMsgStructIntString ()
		{
		}

		public TMsgStructIntString (int i, string s)
		{
			Integer = i;
			String = s;
		}
	}
}
