/*
 * Keeps an avatar's gear in four single slots (weapon, shield, armor and helmet) on top of the
 * inherited bag. Each Add method fills an empty matching slot first and falls back to the bag. The
 * paired Can method answers the same question without changing anything, using free bag space once
 * the slot is taken. Removal works on an ODX clone so the original stays as it was: the bag is
 * tried first, then the four slots, then the inherited removal. RetrieveAllArtifact gathers slot
 * contents by category and passes the remaining categories to the base overload.
 */
using System;
using Common.Unit;
using Common.ODX;
using Common.Game;

namespace Common.Avatar
{
    public class TEquipmentWeaponAndShield : TEquipmentCampaign2
    {
        /// <summary>
        /// Each slot holds at most one instance, and null means empty; the Add and Can methods
        /// treat a null slot as free.
        /// </summary>
        [ODX]
        public TArtifactInstance CurrentWeaponArtifactInstance;

        [ODX]
        public TArtifactInstance CurrentShieldArtifactInstance;

        [ODX]
        public TArtifactInstance CurrentArmorArtifactInstance;

        [ODX]
        public TArtifactInstance CurrentHelmetArtifactInstance;

		/// <summary>
        /// pour ODX
        /// </summary>
		public TEquipmentWeaponAndShield()
		{
		}



        /// <summary>
        /// Looks up the artifact definition of the equipped instance and asks it for the weapon at
        /// that instance's echelon. The result is null when the slot is empty or when
        /// GetWeaponOrNull yields none.
        /// </summary>
        public override Common.Unit.TWeapon CurrentWeapon(IGetArtifactById getArtifactById)
        {
            TArtifact artifact = null;
            if (CurrentWeaponArtifactInstance != null)
            {
                artifact = getArtifactById.GetArtifact(CurrentWeaponArtifactInstance.IdArtifact);
                return artifact.GetWeaponOrNull(CurrentWeaponArtifactInstance.Echelon);
            }
            return null;
        }

        /// <summary>
        /// The left hand is reported as null here even when the shield slot is filled.
        /// </summary>
        public override Common.Avatar.TArtifact CurrentLeftHand(IGetArtifactById getArtifactById)
        {
            return null;
        }

