/*
 * Models an equipment layout with slots for a one-hand weapon, a left-hand item, two alternative
 * two-hand weapons, armor, a helmet and three gems, on top of the bag inherited from TEquipment.
 * WeaponMode decides which weapon slots count as held. CurrentWeapon, CurrentLeftHand and
 * RetrieveAllArtifact read it, but the Add methods fill slots without looking at it. Each Add
 * method fills the first empty matching slot and otherwise calls AddToBag. Its CanAdd partner
 * checks the same slots before asking AvailableSizeOfBag, so the two must change together. Both
 * CloneAndRemove methods edit a clone, trying the bag before any equipped slot.
 */
using Common.Unit;
using Common.Generic;

namespace Common.Avatar
{
    public class TEquipmentBasic : TEquipment
    {
        /// <summary>
        /// 0 means the one-hand and left-hand slots are in use, and 1 means two-hand slot 1.
        /// CurrentWeapon treats every other value as two-hand slot 2. RetrieveAllArtifact counts
        /// slot 2 as held only when the value is exactly 2.
        /// </summary>
        [Common.ODX.ODX]
        public int WeaponMode;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentWeaponArtifactInstance;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentLeftHandArtifactInstance;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentTwoHandWeapon1ArtifactInstance;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentTwoHandWeapon2ArtifactInstance;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentArmorArtifactInstance;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentHelmetArtifactInstance;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentNeckGemArtifactInstance;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentLeftGemArtifactInstance;
        [Common.ODX.ODX]
        public TArtifactInstance CurrentRightGemArtifactInstance;

        public TEquipmentBasic()
        {
        }

		/// <summary>
		/// Bag sizing for this layout, supplied through the base TEquipment overrides;
		/// TEquipmentCampaign2 uses 3 and 1 instead.
		/// </summary>
		protected override int InitialSizeOfBag
		{
			get
			{
				return 12;
			}
		}

		protected override int DeltaSizeOfBag
		{
			get
			{
				return 6;
			}
		}

		/// <summary>
		/// Picks the slot by WeaponMode, looks up its TArtifact by IdArtifact, then asks that
		/// artifact for its weapon at the instance's Echelon. An empty selected slot yields null.
		/// For example, WeaponMode 1 with only CurrentWeaponArtifactInstance filled returns null,
		/// because the one-hand slot is not consulted in that mode.
		/// </summary>
		public override TWeapon CurrentWeapon(IGetArtifactById getArtifactById)
		{
			TArtifact artifact = null;
			int echelon = 0;
			if (WeaponMode == 0)
			{
				if (CurrentWeaponArtifactInstance != null)
				{
					artifact = getArtifactById.GetArtifact(CurrentWeaponArtifactInstance.IdArtifact);
					echelon = CurrentWeaponArtifactInstance.Echelon;
				}
			}
			else if (WeaponMode == 1)
			{
				if (CurrentTwoHandWeapon1ArtifactInstance != null)
				{
					artifact = getArtifactById.GetArtifact(CurrentTwoHandWeapon1ArtifactInstance.IdArtifact);
					echelon = CurrentTwoHandWeapon1ArtifactInstance.Echelon;
				}
			}
			else
			{
				if (CurrentTwoHandWeapon2ArtifactInstance != null)
				{
					artifact = getArtifactById.GetArtifact(CurrentTwoHandWeapon2ArtifactInstance.IdArtifact);
					echelon = CurrentTwoHandWeapon2ArtifactInstance.Echelon;
				}
			}
			if (artifact != null)
			{
				return artifact.GetWeaponOrNull(echelon);
			}
			return null;
		}

		/// <summary>
		/// The left hand counts only in WeaponMode 0. In any other mode null is returned even when
		/// CurrentLeftHandArtifactInstance is filled.
		/// </summary>
		public override TArtifact CurrentLeftHand(IGetArtifactById getArtifactById)
		{
			TArtifact artifact = null;
			if (WeaponMode == 0)
			{
				if (CurrentLeftHandArtifactInstance != null)
				{
					artifact = getArtifactById.GetArtifact(CurrentLeftHandArtifactInstance.IdArtifact);
				}
			}
			return artifact;
		}

