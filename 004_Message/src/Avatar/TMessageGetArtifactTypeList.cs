/*
 * Message that carries the list of artifact types as TArtifactType objects.
 */
using System.Collections.Generic;
using Common;
using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetArtifactTypeList : TMessage
	{
		[ODXAttribute()]
		public TList<TArtifactType> List;
	}
}
