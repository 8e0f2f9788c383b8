/*
 * Lists, for one map version, the image and unit-type updates as TMsgStructUpdate entries.
 */
using Common.Generic;
using Common.Protocol;
using Common.ODX;
using Message.Common;

namespace Message.Map
{
	public class TMessageGetMapUpdate : TMessage
	{
	    [ODX]
	    public int IdMapVer;

		[ODX]
		public TList<TMsgStructUpdate> UpdateImageList;

		[ODX]
		public TList<TMsgStructUpdate> UpdateUnitTypeList;

		/// <summary>
		/// Expects both lists to be set, because Count is read on each; returns true when either
		/// list holds at least one entry.
		/// </summary>
		public bool NeedsUpdate()
		{
			return UpdateUnitTypeList.Count > 0 || UpdateImageList.Count > 0;
		}
	} // TMessageGetMapUpdate
}
