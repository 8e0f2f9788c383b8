/*
 * Carries the unit templates in ListUnitTemplate, with no request fields besides it.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;

using Message.Common;

namespace Message.Unit {
	public class TMessageGetUnitTemplateList :TMessage {
		[ODXAttribute]
		public TList< TMsgStructUnitTemplate > ListUnitTemplate;
		public TMessageGetUnitTemplateList() {}
	}
}
