/*
 * Message that returns one artifact with its id and I18N key id, and is marked as not logged.
 */
using Common;
using Common.Avatar;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageGetArtifact : TMessage
	{
		#region TMessage Members
		public override bool DoNotLog
		{
			get
			{
				return true;
			}
		}
		#endregion
		[ODXAttribute()]
		public int Id;
		[ODXAttribute()]
		public int IdI18NKey;
		[ODXAttribute()]
		public TArtifact Artifact;
	}
}