        /// <summary>
        /// Appends to listToFill without clearing it, so entries already there remain. Slot order
        /// is weapon, shield, helmet, armor; gems, boot, glove and bag are then handed to the
        /// inherited overload.
        /// </summary>
        public override void RetrieveAllArtifact(bool handledWeapons, bool armor, bool helmet, bool notHandledWeapons, bool gems, bool boot, bool glove, bool bag, ref Generic.TListStruct20<TArtifactInstance> listToFill)
        {
            if (handledWeapons)
            {
                if (CurrentWeaponArtifactInstance != null)
                {
                    listToFill.Add(CurrentWeaponArtifactInstance);
                }
                if (CurrentShieldArtifactInstance != null)
                {
                    listToFill.Add(CurrentShieldArtifactInstance);
                }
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
        /// Bag removal, which takes the quantity, is tried first. Only if it reports failure is the
        /// instance matched against armor, helmet, weapon and shield in that order, and the first
        /// match is emptied whole; with no match the inherited RemoveArtifact_IFP is used.
        /// </summary>
        public override Common.Avatar.TEquipment CloneAndRemoveArtifact(Common.Avatar.TArtifactInstance artifactInstance, Int32 quantity)
        {
            TEquipmentWeaponAndShield newEquipment = TODX.GetSingleton().Clone<TEquipmentWeaponAndShield>(this);
            if (!newEquipment.RemoveGoldOrArtifactFromBag_IFP(artifactInstance, quantity))
            {
                if (artifactInstance.IsEqual(newEquipment.CurrentArmorArtifactInstance))
                {
                    newEquipment.CurrentArmorArtifactInstance = null;
                }
                else if (artifactInstance.IsEqual(newEquipment.CurrentHelmetArtifactInstance))
                {
                    newEquipment.CurrentHelmetArtifactInstance = null;
                }
                else if (artifactInstance.IsEqual(newEquipment.CurrentWeaponArtifactInstance))
                {
                    newEquipment.CurrentWeaponArtifactInstance = null;
                }
                else if (artifactInstance.IsEqual(newEquipment.CurrentShieldArtifactInstance))
                {
                    newEquipment.CurrentShieldArtifactInstance = null;
                }
                else
                {
                    newEquipment.RemoveArtifact_IFP(artifactInstance);
                }
            }
            return newEquipment;
        }

        /// <summary>
        /// Same order as CloneAndRemoveArtifact, but matches any instance of the artifact id. If
        /// weapon and shield both hold artifact 7, only the weapon slot is cleared. The null checks
        /// skip empty slots.
        /// </summary>
        public override Common.Avatar.TEquipment CloneAndRemoveArtifact_NotPrecise(Int32 artifactId, Int32 quantity)
        {
            TEquipmentWeaponAndShield newEquipment = TODX.GetSingleton().Clone<TEquipmentWeaponAndShield>(this);
            if (!newEquipment.RemoveGoldOrArtifactFromBag_IFP(artifactId, quantity))
            {
                if (newEquipment.CurrentArmorArtifactInstance != null && newEquipment.CurrentArmorArtifactInstance.IdArtifact == artifactId)
                {
                    newEquipment.CurrentArmorArtifactInstance = null;
                }
                else if (newEquipment.CurrentHelmetArtifactInstance != null && newEquipment.CurrentHelmetArtifactInstance.IdArtifact == artifactId)
                {
                    newEquipment.CurrentHelmetArtifactInstance = null;
                }
                else if (newEquipment.CurrentWeaponArtifactInstance != null && newEquipment.CurrentWeaponArtifactInstance.IdArtifact == artifactId)
                {
                    newEquipment.CurrentWeaponArtifactInstance = null;
                }
                else if (newEquipment.CurrentShieldArtifactInstance != null && newEquipment.CurrentShieldArtifactInstance.IdArtifact == artifactId)
                {
                    newEquipment.CurrentShieldArtifactInstance = null;
                }
                else
                {
                    newEquipment.RemoveArtifactNotPrecise_IFP(artifactId);
                }
            }
            return newEquipment;
        }

        /// <summary>
        /// True whenever the weapon slot holds an instance.
        /// </summary>
        public Boolean HasWeapon(Int32 weaponMode)
        {
            return (CurrentWeaponArtifactInstance != null);
        }

        /// <summary>
        /// A second armor goes to the bag rather than replacing the worn one.
        /// </summary>
        public override void AddArmor(Common.Avatar.TArtifactInstance artifactInstance)
        {
            if (CurrentArmorArtifactInstance == null)
            {
                this.CurrentArmorArtifactInstance = artifactInstance;
            }
            else
            {
                this.AddToBag(artifactInstance);
            }
        }

        /// <summary>
        /// Mirrors AddArmor: true for an empty slot, otherwise only when the bag has at least one
        /// free place.
        /// </summary>
        public override Boolean CanAddArmor(IGetArtifactById getArtifactById)
        {
            if (CurrentArmorArtifactInstance == null)
                return true;

            return (AvailableSizeOfBag(getArtifactById) > 0);
        }

        /// <summary>
        /// Same rule as AddArmor: fill the empty helmet slot, else bag.
        /// </summary>
        public override void AddHelmet(TArtifactInstance artifactInstance)
        {
            if (this.CurrentHelmetArtifactInstance == null)
            {
                this.CurrentHelmetArtifactInstance = artifactInstance;
            }
            else
            {
                this.AddToBag(artifactInstance);
            }
        }

        public override Boolean CanAddHelmet(IGetArtifactById getArtifactById)
        {
            if (CurrentHelmetArtifactInstance == null)
                return true;

            return AvailableSizeOfBag(getArtifactById) > 0;
        }

        /// <summary>
        /// The weapon slot is tried before the shield slot, each only when empty and allowed for
        /// that hand. An artifact allowed in both hands lands in the shield slot only if a weapon
        /// is already held; anything else goes to the bag.
        /// </summary>
        public override void AddWeapon(Common.Avatar.TArtifact artifact, TArtifactInstance artifactInstance, Boolean isTwoHandWeapon)
        {
            if (this.CurrentWeaponArtifactInstance == null && artifact.CanBeInRightHand())
            {
                this.CurrentWeaponArtifactInstance = artifactInstance;
            }
            else if (this.CurrentShieldArtifactInstance == null && artifact.CanBeInLeftHand())
            {
                this.CurrentShieldArtifactInstance = artifactInstance;
            }
            else
            {
                this.AddToBag(artifactInstance);
            }
        }

        /// <summary>
        /// Mirrors the placement order of AddWeapon without changing state, ending with the
        /// free-bag-space test.
        /// </summary>
        public override Boolean CanAddWeapon(TArtifact artifact, Boolean isTwoHandWeapon, IGetArtifactById getArtifactById)
        {
            if (this.CurrentWeaponArtifactInstance == null && artifact.CanBeInRightHand())
                return true;

            if (this.CurrentShieldArtifactInstance == null && artifact.CanBeInLeftHand())
                return true;

            return (AvailableSizeOfBag(getArtifactById) > 0);
        }

        public override string SlotManagerClassName { get { return "TSlotManagerEquipmentWeaponAndShield"; } }
    }
}