		/// <summary>
		/// Appends to listToFill in a fixed order: held weapons, helmet, armor, stowed weapons,
		/// gems, then bag contents. handledWeapons and notHandledWeapons split the four weapon
		/// slots by WeaponMode, so with both flags set each filled weapon slot is added once. For
		/// example, in mode 1 two-hand slot 1 falls under handledWeapons, while the one-hand,
		/// left-hand and two-hand slot 2 fall under notHandledWeapons. boot and glove are not read.
		/// </summary>
		public override void RetrieveAllArtifact(bool handledWeapons, bool armor, bool helmet, bool notHandledWeapons, bool gems, bool boot, bool glove, bool bag, ref TListStruct20<TArtifactInstance> listToFill)
		{
			if (handledWeapons && WeaponMode == 0 && CurrentWeaponArtifactInstance != null)
			{
				listToFill.Add(CurrentWeaponArtifactInstance);
			}
			if (handledWeapons && WeaponMode == 0 && CurrentLeftHandArtifactInstance != null)
			{
				listToFill.Add(CurrentLeftHandArtifactInstance);
			}
			if (handledWeapons && WeaponMode == 1 && CurrentTwoHandWeapon1ArtifactInstance != null)
			{
				listToFill.Add(CurrentTwoHandWeapon1ArtifactInstance);
			}
			if (handledWeapons && WeaponMode == 2 && CurrentTwoHandWeapon2ArtifactInstance != null)
			{
				listToFill.Add(CurrentTwoHandWeapon2ArtifactInstance);
			}
			if (helmet && CurrentHelmetArtifactInstance != null)
			{
				listToFill.Add(CurrentHelmetArtifactInstance);
			}
			if (armor && CurrentArmorArtifactInstance != null)
			{
				listToFill.Add(CurrentArmorArtifactInstance);
			}
			if (notHandledWeapons)
			{
				if (WeaponMode != 0 && CurrentWeaponArtifactInstance != null)
				{
					listToFill.Add(CurrentWeaponArtifactInstance);
				}
				if (WeaponMode != 0 && CurrentLeftHandArtifactInstance != null)
				{
					listToFill.Add(CurrentLeftHandArtifactInstance);
				}
				if (WeaponMode != 1 && CurrentTwoHandWeapon1ArtifactInstance != null)
				{
					listToFill.Add(CurrentTwoHandWeapon1ArtifactInstance);
				}
				if (WeaponMode != 2 && CurrentTwoHandWeapon2ArtifactInstance != null)
				{
					listToFill.Add(CurrentTwoHandWeapon2ArtifactInstance);
				}
			}
			if (gems)
			{
				if (CurrentNeckGemArtifactInstance != null)
				{
					listToFill.Add(CurrentNeckGemArtifactInstance);
				}
				if (CurrentLeftGemArtifactInstance != null)
				{
					listToFill.Add(CurrentLeftGemArtifactInstance);
				}
				if (CurrentRightGemArtifactInstance != null)
				{
					listToFill.Add(CurrentRightGemArtifactInstance);
				}
			}
			if (bag)
			{
				RetrieveAllArtifactFromBag(ref listToFill);
			}
		}

