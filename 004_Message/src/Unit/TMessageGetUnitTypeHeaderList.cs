using Common.Generic;
using Common.ODX;
using Common.Protocol;

using Message.Common;

namespace Message.Unit {
	/// <summary>
	/// Message get list of UnitType description.
	/// </summary>
	public class TMessageGetUnitTypeHeaderList : TMessage {
		/// <summary>
		/// ListId is the request and ListI18NKey is the response, judging by the names.
		/// </summary>
		[ODXAttribute]
		public TList< TMsgStructInt > ListId;
		[ODXAttribute]
		public TList< TMsgStructInt > ListI18NKey;

		public TMessageGetUnitTypeHeaderList() {}
	}
}
