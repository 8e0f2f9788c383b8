/*
 * Serializable pair of an int and a double, both settable through the two-argument constructor.
 */
using System;
using Common.Protocol;
using Common.ODX;

namespace Message.Common
{
	public class TMsgStructIntDouble : TSuper
	{
		[ODX]
		public int Integer;

		[ODX]
		public double Double;

		public TMsgStructIntDouble ()
		{
		}

		public TMsgStructIntDouble (int i, double d)
		{
			Integer = i;
			Double = d;
		}
	}
}
