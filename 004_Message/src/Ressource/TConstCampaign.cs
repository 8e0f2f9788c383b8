/*
 * Per-campaign constants: five loot unit types, a set of background, flag, foot and avatar images,
 * a random map unit with its percentage, tuning and unit constants, two reset prices, a splash FX,
 * optional map constants, daily gifts and a technical server URL id. Each field's ODX constraint
 * attribute limits its values. Image fields must reference images, unit fields must reference unit
 * types, the reset prices must be strictly positive, and the percentage is bounded by Min 0 and
 * Max 100.
 */
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using TConstTuning = Common.Unit.TConstTuning;
using Message.User;

namespace Message.Ressource
{
    public class TConstCampaign : TSuper
    {
		[ODX]
		[ODXConstraintIsUnitType(Tip="_")]
		public int Loot1;
		
		[ODXConstraintIsUnitType(Tip="_")]
		[ODX]
		public int Loot2;
		
		[ODX]
		[ODXConstraintIsUnitType(Tip="_")]
		public int Loot3;		
		
		[ODX]
		[ODXConstraintIsUnitType(Tip="_")]
		public int Loot4;

		[ODXConstraintIsUnitType(Tip="_")]
		[ODX]
		public int Loot5;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int Background;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int BackgroundWithoutImage;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int BackgroundAvatar;

		[ODXConstraintIsUnitType(Tip="Random unit on map")]
		[ODX]
		public int RandomUnit;

		[ODXConstraintIsIntBorne(Tip="Random unit probability percent", Min=0, Max=100)]
		[ODX]
		public int RandomUnitProbabilityPercent;
		
		/// <summary>
		/// Tuning and Unit must both be non-null and valid, while Map may be null.
		/// </summary>
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip="_")]
		[ODX]
		public TConstTuning Tuning;

		/// <summary>
		/// May be null; when it is set, every TBoxImage entry must pass its own image constraint.
		/// </summary>
		[ODXConstraintIsListNullOrConstraintOK(Tip="Skill levels background images")]
		[ODX]
		public TList<TBoxImage> BackGroundImageListForSkillLevels;
		
		[ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Unit")]
		[ODX]
		public TConstUnit Unit;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int LogoXPArena;
		
		[ODX]
		[ODXConstraintIsImage(Tip="_")]
		public int Flag;

		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int FlagLocked;
		
		[ODX]
		[ODXConstraintIsImage(Tip="_")]
		public int Foot;		

		[ODX]
		[ODXConstraintIsImage(Tip="_")]
		public int AvatarLocked;
		
		[ODXConstraintIsImage(Tip="_")]
		[ODX]
		public int AvatarUnlocked;
		
		[ODXConstraintIsIntStrictlyPositive(Tip="Price to reset skills")]
		[ODX]
		public int PriceResetSkills;

		[ODX]
		[ODXConstraintIsIntStrictlyPositive(Tip="Price to reset dealer")]
		public int PriceResetDealer;

		/// <summary>
		/// Either null or an FX reference that is constrained to be finite.
		/// </summary>
		[ODXConstraintIsFXNullOrFinite(Tip="FX for splash skills, scaled at skill range.")]
		[ODX]
		public int SplashSkillsRangeFX;
		
		[ODX]
		[ODXConstraintIsObjectNullOrConstraintOK(Tip="Map")]
		public TConstMap Map;

		/// <summary>
		/// May be null; when it is set, each gift entry must satisfy its own constraints.
		/// </summary>
		[ODXConstraintIsListNullOrConstraintOK(Tip="List of daily gifts")]
		[ODX]
		public TList<TMsgStructUserGift> DailyGifts;

		/// <summary>
		/// Only needs to be zero or positive, unlike the strictly positive prices above.
		/// </summary>
		[ODXConstraintIsIntPositiveOrZero(Tip="Technical: Server URL Id")]
		[ODX]
		public int _TechAndroid_ServerUrlId;   // used by server to send proper URL for proper version of application
	} // TConstCampaign
}
