/*
 * Abstract base for equipment layouts that share five gem slots, a boot slot and a glove slot on
 * top of the TEquipment bag. Weapons, armor and helmet are left to subclasses. UnlockedSlots opens
 * the three extra gem slots and sets the diamond price of the next one. TEquipmentOneWeapon
 * handles its own slots, then calls the short RetrieveAllArtifact overload and the protected _IFP
 * removers for the shared ones.
 */
using Common.Generic;
using Common.Unit;

namespace Common.Avatar
{
	public abstract class TEquipmentCampaign2 : TEquipment
	{
		[Common.ODX.ODX]
		public TArtifactInstance CurrentNeckGemArtifactInstance;
		[Common.ODX.ODX]
		public TArtifactInstance CurrentLeftGemArtifactInstance;
		[Common.ODX.ODX]
		public TArtifactInstance CurrentRightGemArtifactInstance;
		[Common.ODX.ODX]
		public TArtifactInstance CurrentLeftGem2ArtifactInstance;
		[Common.ODX.ODX]
		public TArtifactInstance CurrentRightGem2ArtifactInstance;
		[Common.ODX.ODX]
		public TArtifactInstance CurrentBootArtifactInstance;
		[Common.ODX.ODX]
		public TArtifactInstance CurrentGloveArtifactInstance;
		/// <summary>
		/// Counts extra gem slots opened beyond neck and left gem. 1 opens right gem, 2 adds left
		/// gem 2, and 3 adds right gem 2; values above 3 open nothing more.
		/// </summary>
		[Common.ODX.ODX]
		public int UnlockedSlots;


		public TEquipmentCampaign2()
		{
		}

		/// <summary>
		/// Price grows linearly with the slots already opened: 0 unlocked costs 10, 1 costs 20, 2
		/// costs 30.
		/// </summary>
		public override int PriceMoreGemSlotDiamond()
		{
			return 10 * (1 + UnlockedSlots);
		}

		/// <summary>
		/// Sealed so every derived layout shares these bag values, 3 and 1.
		/// </summary>
		protected sealed override int InitialSizeOfBag
		{
			get
			{
				return 3;
			}
		}

		protected sealed override int DeltaSizeOfBag
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Lists gems in slot order, then boot, glove and bag, skipping null slots. Gem slots are
		/// listed without checking UnlockedSlots, so a gem already placed stays listed whatever
		/// UnlockedSlots holds.
		/// </summary>
		public void RetrieveAllArtifact(bool gems, bool boot, bool glove, bool bag, ref TListStruct20<TArtifactInstance> listToFill)
		{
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
				if (CurrentLeftGem2ArtifactInstance != null)
				{
					listToFill.Add(CurrentLeftGem2ArtifactInstance);
				}
				if (CurrentRightGem2ArtifactInstance != null)
				{
					listToFill.Add(CurrentRightGem2ArtifactInstance);
				}
			}
			if (boot && CurrentBootArtifactInstance != null)
			{
				listToFill.Add(CurrentBootArtifactInstance);
			}
			if (glove && CurrentGloveArtifactInstance != null)
			{
				listToFill.Add(CurrentGloveArtifactInstance);
			}
			if (bag)
			{
				RetrieveAllArtifactFromBag(ref listToFill);
			}
		}

		/// <summary>
		/// Neck and left gem are always open; each further slot needs UnlockedSlots at its
		/// threshold. For example, with UnlockedSlots 1 and neck, left and right filled, the gem
		/// goes to the bag even though left gem 2 is empty.
		/// </summary>
		public sealed override void AddGem(TArtifactInstance artifactInstance)
		{
			if (CurrentNeckGemArtifactInstance == null)
			{
				CurrentNeckGemArtifactInstance = artifactInstance;
			}
			else if (CurrentLeftGemArtifactInstance == null)
			{
				CurrentLeftGemArtifactInstance = artifactInstance;
			}
			else if (UnlockedSlots >= 1 && CurrentRightGemArtifactInstance == null)
			{
				CurrentRightGemArtifactInstance = artifactInstance;
			}
			else if (UnlockedSlots >= 2 && CurrentLeftGem2ArtifactInstance == null)
			{
				CurrentLeftGem2ArtifactInstance = artifactInstance;
			}
			else if (UnlockedSlots >= 3 && CurrentRightGem2ArtifactInstance == null)
			{
				CurrentRightGem2ArtifactInstance = artifactInstance;
			}
			else
			{
				AddToBag(artifactInstance);
			}
		}

		/// <summary>
		/// The nested parentheses do not change the meaning. Since &amp;&amp; binds tighter than
		/// ||, this is true when any gem slot that AddGem could use is empty, matching AddGem's
		/// conditions.
		/// </summary>
		public sealed override bool CanAddGem(IGetArtifactById getArtifactById)
		{
			if (CurrentNeckGemArtifactInstance == null || CurrentLeftGemArtifactInstance == null || (UnlockedSlots >= 1 && CurrentRightGemArtifactInstance == null || (UnlockedSlots >= 2 && CurrentLeftGem2ArtifactInstance == null || UnlockedSlots >= 3 && CurrentRightGem2ArtifactInstance == null)))
			{
				return true;
			}
			return AvailableSizeOfBag(getArtifactById) > 0;
		}

