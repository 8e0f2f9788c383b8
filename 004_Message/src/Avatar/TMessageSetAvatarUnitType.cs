/*
 * Message that defines one avatar unit type version. It holds the production flag, the idle and
 * shoot animations with a scale, the display name and equipment class name, an image, artifacts,
 * mana and damage presentation, a price, and the rest and shoot durations.
 */
using Common;
using Common.Avatar;
using Common.ODX;
using Common.Protocol;

namespace Message.Avatar
{
	public class TMessageSetAvatarUnitType : TMessage
	{
		[ODXAttribute()]
		public int IdAvatarUnitType;
		[ODXAttribute()]
		public int IdUnitTypeVer;
		[ODXAttribute()]
		public bool IsInProd;
		[ODXAttribute()]
		public int IdAnimationVer;
		[ODXAttribute()]
		public int IdAnimationVerShoot;
		[ODXAttribute()]
		public double AnimScale;
		[ODXAttribute()]
		public string NameToTranslate;
		[ODXAttribute()]
		public string EquipmentClassname;
		[ODXAttribute()]
		public int IdImageVer;
		[ODXAttribute()]
		public int IdArtifact;
		[ODXAttribute()]
		public TArtifactList ArtifactList;
		[ODXAttribute()]
		public int ManaIcon;
		[ODXAttribute()]
		public string ManaName;
		/// <summary>
		/// The mana color is split into separate red, green and blue integer components across
		/// these three fields.
		/// </summary>
		[ODXAttribute()]
		public int ManaColorR;
		[ODXAttribute()]
		public int ManaColorG;
		[ODXAttribute()]
		public int ManaColorB;
		[ODXAttribute()]
		public int DamageIcon;
		[ODXAttribute()]
		public string DamageName;
		[ODXAttribute()]
		public int Price;
		[ODXAttribute()]
		public double RestDuration;
		[ODXAttribute()]
		public double ShootDuration;
	}
}
