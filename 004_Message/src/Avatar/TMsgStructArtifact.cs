/*
 * Artifact summary used in artifact lists, holding its id, name, image version, type, campaign and
 * avatar unit type.
 */
using Common;
using Common.ODX;

namespace Message.Avatar
{
	public class TMsgStructArtifact : TSuper
	{
		#region For ODX
		[ODXAttribute()]
		public int Id;
		[ODXAttribute()]
		public string Name;
		[ODXAttribute()]
		public int IdImageVer;
		[ODXAttribute()]
		public int IdArtifactType;
		[ODXAttribute()]
		public int IdCampaign;
		[ODXAttribute()]
		public int IdAvatarUnitType;
		#endregion
	}
}