		/// <summary>
		/// Boot and glove each have one slot and fall back to the bag when it is taken.
		/// </summary>
		public sealed override void AddBoot(TArtifactInstance artifactInstance)
		{
			if (CurrentBootArtifactInstance == null)
			{
				CurrentBootArtifactInstance = artifactInstance;
			}
			else
			{
				AddToBag(artifactInstance);
			}
		}

		public sealed override bool CanAddBoot(IGetArtifactById getArtifactById)
		{
			if (CurrentBootArtifactInstance == null)
			{
				return true;
			}
			return AvailableSizeOfBag(getArtifactById) > 0;
		}

		public sealed override void AddGlove(TArtifactInstance artifactInstance)
		{
			if (CurrentGloveArtifactInstance == null)
			{
				CurrentGloveArtifactInstance = artifactInstance;
			}
			else
			{
				AddToBag(artifactInstance);
			}
		}

		public sealed override bool CanAddGlove(IGetArtifactById getArtifactById)
		{
			if (CurrentGloveArtifactInstance == null)
			{
				return true;
			}
			return AvailableSizeOfBag(getArtifactById) > 0;
		}

		/// <summary>
		/// This layout has no usable item outside the bag, so the id is always 0 and the removal
		/// does nothing.
		/// </summary>
		public sealed override int IdUsableArtifactNotInBagOrZero
		{
			get
			{
				return 0;
			}
		}

		public sealed override void RemoveUsableArtifactNotInBag()
		{
		}

		/// <summary>
		/// Clears the first gem, boot or glove slot whose instance IsEqual to artifactInstance, and
		/// does nothing when none match. TEquipmentOneWeapon calls it after checking the bag and
		/// its own slots.
		/// </summary>
		protected void RemoveArtifact_IFP(TArtifactInstance artifactInstance)
		{
			if (artifactInstance.IsEqual(CurrentNeckGemArtifactInstance))
			{
				CurrentNeckGemArtifactInstance = null;
			}
			else if (artifactInstance.IsEqual(CurrentLeftGemArtifactInstance))
			{
				CurrentLeftGemArtifactInstance = null;
			}
			else if (artifactInstance.IsEqual(CurrentRightGemArtifactInstance))
			{
				CurrentRightGemArtifactInstance = null;
			}
			else if (artifactInstance.IsEqual(CurrentLeftGem2ArtifactInstance))
			{
				CurrentLeftGem2ArtifactInstance = null;
			}
			else if (artifactInstance.IsEqual(CurrentRightGem2ArtifactInstance))
			{
				CurrentRightGem2ArtifactInstance = null;
			}
			else if (artifactInstance.IsEqual(CurrentBootArtifactInstance))
			{
				CurrentBootArtifactInstance = null;
			}
			else if (artifactInstance.IsEqual(CurrentGloveArtifactInstance))
			{
				CurrentGloveArtifactInstance = null;
			}
		}

		/// <summary>
		/// Same slot order as RemoveArtifact_IFP but matched by IdArtifact, so only the first slot
		/// holding that id is cleared.
		/// </summary>
		protected void RemoveArtifactNotPrecise_IFP(int artifactId)
		{
			if (CurrentNeckGemArtifactInstance != null && CurrentNeckGemArtifactInstance.IdArtifact == artifactId)
			{
				CurrentNeckGemArtifactInstance = null;
			}
			else if (CurrentLeftGemArtifactInstance != null && CurrentLeftGemArtifactInstance.IdArtifact == artifactId)
			{
				CurrentLeftGemArtifactInstance = null;
			}
			else if (CurrentRightGemArtifactInstance != null && CurrentRightGemArtifactInstance.IdArtifact == artifactId)
			{
				CurrentRightGemArtifactInstance = null;
			}
			else if (CurrentLeftGem2ArtifactInstance != null && CurrentLeftGem2ArtifactInstance.IdArtifact == artifactId)
			{
				CurrentLeftGem2ArtifactInstance = null;
			}
			else if (CurrentRightGem2ArtifactInstance != null && CurrentRightGem2ArtifactInstance.IdArtifact == artifactId)
			{
				CurrentRightGem2ArtifactInstance = null;
			}
			else if (CurrentBootArtifactInstance != null && CurrentBootArtifactInstance.IdArtifact == artifactId)
			{
				CurrentBootArtifactInstance = null;
			}
			else if (CurrentGloveArtifactInstance != null && CurrentGloveArtifactInstance.IdArtifact == artifactId)
			{
				CurrentGloveArtifactInstance = null;
			}
		}
	}
}
