/*
 * Collects the fixed integer ids and id-to-name tables that the messages share: resource ids for
 * FX, maps, images and users, status and action codes, and the unit stat display keys. Most values
 * are static readonly ints rather than const, so callers read them at run time instead of
 * compiling the numbers in. Three classes fill tables in static constructors, which run once
 * before any static member is first used. TDynamicInfoKeyConst depends on TConst's singleton when
 * its type is initialized.
 */
using Common.Unit;
using Common.Generic;

namespace Message.Ressource {
	/// <summary>
	/// Each list holds one entry, taken from the constant classes below. Reading any list first
	/// runs the static constructor, which in turn initializes TFXConst, TMapConst and TImageConst.
	/// </summary>
	public class TRessourceConst {
		public static readonly TList< int > FXList = new TList<int>();
		public static readonly TList< int > MapList = new TList<int>();
		public static readonly TList< int > ImageList = new TList<int>();
		static TRessourceConst () {
			FXList.Add( TFXConst.SetTransparent );
			MapList.Add( TMapConst.TestFX );
			ImageList.Add( TImageConst.Transparent );
		}

		public TRessourceConst () {
		}
	}

	public class TFXConst {
		/// <summary>
		/// FX ids. DoNothing is the default death FX that TUnitTemplateData.GetDeathFX returns.
		/// </summary>
		public static readonly int DoNothing = 100;
		public static readonly int SetTransparent = 131;
		public static readonly int SleepForever = 1592;
	     	public TFXConst(){
		}
	}

	public class TImageConst {
		/// <summary>
		/// Image ids. Transparent is the fallback TUnitTemplateData.GetImageVerFromFX returns when
		/// an FX depends on no animation and no image.
		/// </summary>
		public static readonly int Transparent = 185;
		public static readonly int Copyright = 10545;

		public TImageConst () {
		}

	}

	public class TMapConst {
		public static readonly int TestFX = 132;
		public TMapConst () {
		}


	}


	public class TUserConst {
		public static readonly int AnonymousUser =  23;
		public static readonly int AnonymousUserRootDirectoryId = 32;
		public static readonly int SystemUser = 13;
		public static readonly int KongregateGuest = 206;
		public TUserConst () {
		}


	}

