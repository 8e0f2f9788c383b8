/*
 * Lays out and edits the body slots of an avatar whose equipment holds one weapon plus boots,
 * gloves and gems. DrawAvatarBody places ten body slots with fixed ids (1 trunk, 2 helmet, 3
 * weapon, 4 neck gem, 5 to 8 gems, 9 boot, 10 glove) in a vertical or horizontal arrangement, and
 * reports where a plus button goes while gem slots are locked. CanArtifactBeAssignedToSlot uses
 * the same ids to decide which artifact fits where, and Move swaps artifacts between body slots
 * and the negative bag ids on a clone, then sets the clone on the avatar container. The equipment
 * has to be both a TEquipmentOneWeapon and a TEquipmentCampaign2, since the code casts it to each.
 */
using Common.Avatar;
using Common.World;
using Loader;
using Player.Avatar;
using InGameGUI;
using Message.Ressource;
using Common.ODX;

namespace SlotManager
{
    public class TSlotManagerEquipmentOneWeapon : TSlotManager
    {
        public TSlotManagerEquipmentOneWeapon()
            : base()
        {
        }

        protected override void DrawAvatarBody(Controls.TAvatarEquipmentViewer avatarEquipmentViewer, UnityEngine.Rect avatarRect, bool displayHint, bool isVertical,
            out bool isPlusEnabled, out UnityEngine.Rect rectPlusButton)
        {
            // The as cast yields null for other equipment types, and the first slot access then
            // throws; the casts to TEquipmentCampaign2 below throw InvalidCastException instead.
            TEquipmentOneWeapon equipment = avatarEquipmentViewer.AvatarContainer.Equipment as TEquipmentOneWeapon;
            isPlusEnabled = false;
            // Defaults for when every gem slot is open: no plus button, and the rect, unused then,
            // is the full window.
            rectPlusButton = THelperRect.FullWindow;
                        
            // Vertical arrangement, grouped by the second SubRect argument: helmet, trunk and boot
            // at 0, weapon and glove at 0.24, neck gem and left gem at 0.52, and the three
            // unlockable gems at 0.76.
            if (isVertical)
            {
                //Helmet
                DrawSlot(2, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.05f, 0, 0.3f, 0.24f)),
                    equipment.CurrentHelmetArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconHelmet, displayHint);