		/// <summary>
		/// Leaves this instance untouched and returns a modified clone. The bag is tried first with
		/// the requested quantity. Only when RemoveGoldOrArtifactFromBag_IFP returns false is an
		/// equipped slot cleared, and quantity then plays no part. Slots are checked in this order:
		/// weapon, left hand, armor, helmet, two-hand 1, two-hand 2, neck, left gem, right gem.
		/// Only the first IsEqual match is set to null. With no match the clone comes back
		/// unchanged.
		/// </summary>
		public override TEquipment CloneAndRemoveArtifact(TArtifactInstance artifactInstance, int quantity)
		{
			TEquipmentBasic tEquipmentBasic = Common.ODX.TODX.GetSingleton().Clone<TEquipmentBasic>(this);
			if (!tEquipmentBasic.RemoveGoldOrArtifactFromBag_IFP(artifactInstance, quantity))
			{
				if (artifactInstance.IsEqual(tEquipmentBasic.CurrentWeaponArtifactInstance))
				{
					tEquipmentBasic.CurrentWeaponArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentBasic.CurrentLeftHandArtifactInstance))
				{
					tEquipmentBasic.CurrentLeftHandArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentBasic.CurrentArmorArtifactInstance))
				{
					tEquipmentBasic.CurrentArmorArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentBasic.CurrentHelmetArtifactInstance))
				{
					tEquipmentBasic.CurrentHelmetArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentBasic.CurrentTwoHandWeapon1ArtifactInstance))
				{
					tEquipmentBasic.CurrentTwoHandWeapon1ArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentBasic.CurrentTwoHandWeapon2ArtifactInstance))
				{
					tEquipmentBasic.CurrentTwoHandWeapon2ArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentBasic.CurrentNeckGemArtifactInstance))
				{
					tEquipmentBasic.CurrentNeckGemArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentBasic.CurrentLeftGemArtifactInstance))
				{
					tEquipmentBasic.CurrentLeftGemArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentBasic.CurrentRightGemArtifactInstance))
				{
					tEquipmentBasic.CurrentRightGemArtifactInstance = null;
				}
			}
			return tEquipmentBasic;
		}

		/// <summary>
		/// Same flow as CloneAndRemoveArtifact, but it matches on IdArtifact alone, so any instance
		/// of that artifact qualifies. For example, if the bag removal returns false and id 5 sits
		/// in both the weapon and armor slots, only the weapon slot is cleared. Each slot is
		/// null-checked before its id is read.
		/// </summary>
		public override TEquipment CloneAndRemoveArtifact_NotPrecise(int artifactId, int quantity)
		{
			TEquipmentBasic tEquipmentBasic = Common.ODX.TODX.GetSingleton().Clone<TEquipmentBasic>(this);
			if (!tEquipmentBasic.RemoveGoldOrArtifactFromBag_IFP(artifactId, quantity))
			{
				if (tEquipmentBasic.CurrentWeaponArtifactInstance != null && tEquipmentBasic.CurrentWeaponArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentWeaponArtifactInstance = null;
				}
				else if (tEquipmentBasic.CurrentLeftHandArtifactInstance != null && tEquipmentBasic.CurrentLeftHandArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentLeftHandArtifactInstance = null;
				}
				else if (tEquipmentBasic.CurrentArmorArtifactInstance != null && tEquipmentBasic.CurrentArmorArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentArmorArtifactInstance = null;
				}
				else if (tEquipmentBasic.CurrentHelmetArtifactInstance != null && tEquipmentBasic.CurrentHelmetArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentHelmetArtifactInstance = null;
				}
				else if (tEquipmentBasic.CurrentTwoHandWeapon1ArtifactInstance != null && tEquipmentBasic.CurrentTwoHandWeapon1ArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentTwoHandWeapon1ArtifactInstance = null;
				}
				else if (tEquipmentBasic.CurrentTwoHandWeapon2ArtifactInstance != null && tEquipmentBasic.CurrentTwoHandWeapon2ArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentTwoHandWeapon2ArtifactInstance = null;
				}
				else if (tEquipmentBasic.CurrentNeckGemArtifactInstance != null && tEquipmentBasic.CurrentNeckGemArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentNeckGemArtifactInstance = null;
				}
				else if (tEquipmentBasic.CurrentLeftGemArtifactInstance != null && tEquipmentBasic.CurrentLeftGemArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentLeftGemArtifactInstance = null;
				}
				else if (tEquipmentBasic.CurrentRightGemArtifactInstance != null && tEquipmentBasic.CurrentRightGemArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentBasic.CurrentRightGemArtifactInstance = null;
				}
			}
			return tEquipmentBasic;
		}

		/// <summary>
		/// Takes the mode as an argument instead of reading WeaponMode, so it can answer for a mode
		/// other than the current one. Mode 0 is satisfied by either one-hand slot, 1 by two-hand
		/// slot 1, and any other value by two-hand slot 2.
		/// </summary>
		public bool HasWeapon(int weaponMode)
		{
			if (weaponMode == 0)
			{
				return CurrentLeftHandArtifactInstance != null || CurrentWeaponArtifactInstance != null;
			}
			if (weaponMode == 1)
			{
				return CurrentTwoHandWeapon1ArtifactInstance != null;
			}
			return CurrentTwoHandWeapon2ArtifactInstance != null;
		}

		/// <summary>
		/// A second armor piece goes to the bag and does not displace the worn one.
		/// </summary>
		public override void AddArmor(TArtifactInstance artifactInstance)
		{
			if (CurrentArmorArtifactInstance == null)
			{
				CurrentArmorArtifactInstance = artifactInstance;
			}
			else
			{
				AddToBag(artifactInstance);
			}
		}

		/// <summary>
		/// Returns true when the slot is free or the bag has at least one free place;
		/// getArtifactById is needed only for the bag check.
		/// </summary>
		public override bool CanAddArmor(IGetArtifactById getArtifactById)
		{
			if (CurrentArmorArtifactInstance == null)
			{
				return true;
			}
			return AvailableSizeOfBag(getArtifactById) > 0;
		}

		/// <summary>
		/// Gems fill neck, then left, then right; a fourth gem goes to the bag. For example, with
		/// neck and right filled, the next gem lands in the left slot.
		/// </summary>
		public override void AddGem(TArtifactInstance artifactInstance)
		{
			if (CurrentNeckGemArtifactInstance == null)
			{
				CurrentNeckGemArtifactInstance = artifactInstance;
			}
			else if (CurrentLeftGemArtifactInstance == null)
			{
				CurrentLeftGemArtifactInstance = artifactInstance;
			}
			else if (CurrentRightGemArtifactInstance == null)
			{
				CurrentRightGemArtifactInstance = artifactInstance;
			}
			else
			{
				AddToBag(artifactInstance);
			}
		}

		/// <summary>
		/// Checks the same three slots as AddGem before falling back to the bag, so a true result
		/// means AddGem has a slot or bag place for the gem.
		/// </summary>
		public override bool CanAddGem(IGetArtifactById getArtifactById)
		{
			if (CurrentNeckGemArtifactInstance == null || CurrentLeftGemArtifactInstance == null || CurrentRightGemArtifactInstance == null)
			{
				return true;
			}
			return AvailableSizeOfBag(getArtifactById) > 0;
		}

		public override void AddHelmet(TArtifactInstance artifactInstance)
		{
			if (CurrentHelmetArtifactInstance == null)
			{
				CurrentHelmetArtifactInstance = artifactInstance;
			}
			else
			{
				AddToBag(artifactInstance);
			}
		}

		public override bool CanAddHelmet(IGetArtifactById getArtifactById)
		{
			if (CurrentHelmetArtifactInstance == null)
			{
				return true;
			}
			return AvailableSizeOfBag(getArtifactById) > 0;
		}

		/// <summary>
		/// Two-hand weapons fill two-hand slot 1, then slot 2. Others fill the one-hand slot, then
		/// the left-hand slot, so a second one-hand weapon lands in the left hand. artifact is not
		/// read, and WeaponMode is left unchanged, so a newly filled slot need not be the one held.
		/// </summary>
		public override void AddWeapon(TArtifact artifact, TArtifactInstance artifactInstance, bool isTwoHandWeapon)
		{
			if (isTwoHandWeapon)
			{
				if (CurrentTwoHandWeapon1ArtifactInstance == null)
				{
					CurrentTwoHandWeapon1ArtifactInstance = artifactInstance;
				}
				else if (CurrentTwoHandWeapon2ArtifactInstance == null)
				{
					CurrentTwoHandWeapon2ArtifactInstance = artifactInstance;
				}
				else
				{
					AddToBag(artifactInstance);
				}
			}
			else if (CurrentWeaponArtifactInstance == null)
			{
				CurrentWeaponArtifactInstance = artifactInstance;
			}
			else if (CurrentLeftHandArtifactInstance == null)
			{
				CurrentLeftHandArtifactInstance = artifactInstance;
			}
			else
			{
				AddToBag(artifactInstance);
			}
		}

		/// <summary>
		/// Mirrors AddWeapon's slot order for the given isTwoHandWeapon; artifact is not read.
		/// </summary>
		public override bool CanAddWeapon(TArtifact artifact, bool isTwoHandWeapon, IGetArtifactById getArtifactById)
		{
			if (isTwoHandWeapon)
			{
				if (CurrentTwoHandWeapon1ArtifactInstance == null || CurrentTwoHandWeapon2ArtifactInstance == null)
				{
					return true;
				}
				return AvailableSizeOfBag(getArtifactById) > 0;
			}
			if (CurrentWeaponArtifactInstance == null || CurrentLeftHandArtifactInstance == null)
			{
				return true;
			}
			return AvailableSizeOfBag(getArtifactById) > 0;
		}

		/// <summary>
		/// Reports the left-hand item whatever WeaponMode is, with 0 for an empty left hand.
		/// RemoveUsableArtifactNotInBag clears that same slot, so the two stay paired.
		/// </summary>
		public override int IdUsableArtifactNotInBagOrZero
		{
			get
			{
				if (CurrentLeftHandArtifactInstance != null)
				{
					return CurrentLeftHandArtifactInstance.IdArtifact;
				}
				return 0;
			}
		}

		public override void RemoveUsableArtifactNotInBag()
		{
			CurrentLeftHandArtifactInstance = null;
		}

		public override string SlotManagerClassName
		{
			get
			{
				return "TSlotManagerEquipmentBasic";
			}
		}

		/// <summary>
		/// There are no boot or glove slots here. AddBoot and AddGlove do nothing with the
		/// instance, not even bag it, and CanAddBoot and CanAddGlove always return false.
		/// </summary>
		public override void AddBoot(TArtifactInstance artifactInstance)
		{
		}

		public override bool CanAddBoot(IGetArtifactById getArtifactById)
		{
			return false;
		}

		public override void AddGlove(TArtifactInstance artifactInstance)
		{
		}

		public override bool CanAddGlove(IGetArtifactById getArtifactById)
		{
			return false;
		}
    }
}
