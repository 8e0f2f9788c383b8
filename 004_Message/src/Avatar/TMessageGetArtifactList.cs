/*
 * Message that carries a list of artifact summaries held in TMsgStructArtifact.
 */
using System.Collections.Generic;
using Common;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetArtifactList : TMessage
	{
		[ODXAttribute()]
		public TList<TMsgStructArtifact> List;
	}
}
