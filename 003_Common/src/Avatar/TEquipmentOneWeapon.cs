/*
 * Adds one weapon slot, armor and a helmet to the gem, boot and glove slots of
 * TEquipmentCampaign2. Each public method handles these three slots itself and hands the rest to
 * the base. RetrieveAllArtifact ends with the base overload, and the clone-and-remove methods fall
 * back to the base _IFP removers. Only artifacts whose CanBeInRightHand holds are equipped as
 * weapons; other weapons go to the bag.
 */
using Common.Generic;
using Common.Unit;

namespace Common.Avatar
{
	public class TEquipmentOneWeapon : TEquipmentCampaign2
	{
		[Common.ODX.ODX]
		public TArtifactInstance CurrentWeaponArtifactInstance;
		[Common.ODX.ODX]
		public TArtifactInstance CurrentArmorArtifactInstance;
		[Common.ODX.ODX]
		public TArtifactInstance CurrentHelmetArtifactInstance;


		public TEquipmentOneWeapon()
		{
		}

		/// <summary>
		/// Looks up the weapon slot's artifact by id and asks for its weapon at the instance's
		/// Echelon; an empty slot yields null. There is no left-hand slot, so CurrentLeftHand
		/// always returns null.
		/// </summary>
		public override TWeapon CurrentWeapon(IGetArtifactById getArtifactById)
		{
			TArtifact artifact = null;
			if (CurrentWeaponArtifactInstance != null)
			{
				artifact = getArtifactById.GetArtifact(CurrentWeaponArtifactInstance.IdArtifact);
				return artifact.GetWeaponOrNull(CurrentWeaponArtifactInstance.Echelon);
			}
			return null;
		}

		public override TArtifact CurrentLeftHand(IGetArtifactById getArtifactById)
		{
			return null;
		}

		/// <summary>
		/// notHandledWeapons is not read, since the single weapon slot is always held. The order is
		/// weapon, helmet, armor, then gems, boot, glove and bag through the base overload.
		/// </summary>
		public override void RetrieveAllArtifact(bool handledWeapons, bool armor, bool helmet, bool notHandledWeapons, bool gems, bool boot, bool glove, bool bag, ref TListStruct20<TArtifactInstance> listToFill)
		{
			if (handledWeapons && CurrentWeaponArtifactInstance != null)
			{
				listToFill.Add(CurrentWeaponArtifactInstance);
			}
			if (helmet && CurrentHelmetArtifactInstance != null)
			{
				listToFill.Add(CurrentHelmetArtifactInstance);
			}
			if (armor && CurrentArmorArtifactInstance != null)
			{
				listToFill.Add(CurrentArmorArtifactInstance);
			}
			RetrieveAllArtifact(gems, boot, glove, bag, ref listToFill);
		}

		/// <summary>
		/// Works on a clone and tries the bag first. If that returns false, the first IsEqual match
		/// among armor, helmet and weapon is cleared. Only when none of those match does
		/// RemoveArtifact_IFP search the gem, boot and glove slots.
		/// </summary>
		public override TEquipment CloneAndRemoveArtifact(TArtifactInstance artifactInstance, int quantity)
		{
			TEquipmentOneWeapon tEquipmentOneWeapon = Common.ODX.TODX.GetSingleton().Clone<TEquipmentOneWeapon>(this);
			if (!tEquipmentOneWeapon.RemoveGoldOrArtifactFromBag_IFP(artifactInstance, quantity))
			{
				if (artifactInstance.IsEqual(tEquipmentOneWeapon.CurrentArmorArtifactInstance))
				{
					tEquipmentOneWeapon.CurrentArmorArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentOneWeapon.CurrentHelmetArtifactInstance))
				{
					tEquipmentOneWeapon.CurrentHelmetArtifactInstance = null;
				}
				else if (artifactInstance.IsEqual(tEquipmentOneWeapon.CurrentWeaponArtifactInstance))
				{
					tEquipmentOneWeapon.CurrentWeaponArtifactInstance = null;
				}
				else
				{
					tEquipmentOneWeapon.RemoveArtifact_IFP(artifactInstance);
				}
			}
			return tEquipmentOneWeapon;
		}

		/// <summary>
		/// Same flow matched by IdArtifact, using RemoveArtifactNotPrecise_IFP for the shared
		/// slots.
		/// </summary>
		public override TEquipment CloneAndRemoveArtifact_NotPrecise(int artifactId, int quantity)
		{
			TEquipmentOneWeapon tEquipmentOneWeapon = Common.ODX.TODX.GetSingleton().Clone<TEquipmentOneWeapon>(this);
			if (!tEquipmentOneWeapon.RemoveGoldOrArtifactFromBag_IFP(artifactId, quantity))
			{
				if (tEquipmentOneWeapon.CurrentArmorArtifactInstance != null && tEquipmentOneWeapon.CurrentArmorArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentOneWeapon.CurrentArmorArtifactInstance = null;
				}
				else if (tEquipmentOneWeapon.CurrentHelmetArtifactInstance != null && tEquipmentOneWeapon.CurrentHelmetArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentOneWeapon.CurrentHelmetArtifactInstance = null;
				}
				else if (tEquipmentOneWeapon.CurrentWeaponArtifactInstance != null && tEquipmentOneWeapon.CurrentWeaponArtifactInstance.IdArtifact == artifactId)
				{
					tEquipmentOneWeapon.CurrentWeaponArtifactInstance = null;
				}
				else
				{
					tEquipmentOneWeapon.RemoveArtifactNotPrecise_IFP(artifactId);
				}
			}
			return tEquipmentOneWeapon;
		}

		/// <summary>
		/// weaponMode is ignored: with one weapon slot the answer is simply whether it is filled.
		/// </summary>
		public bool HasWeapon(int weaponMode)
		{
			return CurrentWeaponArtifactInstance != null;
		}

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

		public override bool CanAddArmor(IGetArtifactById getArtifactById)
		{
			if (CurrentArmorArtifactInstance == null)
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
		/// isTwoHandWeapon is not read. The weapon is equipped only if the slot is empty and
		/// CanBeInRightHand holds; otherwise it is bagged. For example, an artifact refused by
		/// CanBeInRightHand goes to the bag even when the weapon slot is empty.
		/// </summary>
		public override void AddWeapon(TArtifact artifact, TArtifactInstance artifactInstance, bool isTwoHandWeapon)
		{
			if (CurrentWeaponArtifactInstance == null && artifact.CanBeInRightHand())
			{
				CurrentWeaponArtifactInstance = artifactInstance;
			}
			else
			{
				AddToBag(artifactInstance);
			}
		}

		/// <summary>
		/// Mirrors AddWeapon's test, so a weapon that cannot be held counts as addable only when
		/// the bag has room.
		/// </summary>
		public override bool CanAddWeapon(TArtifact artifact, bool isTwoHandWeapon, IGetArtifactById getArtifactById)
		{
			if (CurrentWeaponArtifactInstance == null && artifact.CanBeInRightHand())
			{
				return true;
			}
			return AvailableSizeOfBag(getArtifactById) > 0;
		}

		public override string SlotManagerClassName
		{
			get
			{
				return "TSlotManagerEquipmentOneWeapon";
			}
		}
	}
}
