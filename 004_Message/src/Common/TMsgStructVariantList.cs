/*
 * Serializable row of variants; TMsgStructTable uses one for each table row.
 */
using Common.Protocol;
using Common.ODX;
using Common.Generic;

namespace Message.Common
{
	public class TMsgStructVariantList : TSuper
	{
		[ODX]
		public TList<TMsgStructVariant> List;

		public TMsgStructVariantList ()
		{
		}
	}
}
