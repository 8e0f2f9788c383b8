/*
 * Saved form of a charm: Fill copies its charm type and id.
 */
using Common.Generic;
using Common.ODX;

namespace Common.Unit
{
	public class TSaveCharm : TSuper
	{
		[ODX]
		public TCharmType CharmType;
		[ODX]
		public int Id;

		internal void Fill(TCharm charm)
		{
			CharmType = charm.CharmType;
			Id = charm.Id;
		}
	}
}
