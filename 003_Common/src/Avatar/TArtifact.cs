/*
 * Defines the editable data for an artifact type (TArtifact), the data for one owned copy with its
 * rolled bonuses (TArtifactInstance), the pair used for craft and default lists
 * (TArtifactQuantity), a set of fixed artifact ids, and the artifact-type record. TArtifact
 * carries the ODX-annotated fields and checks them across fields in IsConstraintMultiOk2. It
 * scales bonuses by echelon and builds UI documentation by combining a subclass's ProtectedGetDoc
 * with an optional static hook. TArtifactInstance changes its own bonus fields through two seeded
 * random routines, IncreaseWithEchelon and IncreaseWithRandomRareBonus, and Quality grades the
 * result. Both routines first ask the TArtifact whether it can carry rare bonuses, and they add to
 * the current field values instead of resetting them.
 */
using System;
using Common;
using Common.Generic;
using Common.Geom;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace Common.Avatar
{
	public abstract class TArtifact : TSuper
	{
		#region IHM Data
		/// <summary>
		/// Identifier of the artifact definition; ProtectedGetDescription builds the translation
		/// key from it.
		/// </summary>
		[ODX]
		[ODXConstraintIsIntPositiveOrZero(IsNotEditable = true)]
		public int Id;

		/// <summary>
		/// IsConstraintMultiOk2 branches on this value: 1 rejects damage, luck and wisdom bonuses,
		/// any value above 1 rejects strength and intelligence bonuses, and 0 imposes neither rule.
		/// </summary>
		[ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip = "If not zero, artifact usage should be restricted to this campaign")]
		public int IdCampaignOrZero;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip = "If not zero, artifact usage should be restricted to this avatar type")]
		public int IdAvatarUnitTypeOrZero;

		[ODX]
		[ODXConstraintIsStringNotNull(Tip = "Name of the Artifact.")]
		public string Name;

		[ODX]
		[ODXConstraintIsString(Tip = " Optional description")]
		public string Description;

        [ODX]
        [ODXConstraintIsImage(Tip = "Artifact Icon and Image in user interface.")]
        public int IdImageVer;

        [ODX]
        [ODXConstraintIsImage(Tip = "Artifact Image on map.")]
        public int IdImageVerOnGround;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero(IsNotEditable = true)]
		public int IdArtifactType;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip = "XP given to Avatar who catch it.")]
		public int XP;
        
		[ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip = "Biggest is displayed first in GUI shortcuts")]
		public int ShortcutOrder;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "0=Auto, 1=ArtifactPrioritaryShortcut1, 2=ArtifactPrioritaryShortcut2, 3=ArtifactPrioritaryShortcut3" , Min=0 , Max=3)]
		public int ShortcutKey;

		/// <summary>
		/// Base bonus values for the definition; the matching GetBonus* method adds 3 per echelon
		/// to a non-zero value and keeps a zero value at zero for every echelon.
		/// </summary>
		[ODX]
		[ODXConstraintIsIntBorne(Tip = "C1: Strength bonus for Avatar if carried not in bag" , Min=-40 , Max=100)]
		public int BonusStrength;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "C1: Intelligence bonus for Avatar if carried not in bag" , Min=-40 , Max=100)]
		public int BonusIntelligence;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "C1&C2: Agility bonus for Avatar if carried not in bag" , Min=-40 , Max=100)]
		public int BonusAgility;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "C2: Damage bonus for Avatar if carried not in bag" , Min=-40 , Max=100)]
		public int BonusDamage;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "C2: Critical percent bonus for Avatar if carried not in bag" , Min=-40 , Max=100)]
		public int BonusPercentCritical;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "C2: Luck bonus for Avatar if carried not in bag" , Min=-40 , Max=100)]
		public int BonusLuck;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "C2: Wisdom bonus for Avatar if carried not in bag" , Min=-40 , Max=100)]
		public int BonusWisdom;

        [ODX]
        [ODXConstraintIsIntBorne(Tip = "Life recovery percent bonus", Min = -100, Max = 1000)]
        public int BonusLifeRecoveryPercent;
        
		[ODX]
        [ODXConstraintIsIntBorne(Tip = "Life recovery percent bonus", Min = -100, Max = 1000)]
		public int BonusManaRecoveryPercent;

		[ODX]
		[ODXConstraintIsBoolean(Tip = "If TRUE, Artifact is not spawned when already owned")]
		public bool IsUniqueForPlayer;

		[ODX]
		[ODXConstraintIsBoolean(Tip = "If TRUE, Artifact can't be dropped by player")]
		public bool CantBeDropped;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip = "If not zero, artifact can be bought in-game")]
		public int PriceInGame;

		/// <summary>
		/// IsConstraintMultiOk2 requires each artifact id to appear at most once in this list; a
		/// null list passes that check.
		/// </summary>
		[ODX]
		[ODXConstraintIsListNullOrConstraintOK(Tip = "Artifacts to consume to pick it up")]
		public TList<TArtifactQuantity> CraftList;
		#endregion

		/// <summary>
		/// Unlike the fields in the region above, these three carry no [ODX] attribute.
		/// </summary>
		public int IdI18NKey;
		public bool IsFirstShortcut;
		public bool IsSecondShortcut;

		/// <summary>
		/// Returns at the first failing rule, with its message in error; error is null only on
		/// success. The duplicate check on CraftList runs before the campaign rules. Example:
		/// IdCampaignOrZero 2 with BonusIntelligence 5 and BonusStrength 3 fails on intelligence,
		/// and strength is never examined.
		/// </summary>
		[ODXConstraintMethod]
		public bool IsConstraintMultiOk2(out string error)
		{
            // Validation de la craftlist (pas de doubles)
            if (CraftList != null)
            {
                // Holds the ids seen so far. A repeated id fails even when its quantity differs,
                // so entries (7, 2) and (7, 1) are rejected.
                TSet<int> check = new TSet<int>();
                foreach (TArtifactQuantity artQuant in CraftList)
                {
                    if (check.Contains(artQuant.IdArtifact))
                    {
                        error = "Duplicate artifact in CraftList";
                        return false;
                    }
                    else
                        check.Add(artQuant.IdArtifact);
                }
            }

            // Les bonus Int et Force sont inutiles en mode Arcade
            if (IdCampaignOrZero > 1)
            {
                if (BonusIntelligence != 0)
                {
                    error = "BonusIntelligence is useless in ArcadeMode";
                    return false;
                }

                if (BonusStrength != 0)
                {
                    error = "BonusStrength is useless in ArcadeMode";
                    return false;
                }
            }
            else if (IdCampaignOrZero == 1)
            {
                // For campaign 1, agility, critical and recovery bonuses pass, as they do for
                // every campaign value.
                if (BonusDamage != 0)
                {
                    error = "BonusDamage is useless in Campaign 1";
                    return false;
                }

                if (BonusLuck != 0)
                {
                    error = "BonusLuck is useless in Campaign 1";
                    return false;
                }

                if (BonusWisdom != 0)
                {
                    error = "BonusWisdom is useless in Campaign 1";
                    return false;
                }
            }

			// Reached only when every rule above has passed.
			error = null;
			return true;
		}

        /// <summary>
        /// Looks up ODX type data for the runtime type returned by GetType, not for TArtifact
        /// itself, and forwards this instance to it. Five of the seven lists it fills are handed
        /// back to the caller.
        /// </summary>
        public void GetDependencies(out TList<int> unitTypeVerIdList, out TList<int> fxVerIdList,
            out TList<int> imageVerIdList, out TList<int> soundVerIdList,
            out TList<int> artifactIdList)
		{
			// These two exist only to satisfy the out parameters of TODXTypeData.GetDependencies
			// and are dropped on return.
			TList<int> skillIdList;
            TList<int> missileIdList;
			TODXTypeData todxTypeData = TODX.GetSingleton().GetTypeData(GetType());
			todxTypeData.GetDependencies(this,
				out missileIdList, out unitTypeVerIdList, out fxVerIdList, out skillIdList, 
				out imageVerIdList, out soundVerIdList, out artifactIdList);
		}

		/**
		 * Is useless to compute all this
		 */
		public virtual bool NoSpaceNeeded
		{
			// By default the artifact needs a bag slot; an override that returns true makes
			// CanAddToEquipment skip the bag-space check.
			get { return false; }
		}

        protected TInterfaceBuilder ProtectedGetDescription(IGetI18NValue getI18NValue)
		{
			// A null, empty or whitespace-only description yields null rather than an empty text
			// element.
			if ((Description == null) || (Description.Trim() == "")) return null;

			// The lookup key joins "ArtifactDescr_", the Id, a space and the raw description, so
			// Id 12 with description "Heals" gives "ArtifactDescr_12 Heals".
			return new TInterfaceBuilderNotTranslatedText
				(getI18NValue.GetI18NValue(true, "ArtifactDescr_" + Id + " " + Description), false);
		}

		/**
		 * True if this artifact rare bonus can be amplified by existing bonus.
		 */
		public virtual bool ApplyRaretyOnExistingBonus()
		{
			return false;
		}

		/// <summary>
		/// Public entry point that only forwards to ProtectedGetDescription.
		/// </summary>
		public TInterfaceBuilder GetDescription(IGetI18NValue getI18NValue)
		{
            return ProtectedGetDescription(getI18NValue);
		}

		/**
		 * Artifact description and wizard ability description.
		 */
		public TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue, bool isArcadeMode,
			bool isSmall, int echelon = 0)
		{
			// The subclass's documentation is built first, then the static hook's. When both exist
			// they go to EncapsulateInAGridVertical with the subclass part as the first argument.
			// When only one exists it is returned unchanged, and when neither exists the result is
			// null.
			TInterfaceBuilder protectedDoc = ProtectedGetDoc(getI18NValue, isArcadeMode, isSmall, echelon);
			TInterfaceBuilder customFiller = null;
			// m_FuncFillDoc is static, so one assigned hook applies to artifacts of every
			// subclass.
			if(m_FuncFillDoc != null)
			{
				customFiller = m_FuncFillDoc(this, getI18NValue, isArcadeMode, isSmall, echelon);
            }

			if ((protectedDoc != null) && (customFiller != null))
				return TInterfaceBuilderGrid.EncapsulateInAGridVertical(protectedDoc, customFiller);
			else if (protectedDoc != null) return protectedDoc;
			else if (customFiller != null) return customFiller;
			else return null;
		}

		#region Abilities
		/**
		 * Specify the type of item wielded. Needed to apply bonus type like
		 * 'swordman-artifact'.
		 */
		public virtual TArmor GetArmorOrNull(int echelon)
		{
			// Base artifacts report no armor or weapon for any echelon; subclasses override to
			// declare what they are.
			return null;
		}

		public virtual TWeapon GetWeaponOrNull(int echelon)
		{
			return null;
		}

		// Are we a Shield or a Sword? Does we provide Armor or Weapon Skill?

		/**
		 * Return true if it is an ability that can be activated by player.
		 * Return false if it's just a passive bonus.
		 * 
		 * isDirectExecution: true to get immediate execution once button
		 * is pressed, false if target @need to be selected.
		 *
		 * onlyWhenHandledInHand: true if it is a special ability the
		 * user should only be able to execute when the artifact is
		 * in its hand (like a spell for staff gem like FlameThrower).
		 */
		public virtual bool IsActivable(out bool isDirectExecution, out bool onlyWhenHandledInHand)
		{
			// The base artifact is passive. The out values are assigned anyway because C# requires
			// them before returning.
			isDirectExecution = true;
			onlyWhenHandledInHand = false;
			return false;
		}

		// Potion: targeted self wizard, only usable is wizard not has max life/max mana
		// (GameControle: Avatar.Life >= Avatar.MaxLife)
		public virtual bool IsUseless(TUnit targetUnit)
		{
			// Default: usable on any target.
			return false;
		}

		public virtual bool IsDestroyedWhenUsed()
		{
			// Default: survives use.
			return false;
		}
        
        public virtual bool OnActivateOnClient(TUnit unit, IGetFXById getFXById, 
            TUnit targetUnit, TVector2D targetPosition)
		{
			// Default client reaction to activation does nothing and reports false.
			return false;
		}

		/// <summary>
		/// Default server-side use has no effect; the caller supplies the 0..99 random value so
		/// overrides need no generator of their own.
		/// </summary>
		public virtual void OnUseOnServer(TUnit unit, TUnit targetUnit, TVector2D targetPosition, int randomIntBetweenZeroAnd99)
		{
		}
		#endregion

		public virtual void Init()
		{
			// default
		}
        
        /// <summary>
        /// The base version ignores artifactInstance. It accepts the artifact when NoSpaceNeeded is
        /// true or the bag reports at least one free slot.
        /// </summary>
        public virtual bool CanAddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment,
            IGetArtifactById getArtifactById)
		{
			return (NoSpaceNeeded || (equipment.AvailableSizeOfBag(getArtifactById) > 0));
		}

		/**
		 * We suppose CanAddToEquipment returned true.
		 */
		public virtual void AddToEquipment(TArtifactInstance artifactInstance, TEquipment equipment)
		{
			// Adds to the bag with no space check of its own.
			equipment.AddToBag(artifactInstance);
		}

		/// <summary>
		/// A zero base bonus stays zero at every echelon; a non-zero bonus gains 3 per echelon.
		/// Example: BonusAgility 5 at echelon 2 gives 5 + 6 = 11, and -4 at echelon 2 gives 2.
		/// </summary>
		public int GetBonusAgility(int echelon)
		{
			if (BonusAgility == 0) return 0; // Potions
			return BonusAgility + 3 * echelon;
		}

		public int GetBonusStrength(int echelon)
		{
			if (BonusStrength == 0) return 0;
			return BonusStrength + 3 * echelon;
		}

		public int GetBonusIntelligence(int echelon)
		{
			if (BonusIntelligence == 0) return 0; // Potions
			return BonusIntelligence + 3 * echelon;
		}

		public int GetBonusLuck(int echelon)
		{
			if (BonusLuck == 0) return 0; // Potions
			return BonusLuck + 3 * echelon;
		}

		public int GetBonusWisdom(int echelon)
		{
			if (BonusWisdom == 0) return 0;
			return BonusWisdom + 3 * echelon;
		}

		public int GetBonusDamage(int echelon)
		{
			if (BonusDamage == 0) return 0;
			return BonusDamage + 3 * echelon;
		}

		public int GetBonusPercentCritical(int echelon)
		{
			if (BonusPercentCritical == 0) return 0;
			return BonusPercentCritical + 3 * echelon;
		}

		/**
		 * If artifact provides life/mana or bonus like +1 agility/strength, it returns true.
		 * If it's an artifact that don't provide bonus, it returns false.
		 */
		public abstract bool CanProvideRareBonus();
		/// <summary>
		/// Each subclass names its category and states below which equipment slots accept it.
		/// </summary>
		public abstract string Category { get; }

		public abstract bool CanBeInRightHand();
		public abstract bool CanBeInLeftHand();
		public abstract bool CanBeOnHead();
		public abstract bool CanBeOnTrunk();
		public abstract bool CanBeOnTwoHand();
		public abstract bool CanBeOnGem();
        public abstract bool CanBeOnBoot();
		public abstract bool CanBeOnGlove();
    	
        /// <summary>
        /// Subclass part of GetDoc; it may return null, and GetDoc handles that case.
        /// </summary>
        protected abstract TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, 
            bool isArcadeMode,
			bool isSmall, int echelon);

		/**
		 * Only isInRH(Weapon) && isInLH(Shield or Weapon)
		 */
		public abstract int GetSlotImageOrZero(bool isArcadeMode);

		#region Encapsulation of user function

		/// <summary>
		/// The hook receives the same parameters as GetDoc, plus the artifact being documented as
		/// thiz.
		/// </summary>
		public delegate TInterfaceBuilder FuncFillArtifactDoc(TArtifact thiz, IGetI18NValue getI18NValue,
			bool isArcadeMode, bool isSmall,
			int echelon);

		/// <summary>
		/// Null unless assigned elsewhere; GetDoc checks for null before calling it.
		/// </summary>
		public static FuncFillArtifactDoc m_FuncFillDoc;

		#endregion
	}

	/// <summary>
	/// Pairs an artifact id with a strictly positive count; used by CraftList and by TArtifactList.
	/// </summary>
	public class TArtifactQuantity : TSuper
	{
		[ODX]
		[ODXConstraintIsArtifactNotNull(Tip = "Artifact")]
		public int IdArtifact;

		[ODX]
		[ODXConstraintIsIntStrictlyPositive(Tip = "Quantity.")]
		public int Quantity;
	}

	/// <summary>
	/// One owned copy of an artifact: IdArtifact refers to the definition, and the remaining fields
	/// hold the echelon and the bonuses rolled for this copy.
	/// </summary>
	public class TArtifactInstance : TSuper
	{
        [ODX]
        public int IdArtifact;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip = "Echelon")]
		public int Echelon;
        
        /// <summary>
        /// Unlike the definition, an instance has no critical or recovery bonus fields.
        /// </summary>
        [ODX]
		[ODXConstraintIsIntBorne(Tip = "Strength bonus for Avatar if carried not in bag", Min=-5 , Max=10)]
		public int BonusStrength;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "Agility bonus for Avatar if carried not in bag", Min=-5 , Max=10)]
		public int BonusAgility;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "Intelligence bonus for Avatar if carried not in bag", Min=-5 , Max=10)]
		public int BonusIntelligence;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "Damage bonus for Avatar if carried not in bag" , Min=-5, Max=10)]
		public int BonusDamage;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "Luck bonus for Avatar if carried not in bag" , Min=-5, Max=10)]
		public int BonusLuck;

		[ODX]
		[ODXConstraintIsIntBorne(Tip = "Wisdom bonus for Avatar if carried not in bag" , Min=-5, Max=10)]
		public int BonusWisdom;

		public TArtifactInstance()
		{
		}

		public TArtifactInstance(int idArtifact)
		{
			IdArtifact = idArtifact;
		}

		/// <summary>
		/// Returns false for null. Otherwise it requires all eight fields, echelon included, to
		/// match.
		/// </summary>
		public bool IsEqual(TArtifactInstance artifactInstance)
		{
            return ((artifactInstance != null) &&
                (IdArtifact == artifactInstance.IdArtifact) &&
                (Echelon == artifactInstance.Echelon) &&
                (BonusStrength == artifactInstance.BonusStrength) &&
                (BonusAgility == artifactInstance.BonusAgility) &&
                (BonusIntelligence == artifactInstance.BonusIntelligence) &&
                (BonusDamage == artifactInstance.BonusDamage) &&
                (BonusLuck == artifactInstance.BonusLuck) &&
                (BonusWisdom == artifactInstance.BonusWisdom));
        }

		/// <summary>
		/// Orders by id, then strength, agility, intelligence, damage, luck and wisdom. Echelon is
		/// not compared, so two copies that differ only in echelon compare as 0 while IsEqual
		/// returns false. The argument must be non-null.
		/// </summary>
		public int CompareTo(TArtifactInstance artifactInstance)
		{
			int c = IdArtifact.CompareTo(artifactInstance.IdArtifact);
			if (c != 0) return c;

			c = BonusStrength.CompareTo(artifactInstance.BonusStrength); 
			if (c != 0) return c;
			
			c = BonusAgility.CompareTo(artifactInstance.BonusAgility); 
			if (c != 0) return c;
			
			c = BonusIntelligence.CompareTo(artifactInstance.BonusIntelligence); 
			if (c != 0) return c;
			
			c = BonusDamage.CompareTo(artifactInstance.BonusDamage); 
			if (c != 0) return c;
			
			c = BonusLuck.CompareTo(artifactInstance.BonusLuck); 
			if (c != 0) return c;
            
			return BonusWisdom.CompareTo(artifactInstance.BonusWisdom); 
		}

		public EArtifactInstanceQuality Quality(TArtifact artifact)
		{
			// A unique-for-player artifact is Legendary whatever its bonuses are.
			if (artifact.IsUniqueForPlayer)
				return EArtifactInstanceQuality.Legendary;

			// Quality is derived from the rolled bonuses minus the points IncreaseWithEchelon adds
			// (7 per echelon), so echelon alone never raises the grade. Example: echelon 2 with
			// bonuses summing 20 gives 20 - 14 = 6, Uncommon.
			int results = BonusAgility + BonusIntelligence + BonusStrength + BonusDamage + BonusLuck + BonusWisdom - Echelon * 7;
            
			// Thresholds: up to 0 Common, 1..10 Uncommon, 11..24 Rare, above 24 Epic.
			if (results <= 0) return EArtifactInstanceQuality.Common;
			if (results <= 10) return EArtifactInstanceQuality.Uncommon;
			if (results <= 24) return EArtifactInstanceQuality.Rare;
            
			return EArtifactInstanceQuality.Epic;
		}

		/// <summary>
		/// Rolls a point total for the quality, then spreads it in up to three portions, each added
		/// to a category drawn from the same seeded generator. A given seed, quality, mode and
		/// artifact therefore reproduce the same bonuses. Artifacts that cannot provide rare
		/// bonuses are left untouched.
		/// </summary>
		public void IncreaseWithRandomRareBonus(TArtifact artifact, EArtifactInstanceQuality quality,
            int randomSeed, bool isArcadeMode)
		{
			if (!artifact.CanProvideRareBonus())
				return;
            
			Random rand = new Random(randomSeed);
			int totalBonus = 0;

			// Common and Legendary match no case and leave totalBonus at 0, so nothing below adds
			// points.
			switch (quality)
			{
				case EArtifactInstanceQuality.Epic:
					// Epic rolls 30..44, Rare 17..22, Uncommon 6..10 total points.
					totalBonus = 30 + rand.Next(15);
					break;
				case EArtifactInstanceQuality.Rare:
					totalBonus = 17 + rand.Next(6);
					break;
				case EArtifactInstanceQuality.Uncommon:
					totalBonus = 6 + rand.Next(5);
					break;
			}

			if (isArcadeMode)
			{
				if (totalBonus > 0)
				{
					// The first portion is two thirds of the total using integer division, raised
					// to at least 1. The second portion is two thirds of what remains, and the
					// third is the rest. Example: a total of 30 splits into 20, then 6 from the
					// remaining 10, then 4.
					int tmpBonus = totalBonus * 2 / 3;
					if (tmpBonus == 0) tmpBonus++;

					totalBonus = totalBonus - tmpBonus;
					// The category is drawn even when ApplyRaretyOnExistingBonus replaces it.
					// Because the draw always happens, the later draws from the same seed do not
					// depend on the override.
					int category = rand.Next(4);

					// The first portion goes to the category with the highest base bonus at
					// echelon 0, checked in the order agility, damage, luck, wisdom. Because the
					// comparison is strict, the earlier category wins ties. Example: agility 0,
					// damage 5, luck 5, wisdom 0 picks damage (1).
					if (artifact.ApplyRaretyOnExistingBonus())
					{
						int maxValue = -10000;

						if (artifact.GetBonusAgility(0) > maxValue)
						{
							maxValue = artifact.GetBonusAgility(0);
							category = 0;
						}

						if (artifact.GetBonusDamage(0) > maxValue)
						{
							maxValue = artifact.GetBonusDamage(0);
							category = 1;
						}

						if (artifact.GetBonusLuck(0) > maxValue)
						{
							maxValue = artifact.GetBonusLuck(0);
							category = 2;
						}

						if (artifact.GetBonusWisdom(0) > maxValue)
						{
							maxValue = artifact.GetBonusWisdom(0);
							category = 3;
						}
					}

					// Arcade categories: 0 agility, 1 damage, 2 luck, 3 wisdom.
					AddPointInRandomCategoryArcade(category, tmpBonus);

					if (totalBonus > 0)
					{
						tmpBonus = totalBonus * 2 / 3;
						if (tmpBonus == 0) tmpBonus++;

						totalBonus = totalBonus - tmpBonus;
						category = rand.Next(4);
						AddPointInRandomCategoryArcade(category, tmpBonus);

						if (totalBonus > 0)
						{
							category = rand.Next(4);
							AddPointInRandomCategoryArcade(category, totalBonus);
						}
					}
				}
			}
			else
			{
				// Outside arcade mode the same three-portion split is used, over three categories:
				// agility, intelligence and strength.
				if (totalBonus > 0)
				{
					int tmpBonus = totalBonus * 2 / 3;
					if (tmpBonus == 0) tmpBonus++;

					totalBonus = totalBonus - tmpBonus;
					int category = rand.Next(3);
					AddPointInRandomCategoryNotArcade(category, tmpBonus);

					if (totalBonus > 0)
					{
						tmpBonus = totalBonus * 2 / 3;
						if (tmpBonus == 0) tmpBonus++;

						totalBonus = totalBonus - tmpBonus;
						category = rand.Next(3);
						AddPointInRandomCategoryNotArcade(category, tmpBonus);

						if (totalBonus > 0)
						{
							category = rand.Next(3);
							AddPointInRandomCategoryNotArcade(category, totalBonus);
						}
					}
				}
			}
		}

        /// <summary>
        /// Adds 7 single points per echelon, each to a random category; this is the 7 × Echelon
        /// that Quality subtracts. Example: echelon 3 adds 21 points. When CanProvideRareBonus is
        /// false the method returns before Echelon is assigned, so the copy keeps its previous
        /// echelon.
        /// </summary>
        public void IncreaseWithEchelon(TArtifact artifact, int echelon, int randomSeed, bool isArcadeMode)
        {
            if (!artifact.CanProvideRareBonus())
                return;

            Echelon = echelon;
            // A fresh generator from the seed, so the same seed gives the same spread of points.
            Random rand = new Random(randomSeed);

            if (isArcadeMode)
            {
                for (int i = 0; i < (echelon * 7); i++)
                {
                    int category = rand.Next(4);
                    AddPointInRandomCategoryArcade(category, 1);
                }

                return;
            }

            for (int i = 0; i < (echelon * 7); i++)
            {
                int category = rand.Next(3);
                AddPointInRandomCategoryNotArcade(category, 1);
            }
        }

        /// <summary>
        /// Category values outside 0..2 change nothing; rand.Next(3) yields only 0..2.
        /// </summary>
        private void AddPointInRandomCategoryNotArcade(int category, int nb)
        {
            switch (category)
            {
                case 0: BonusAgility += nb; break;
                case 1: BonusIntelligence += nb; break;
                case 2: BonusStrength += nb; break;
            }
        }

        /// <summary>
        /// Category values outside 0..3 change nothing; rand.Next(4) yields only 0..3.
        /// </summary>
        private void AddPointInRandomCategoryArcade(int category, int nb)
        {
            switch (category)
            {
                case 0: BonusAgility += nb; break;
                case 1: BonusDamage += nb; break;
                case 2: BonusLuck += nb; break;
                case 3: BonusWisdom += nb; break;
            }
        }
    }

	/// <summary>
	/// Artifact ids that code refers to by name, grouped as typeless specials and flasks.
	/// </summary>
	public class TArtifactConst
	{
		/* Special Typeless Artifact */
		public static readonly int GOLD = 1;
		public static readonly int MORE_BAG_SLOT = -1;
		public static readonly int SPECIAL_OFFER_RESET = -2; // Reset timer for special offer cross-promotion
		public static readonly int CREDIT = -3;
		public static readonly int SKILL_RESET = -4;
		public static readonly int CASINO = -5;

		// Potion
		public static readonly int LIFE_FLASK = 50;
		public static readonly int MANA_FLASK = 51;

	    public static readonly int DAMAGE_FLASK = 75;
	    public static readonly int ARMOR_FLASK = 76;

	    public static readonly int LOTTERY = -6;
	}

    /// <summary>
    /// ODX record holding an artifact type's id, name and class name.
    /// </summary>
    public class TArtifactType : TSuper
    {
        [ODX]
        public int Id;

        [ODX]
        public string Name;

        [ODX]
        public string ClassName;
    }
}