                //Trunk
                DrawSlot(1, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.35f, 0, 0.3f, 0.24f)),
                    equipment.CurrentArmorArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconArmor, displayHint);

                //Weapon
                DrawSlot(3, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.05f, 0.24f, 0.3f, 0.24f)),
                    equipment.CurrentWeaponArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconHand, displayHint);

                //Boot
                DrawSlot(9, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.65f, 0, 0.3f, 0.24f)),
                    ((TEquipmentCampaign2)equipment).CurrentBootArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconBoot, displayHint);

                //Glove
                DrawSlot(10, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.65f, 0.24f, 0.3f, 0.24f)),
                    ((TEquipmentCampaign2)equipment).CurrentGloveArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGlove, displayHint);

                //Neck gem
                DrawSlot(4, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.17f, 0.52f, 0.3f, 0.24f)),
                    ((TEquipmentCampaign2)equipment).CurrentNeckGemArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);

                //Gems
                DrawSlot(5, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.53f, 0.52f, 0.3f, 0.24f)),
                    ((TEquipmentCampaign2)equipment).CurrentLeftGemArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);

                // Locked gem slots are tested from the third down to the first, so each locked one
                // overwrites rectPlusButton and the last write is the lowest locked slot. With
                // UnlockedSlots = 1: slots 8 and 7 are locked, rectPlusButton goes to slot 8's
                // place and then slot 7's, slot 6 is drawn, so the button marks the next slot to
                // buy. With 0 it ends on slot 6's place.
                if (((TEquipmentCampaign2)equipment).UnlockedSlots >= 3)
                {
                    DrawSlot(8, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.69f, 0.76f, 0.3f, 0.24f)),
                        ((TEquipmentCampaign2)equipment).CurrentRightGem2ArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);
                }
                else
                {
                    isPlusEnabled = true;
                    rectPlusButton = THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.69f, 0.76f, 0.3f, 0.24f));
                }

                // Slots 6, 7 and 8 need 1, 2 and 3 unlocked slots; CanArtifactBeAssignedToSlot
                // applies the same thresholds.
                if (((TEquipmentCampaign2)equipment).UnlockedSlots >= 2)
                {
                    DrawSlot(7, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.36f, 0.76f, 0.3f, 0.24f)),
                        ((TEquipmentCampaign2)equipment).CurrentLeftGem2ArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);
                }
                else
                {
                    isPlusEnabled = true;
                    rectPlusButton = THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.36f, 0.76f, 0.3f, 0.24f));
                }

                if (((TEquipmentCampaign2)equipment).UnlockedSlots >= 1)
                {
                    DrawSlot(6, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.03f, 0.76f, 0.3f, 0.24f)),
                        ((TEquipmentCampaign2)equipment).CurrentRightGemArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);
                }
                else
                {
                    isPlusEnabled = true;
                    rectPlusButton = THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.03f, 0.76f, 0.3f, 0.24f));
                }
            }
            else
            {
                //Helmet
                DrawSlot(2, THelperRect.SquareCenter(THelperRect.GridRect(THelperRect.SubRect(avatarRect, 0f, 0 , 1f, 0.5f), 5, 1, 0.01f, 0, 0)),
                    equipment.CurrentHelmetArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconHelmet, displayHint);

                //Trunk
                DrawSlot(1, THelperRect.SquareCenter(THelperRect.GridRect(THelperRect.SubRect(avatarRect, 0f, 0, 1f, 0.5f), 5, 1, 0.01f, 1, 0)),
                    equipment.CurrentArmorArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconArmor, displayHint);

                //Weapon
                DrawSlot(3, THelperRect.SquareCenter(THelperRect.GridRect(THelperRect.SubRect(avatarRect, 0f, 0, 1f, 0.5f), 5, 1, 0.01f, 2, 0)),
                    equipment.CurrentWeaponArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconHand, displayHint);

                //Boot
                DrawSlot(9, THelperRect.SquareCenter(THelperRect.GridRect(THelperRect.SubRect(avatarRect, 0f, 0, 1f, 0.5f), 5, 1, 0.01f, 3, 0)),
                    ((TEquipmentCampaign2)equipment).CurrentBootArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconBoot, displayHint);

                //Glove
                DrawSlot(10, THelperRect.SquareCenter(THelperRect.GridRect(THelperRect.SubRect(avatarRect, 0f, 0, 1f, 0.5f), 5, 1, 0.01f, 4, 0)),
                    ((TEquipmentCampaign2)equipment).CurrentGloveArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGlove, displayHint);

                //Neck gem
                DrawSlot(4, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0f, 0.5f, 0.2f, 0.5f)),
                    ((TEquipmentCampaign2)equipment).CurrentNeckGemArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);

                //Gems
                DrawSlot(5, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.2f, 0.5f, 0.2f, 0.5f)),
                    ((TEquipmentCampaign2)equipment).CurrentLeftGemArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);

                // Horizontal arrangement: the first five slots share SubRect(avatarRect, 0, 0, 1,
                // 0.5) split as a 5 by 1 grid, in column order helmet, trunk, weapon, boot, glove;
                // the gems take 0.2-wide places of the other half, neck at 0, left gem at 0.2,
                // slots 6, 7 and 8 at 0.4, 0.6 and 0.8. Locked slots are tested from 8 down, as in
                // the vertical case and for the same reason.
                if (((TEquipmentCampaign2)equipment).UnlockedSlots >= 3)
                {
                    DrawSlot(8, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.8f, 0.5f, 0.2f, 0.5f)),
                        ((TEquipmentCampaign2)equipment).CurrentRightGem2ArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);
                }
                else
                {
                    isPlusEnabled = true;
                    rectPlusButton = THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.8f, 0.5f, 0.2f, 0.5f));
                }

                if (((TEquipmentCampaign2)equipment).UnlockedSlots >= 2)
                {
                    DrawSlot(7, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.6f, 0.5f, 0.2f, 0.5f)),
                        ((TEquipmentCampaign2)equipment).CurrentLeftGem2ArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);
                }
                else
                {
                    isPlusEnabled = true;
                    rectPlusButton = THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.6f, 0.5f, 0.2f, 0.5f));
                }

                if (((TEquipmentCampaign2)equipment).UnlockedSlots >= 1)
                {
                    DrawSlot(6, THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.4f, 0.5f, 0.2f, 0.5f)),
                        ((TEquipmentCampaign2)equipment).CurrentRightGemArtifactInstance, TConst.GetSingleton().Image.Unit.EquipmentIconGem, displayHint);
                }
                else
                {
                    isPlusEnabled = true;
                    rectPlusButton = THelperRect.SquareCenter(THelperRect.SubRect(avatarRect, 0.4f, 0.5f, 0.2f, 0.5f));
                }
            }
        }

        /// <summary>
        /// The as cast yields null for other equipment types, which throws only when slot 6, 7 or 8
        /// is checked.
        /// </summary>
        public override bool CanArtifactBeAssignedToSlot(TArtifact artifact, int slotId, TEquipment equipment)
        {
            var equipmentCampaign2 = equipment as TEquipmentCampaign2;
            // Artifacts that need no space are refused everywhere, bag included, which matches
            // DrawAvatarBag leaving them off screen.
            if (artifact.NoSpaceNeeded) 
            {
                return false;
            }

            //Weapon
            if (slotId == 3)
            {
                // Two-handed artifacts also fit the single weapon slot.
                return artifact.CanBeInRightHand() || artifact.CanBeOnTwoHand();
            }
            //Helmet
            if (slotId == 2)
            {
                return artifact.CanBeOnHead();
            }
            //Trunk
            if (slotId == 1)
            {
                return artifact.CanBeOnTrunk();
            }
            //Neck gem
            if (slotId == 4)
            {
                return artifact.CanBeOnGem();
            }
            if (slotId == 5)
            {
                return artifact.CanBeOnGem();
            }
            if (slotId == 6)
            {
                // A gem slot that is still locked rejects every artifact, with the same thresholds
                // DrawAvatarBody uses to show it.
                return artifact.CanBeOnGem() && equipmentCampaign2.UnlockedSlots >= 1;
            }
            if (slotId == 7)
            {
                return artifact.CanBeOnGem() && equipmentCampaign2.UnlockedSlots >= 2;
            }
            if (slotId == 8)
            {
                return artifact.CanBeOnGem() && equipmentCampaign2.UnlockedSlots >= 3;
            }
            //Boot
            if (slotId == 9)
            {
                return artifact.CanBeOnBoot();
            }
            //Glove
            if (slotId == 10)
            {
                return artifact.CanBeOnGlove();
            }
            
			// Every other id, the negative bag ids included, accepts any artifact that takes
			// space.
			return true;
        }

        /// <summary>
        /// Swaps srcArtifactInstance at srcSlotId with whatever is at destSlotId (null for an empty
        /// slot). Ids 1 to 10 are body slots and any other id is the bag; all work is done on a
        /// clone, and the container's equipment is replaced only at the end.
        /// </summary>
        public override void Move(TAvatarContainer avatarContainer, TArtifactInstance srcArtifactInstance,
            int srcSlotId, TArtifactInstance destArtifactInstanceOrNull, int destSlotId)
        {
            TArtifact artifactSrc = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(srcArtifactInstance.IdArtifact);

            TEquipmentOneWeapon newEquipment = avatarContainer.Equipment as TEquipmentOneWeapon;

            //Special case if the dest slot is not a social artifact
            if (destArtifactInstanceOrNull != null && destSlotId < 0)
            {
                //I just unwear the artifact in the slot
                newEquipment = newEquipment.CloneAndRemoveArtifact(destArtifactInstanceOrNull) as TEquipmentOneWeapon;
            }
            else
            {
                // When the destination is an occupied bag place, its artifact is first taken out
                // of the bag through CloneAndRemoveArtifact so it can go to the source slot;
                // otherwise a plain clone keeps the current equipment untouched.
                newEquipment = TODX.GetSingleton().Clone(newEquipment);
            }

            // First step: the source artifact goes to the destination. A body id overwrites that
            // slot, whose old occupant is expected as destArtifactInstanceOrNull so the second
            // switch can put it back; a bag id adds it to the bag.
            switch (destSlotId)
            {
                case 1:
                    newEquipment.CurrentArmorArtifactInstance = srcArtifactInstance;
                    break;
                case 2:
                    newEquipment.CurrentHelmetArtifactInstance = srcArtifactInstance;
                    break;
                case 3:
                    newEquipment.CurrentWeaponArtifactInstance = srcArtifactInstance;
                    break;
                case 4:
                    ((TEquipmentCampaign2)newEquipment).CurrentNeckGemArtifactInstance = srcArtifactInstance;
                    break;
                case 5:
                    ((TEquipmentCampaign2)newEquipment).CurrentLeftGemArtifactInstance = srcArtifactInstance;
                    break;
                case 6:
                    ((TEquipmentCampaign2)newEquipment).CurrentRightGemArtifactInstance = srcArtifactInstance;
                    break;
                case 7:
                    ((TEquipmentCampaign2)newEquipment).CurrentLeftGem2ArtifactInstance = srcArtifactInstance;
                    break;
                case 8:
                    ((TEquipmentCampaign2)newEquipment).CurrentRightGem2ArtifactInstance = srcArtifactInstance;
                    break;
                case 9:
                    ((TEquipmentCampaign2)newEquipment).CurrentBootArtifactInstance = srcArtifactInstance;
                    break;
                case 10:
                    ((TEquipmentCampaign2)newEquipment).CurrentGloveArtifactInstance = srcArtifactInstance;
                    break;
                default:
                    // Example: weapon W at slot 3 dropped on bag place -1 holding B: B is taken
                    // out of the bag before this switch, W is added here, and the second switch
                    // sets the weapon to B.
                    newEquipment.AddToBag(srcArtifactInstance);
                    break;
            }

            // Second step: the destination's former artifact, or null, goes to the source; for a
            // body id this means moving into an empty slot leaves the source slot empty.
            switch (srcSlotId)
            {
                case 1:
                    newEquipment.CurrentArmorArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 2:
                    newEquipment.CurrentHelmetArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 3:
                    newEquipment.CurrentWeaponArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 4:
                    ((TEquipmentCampaign2)newEquipment).CurrentNeckGemArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 5:
                    ((TEquipmentCampaign2)newEquipment).CurrentLeftGemArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 6:
                    ((TEquipmentCampaign2)newEquipment).CurrentRightGemArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 7:
                    ((TEquipmentCampaign2)newEquipment).CurrentLeftGem2ArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 8:
                    ((TEquipmentCampaign2)newEquipment).CurrentRightGem2ArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 9:
                    ((TEquipmentCampaign2)newEquipment).CurrentBootArtifactInstance = destArtifactInstanceOrNull;
                    break;
                case 10:
                    ((TEquipmentCampaign2)newEquipment).CurrentGloveArtifactInstance = destArtifactInstanceOrNull;
                    break;
                default:
                    // A bag source is removed from the bag on the clone returned by
                    // CloneAndRemoveArtifact, and the destination's old artifact, if any, takes
                    // its place in the bag. Example: helmet H at bag place -2 moved onto slot 2
                    // holding H0: the first switch sets the helmet to H, this branch removes H
                    // from the bag and adds H0, so the two swap.
                    newEquipment = newEquipment.CloneAndRemoveArtifact(srcArtifactInstance) as TEquipmentOneWeapon;

                    if (destArtifactInstanceOrNull != null)
                    {
                        newEquipment.AddToBag(destArtifactInstanceOrNull);
                    }
                    break;
            }

            //Change the avatar container in order to update itself
            avatarContainer.SetEquipment(newEquipment);
        }
    }
}
