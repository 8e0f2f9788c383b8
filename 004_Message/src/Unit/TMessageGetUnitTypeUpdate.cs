/*
 * Holds, for unit type version IdUnitTypeVer, four lists of image, FX, unit type and sound update
 * entries. NeedsUpdate reports whether any of them has entries.
 */
using Common.Generic;
using Common.Protocol;
using Common.ODX;

using Message.Common;
using Common.CommandBase;

namespace Message.Unit {
	public class TMessageGetUnitTypeUpdate : TMessage {
		[ODXAttribute()]
		public int IdUnitTypeVer;
		
		[ODXAttribute()]
		public TList< TMsgStructUpdate >UpdateImageList;
		
		[ODXAttribute()]
		public TList< TMsgStructUpdate >UpdateFXList;

		[ODXAttribute()]
		public TList< TMsgStructUpdate >UpdateUnitTypeList;

		[ODXAttribute()]
		public TList< TMsgStructUpdate > UpdateSoundList;
		
		public TMessageGetUnitTypeUpdate(){}
		
		/// <summary>
		/// The lists must be non-null. Count is read on each in turn, stopping at the first
		/// non-empty list.
		/// </summary>
		public bool NeedsUpdate() {
			return ((UpdateUnitTypeList.Count > 0) || (UpdateFXList.Count > 0) || (UpdateImageList.Count > 0) || (UpdateSoundList.Count > 0));
		}
	}
}