	public class TDynamicInfoKeyConst {
		/// <summary>
		/// Each key pairs a unit icon from TConst's singleton with an EUnitStat value cast to int
		/// and a flag that is true only for PV and Mana. Agility reads EUnitStat.Speed, and the
		/// four armor keys read the Inner stats. All fields are built on first access to the class,
		/// so TConst.GetSingleton() and its image table must be usable by then. An exception here
		/// surfaces as a TypeInitializationException and leaves the class unusable afterwards.
		/// </summary>
		public static readonly TDynamicInfoKey PV 							= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.PVIcon							, (int)EUnitStat.PV						, true);
		public static readonly TDynamicInfoKey Mana							= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.ManaIcon						, (int)EUnitStat.Mana					, true);
		public static readonly TDynamicInfoKey Agility						= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.AgilityIcon						, (int)EUnitStat.Speed					, false);
		public static readonly TDynamicInfoKey DamageMelee					= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.IconMelee						, (int)EUnitStat.DamageMelee			, false);
		public static readonly TDynamicInfoKey DamageProjectile				= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.IconProjectile					, (int)EUnitStat.DamageProjectile		, false);
		public static readonly TDynamicInfoKey DamageAttackMagic 			= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.IconAttackMagic					, (int)EUnitStat.DamageMagic			, false);
		public static readonly TDynamicInfoKey Heal							= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.HealIcon						, (int)EUnitStat.Heal					, false);
		public static readonly TDynamicInfoKey Armor						= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.ArmorIcon						, (int)EUnitStat.ArmorInner				, false);
		public static readonly TDynamicInfoKey ArmorMelee					= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.ArmorMeleeIcon					, (int)EUnitStat.ArmorMeleeInner		, false);
		public static readonly TDynamicInfoKey ArmorProjectile				= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.ArmorProjectileIcon				, (int)EUnitStat.ArmorProjectileInner	, false);
		public static readonly TDynamicInfoKey ArmorAttackMagic				= new TDynamicInfoKey(TConst.GetSingleton ().Image.Unit.ArmorAttackMagicIcon			, (int)EUnitStat.ArmorMagicInner		, false);
		public TDynamicInfoKeyConst () {}
	}

	public class TImageStatusConst {
		/** Created before its first update from HD */
		public static readonly int UNKNOWN = 1;
		/** Updated from HD, without copyright */
		public static readonly int OK = 2;
		/** Updated from HD, suspected of copyright */
		public static readonly int COPYRIGHT = 3;
		/** Updated from HD, with forbidden content */
		public static readonly int FORBIDDEN = 4;

		public static readonly TDictionary< int, string > DicoIdToName = new TDictionary<int, string>();
		static TImageStatusConst () {
			DicoIdToName[UNKNOWN] = "UNKNOWN";
			DicoIdToName[OK] = "OK";
			DicoIdToName[COPYRIGHT] = "COPYRIGHT";
			DicoIdToName[FORBIDDEN] = "FORBIDDEN";
		}


		public TImageStatusConst () {
		}


	}

	public class TGameUserStateConst {
		public TGameUserStateConst () {
		}

		/// <summary>
		/// Per-user game state codes, running from 1 to 5.
		/// </summary>
		public static readonly int PLAYING = 1;
		public static readonly int WINNER = 2;
		public static readonly int LOOSER = 3;
		public static readonly int DRAW = 4;
		public static readonly int ABANDON = 5;
	}
	public class TBigBrotherActionConst {
		public static readonly int LOGIN = 1;
		public static readonly int PLAY_SINGLE = 2;
		public static readonly int PLAY_MULTI = 3;
		public static readonly int UPLOAD_IMAGE = 4;
		public static readonly int SAVE_ANIMATION = 5;
		public static readonly int SAVE_FX = 6;
		public static readonly int SAVE_UNITTYPE = 7;
		public static readonly int SAVE_MAP = 8;
		public static readonly int UPLOAD_SOUND = 9;
		public static readonly int PLAY_CAMPAIGN = 10;
		public static readonly int SAVE_ARTIFACT = 11;
		

		/// <summary>
		/// Name table for the eleven action ids above. An id added to the class without a matching
		/// line in the static constructor gets no name entry.
		/// </summary>
		public static readonly TDictionary< int, string > DicoIdToName = new TDictionary<int, string>();
		static TBigBrotherActionConst () {
			DicoIdToName[LOGIN] = "LOGIN";
			DicoIdToName[PLAY_SINGLE] = "PLAY_SINGLE";
			DicoIdToName[PLAY_MULTI] = "PLAY_MULTI";
			DicoIdToName[UPLOAD_IMAGE] = "UPLOAD_IMAGE";
			DicoIdToName[SAVE_ANIMATION] = "SAVE_ANIMATION";
			DicoIdToName[SAVE_FX] = "SAVE_FX";
			DicoIdToName[SAVE_UNITTYPE] = "SAVE_UNITTYPE";
			DicoIdToName[SAVE_MAP] = "SAVE_MAP";
			DicoIdToName[UPLOAD_SOUND] = "UPLOAD_SOUND";
			DicoIdToName[PLAY_CAMPAIGN] = "PLAY_CAMPAIGN";
			DicoIdToName[SAVE_ARTIFACT] = "SAVE_ARTIFACT";
		}

		public TBigBrotherActionConst() {
		}
	}

	public class TUnitTypeTemplateConst {
		public TUnitTypeTemplateConst () {
		}

		public static readonly int TAG = 6;
		public static readonly int AVATAR = 17;
	}

	public class TPublishLevelConst {
		public TPublishLevelConst () {
		}

		/// <summary>
		/// PRIVATE is 0, the default of an unset int, so a publish level that is never assigned
		/// reads as PRIVATE.
		/// </summary>
		public static readonly int PRIVATE = 0;
		public static readonly int PUBLIC_USE = 1;
		public static readonly int PUBLIC_READ = 2;
		public static readonly int PUBLIC_COPY = 3;
	}

	public class TUserGroupTransactionTypeConst {
		public TUserGroupTransactionTypeConst ()
		{
		}

		
		public static readonly int ADD_USER = 1;
		public static readonly int SET_MASTER = 2;
		public static readonly int SET_COMPANION = 3;
		public static readonly int REMOVE_USER = 4;
		public static readonly int SET_GUEST = 5;
	}

	public class TCampaignMapStateConst {
		public TCampaignMapStateConst () {
		}

		public static readonly int CLOSED = 1;
		public static readonly int OPEN = 2;
		public static readonly int FINISHED = 3;
		public static readonly int SEEN = 4;
	}

	
	public class TTargetProductTypeConst{
		public TTargetProductTypeConst ()
		{
		}


		/// <summary>
		/// UNKNOWN is 0, the default of an unset int, so a product type that is never assigned
		/// reads as UNKNOWN. The other codes run from 1 to 20 without gaps.
		/// </summary>
		public static readonly int UNKNOWN = 0;
		public static readonly int GOLD = 1;
		public static readonly int CREDIT = 2;
		public static readonly int SUBSCRIPTION = 3;
		public static readonly int FACEBOOK_INVITE = 4;
		public static readonly int ADMIN_PRESENT = 5;
		public static readonly int CASINO = 6;
		public static readonly int MAP_COMPLETED = 7;
		public static readonly int ACHIEVEMENT = 8;
		public static readonly int POTION = 9;
		public static readonly int AVATAR = 10;
		public static readonly int MORE_BAG_SLOT = 11;
		public static readonly int SKILL_RESET = 12;
		public static readonly int DEALER_RESET = 13;
		public static readonly int GIFT = 14;
		public static readonly int DEALER_ITEM = 15;
		public static readonly int MORE_GEM_SLOT = 16;
		public static readonly int CAMPAIGN_NIGHTMARE_COMPLETED = 17;
		public static readonly int ACHIEVEMENT_DAILY = 18;
		public static readonly int TAPJOY = 19;
		public static readonly int CHANGE_NAME = 20;
	}
	
}
