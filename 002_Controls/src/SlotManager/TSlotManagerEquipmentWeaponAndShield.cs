/*
 * Lays out and edits the equipment slots of an avatar with weapon-and-shield equipment, as a
 * TSlotManager subclass. DrawAvatarBody places eleven numbered slots in a vertical or horizontal
 * layout. It also reports where a plus button goes when a gem slot is still locked.
 * CanArtifactBeAssignedToSlot checks an artifact against a slot id. Move applies a drag between
 * two slots or the bag to a cloned equipment object, then stores it with SetEquipment. All three
 * share one slot numbering (1 armor, 2 helmet, 3 weapon, 4 shield, 5 to 9 gems, 10 boot, 11
 * glove). They also share the rule that gem slots 7, 8 and 9 need UnlockedSlots of at least 1, 2
 * and 3.
 */
using InGameGUI;
using Message.Ressource;
using Common.Avatar;
using UnityEngine;
using Controls;
using Player.Avatar;

namespace SlotManager
{
	/// <summary>
	/// T slot manager equipment weapon and shield.
	/// </summary>
	public class TSlotManagerEquipmentWeaponAndShield : TSlotManager
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SlotManager.TSlotManagerEquipmentWeaponAndShield"/> class.
		/// </summary>
	public TSlotManagerEquipmentWeaponAndShield ()
		{

		}

		/// <summary>
		/// Draws the avatar body.
		/// </summary>
		/// <param name="avatarEquipmentViewer">Avatar equipment viewer.</param>
		/// <param name="avatarRect">Avatar rect.</param>
		/// <param name="displayHint">If set to <c>true</c> display hint.</param>
		/// <param name="isVertical">If set to <c>true</c> is vertical.</param>
		/// <param name="isPlusEnabled">If set to <c>true</c> is plus enabled.</param>
		/// <param name="rectPlusButton">Rect plus button.</param>
		protected override void DrawAvatarBody(TAvatarEquipmentViewer avatarEquipmentViewer, Rect avatarRect, bool displayHint, bool isVertical, out bool isPlusEnabled, out Rect rectPlusButton)
		{
			// The avatar's Equipment is read as TEquipmentWeaponAndShield, and every slot drawn
			// below takes its artifact instance from this object.
			TEquipmentWeaponAndShield equipment = avatarEquipmentViewer.AvatarContainer.Equipment as TEquipmentWeaponAndShield;
			// Out parameters must be set on every path, so the plus button starts disabled with a
			// full-window rect and only changes when a locked gem slot is found.
			isPlusEnabled = false;
			rectPlusButton = THelperRect.FullWindow;

			// The vertical layout uses three columns of cells 0.3 wide and 0.24 tall, given to
			// SubRect as fractions of avatarRect and squared by SquareCenter; equipment fills the
			// top two rows and gems the bottom two.
			if (isVertical) {
				// The first argument is the slot id and matches the ids tested in
				// CanArtifactBeAssignedToSlot and written in Move; the image argument is the
				// empty-slot icon for that kind of slot.
				this.DrawSlot (2, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.05f, 0.0f, 0.3f, 0.24f)), equipment.CurrentHelmetArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconHelmet, displayHint);
				this.DrawSlot (1, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.35f, 0.0f, 0.3f, 0.24f)), equipment.CurrentArmorArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconArmor, displayHint);
				this.DrawSlot (3, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.05f, 0.24f, 0.3f, 0.24f)), equipment.CurrentWeaponArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconHand, displayHint);
				this.DrawSlot (4, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.35f, 0.24f, 0.3f, 0.24f)), equipment.CurrentShieldArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconShield, displayHint);
				this.DrawSlot (10, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.65f, 0.0f, 0.3f, 0.24f)), equipment.CurrentBootArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconBoot, displayHint);
				this.DrawSlot (11, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.65f, 0.24f, 0.3f, 0.24f)), equipment.CurrentGloveArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGlove, displayHint);
				// Neck gem (5) and left gem (6) sit side by side at x 0.17 and 0.53 and are drawn
				// whatever UnlockedSlots is, unlike the three gated gems below.
				this.DrawSlot (5, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.17f, 0.52f, 0.3f, 0.24f)), equipment.CurrentNeckGemArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				this.DrawSlot (6, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.53f, 0.52f, 0.3f, 0.24f)), equipment.CurrentLeftGemArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				// Locked slots are tested from 9 down to 7, and each locked one overwrites
				// rectPlusButton, so the button lands on the lowest-numbered locked slot. With
				// UnlockedSlots 0 it ends on slot 7's cell, with 1 on slot 8's, and with 2 on slot
				// 9's; with 3 or more it stays disabled.
				if (equipment.UnlockedSlots >= 3) {
					this.DrawSlot (9, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.69f, 0.76f, 0.3f, 0.24f)), equipment.CurrentRightGem2ArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				} else {
					// A locked slot is not drawn; its cell is reported instead so the caller can
					// place the plus button there.
					isPlusEnabled = true;
					rectPlusButton = THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.69f, 0.76f, 0.3f, 0.24f));
				}
				if (equipment.UnlockedSlots >= 2) {
					this.DrawSlot (8, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.36f, 0.76f, 0.3f, 0.24f)), equipment.CurrentLeftGem2ArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				} else {
					isPlusEnabled = true;
					rectPlusButton = THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.36f, 0.76f, 0.3f, 0.24f));
				}
				if (equipment.UnlockedSlots >= 1) {
					this.DrawSlot (7, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.03f, 0.76f, 0.3f, 0.24f)), equipment.CurrentRightGemArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				} else {
					isPlusEnabled = true;
					rectPlusButton = THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.03f, 0.76f, 0.3f, 0.24f));
				}
			} else {
				// The horizontal layout splits the top half of avatarRect into six grid cells;
				// indexes 0 to 5 hold helmet, armor, weapon, shield, boot and glove.
				this.DrawSlot (2, THelperRect.SquareCenter (THelperRect.GridRect (THelperRect.SubRect (avatarRect, 0.0f, 0.0f, 1.0f, 0.5f), 6, 1, 0.01f, 0, 0)), equipment.CurrentHelmetArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconHelmet, displayHint);
				this.DrawSlot (1, THelperRect.SquareCenter (THelperRect.GridRect (THelperRect.SubRect (avatarRect, 0.0f, 0.0f, 1.0f, 0.5f), 6, 1, 0.01f, 1, 0)), equipment.CurrentArmorArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconArmor, displayHint);
				this.DrawSlot (3, THelperRect.SquareCenter (THelperRect.GridRect (THelperRect.SubRect (avatarRect, 0.0f, 0.0f, 1.0f, 0.5f), 6, 1, 0.01f, 2, 0)), equipment.CurrentWeaponArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconHand, displayHint);
				this.DrawSlot (4, THelperRect.SquareCenter (THelperRect.GridRect (THelperRect.SubRect (avatarRect, 0.0f, 0.0f, 1.0f, 0.5f), 6, 1, 0.01f, 3, 0)), equipment.CurrentShieldArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconShield, displayHint);
				this.DrawSlot (10, THelperRect.SquareCenter (THelperRect.GridRect (THelperRect.SubRect (avatarRect, 0.0f, 0.0f, 1.0f, 0.5f), 6, 1, 0.01f, 4, 0)), equipment.CurrentBootArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconBoot, displayHint);
				this.DrawSlot (11, THelperRect.SquareCenter (THelperRect.GridRect (THelperRect.SubRect (avatarRect, 0.0f, 0.0f, 1.0f, 0.5f), 6, 1, 0.01f, 5, 0)), equipment.CurrentGloveArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGlove, displayHint);
				// The bottom half is cut into five cells 0.2 wide: neck gem at 0.0, left gem at
				// 0.2, then gated slots 7, 8 and 9 at 0.4, 0.6 and 0.8.
				this.DrawSlot (5, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.0f, 0.5f, 0.2f, 0.5f)), equipment.CurrentNeckGemArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				this.DrawSlot (6, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.2f, 0.5f, 0.2f, 0.5f)), equipment.CurrentLeftGemArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				// This uses the same descending check as the vertical layout, so the plus button
				// again ends on the lowest locked gem cell.
				if (equipment.UnlockedSlots >= 3) {
					this.DrawSlot (9, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.8f, 0.5f, 0.2f, 0.5f)), equipment.CurrentRightGem2ArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				} else {
					isPlusEnabled = true;
					rectPlusButton = THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.8f, 0.5f, 0.2f, 0.5f));
				}
				if (equipment.UnlockedSlots >= 2) {
					this.DrawSlot (8, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.6f, 0.5f, 0.2f, 0.5f)), equipment.CurrentLeftGem2ArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				} else {
					isPlusEnabled = true;
					rectPlusButton = THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.6f, 0.5f, 0.2f, 0.5f));
				}
				if (equipment.UnlockedSlots >= 1) {
					this.DrawSlot (7, THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.4f, 0.5f, 0.2f, 0.5f)), equipment.CurrentRightGemArtifactInstance, TConst.GetSingleton ().Image.Unit.EquipmentIconGem, displayHint);
				} else {
					isPlusEnabled = true;
					rectPlusButton = THelperRect.SquareCenter (THelperRect.SubRect (avatarRect, 0.4f, 0.5f, 0.2f, 0.5f));
				}
			}
		}

		/// <summary>
		/// Determines if artifact can be assigned to slot.
		/// </summary>
		/// <returns><c>true</c> if artifact can be assigned to slot; otherwise, <c>false</c>.</returns>
		/// <param name="artifact">Artifact.</param>
		/// <param name="slotId">Slot identifier.</param>
		/// <param name="equipment">Equipment.</param>
		public override bool CanArtifactBeAssignedToSlot(TArtifact artifact, int slotId, TEquipment equipment)
		{
			// Only the gated gem slots 7 to 9 read UnlockedSlots through this cast.
			TEquipmentCampaign2 equipmentCampaign2 = equipment as TEquipmentCampaign2;
			// Artifacts flagged NoSpaceNeeded are refused for every slot id, including ids that
			// would otherwise reach the final true.
			if (artifact.NoSpaceNeeded) {
				return false;
			}
			// Slot 3 accepts right-hand or two-hand artifacts, while slot 4 accepts only left-hand
			// ones.
			if (slotId == 3) {
				return (artifact.CanBeInRightHand () || artifact.CanBeOnTwoHand ());
			} else if (slotId == 4) {
				return (artifact.CanBeInLeftHand ());
			} else if (slotId == 2) {
				return (artifact.CanBeOnHead ());
			} else if (slotId == 1) {
				return (artifact.CanBeOnTrunk ());
			} else if (slotId == 5) {
				return (artifact.CanBeOnGem ());
			} else if (slotId == 6) {
				return (artifact.CanBeOnGem ());
			} else if (slotId == 7) {
				// Slots 7, 8 and 9 need a gem and UnlockedSlots of at least 1, 2 and 3, the same
				// thresholds DrawAvatarBody uses to hide them. For example, with UnlockedSlots 2 a
				// gem fits slot 8 but not slot 9.
				return (artifact.CanBeOnGem () && !(equipmentCampaign2.UnlockedSlots < 1));
			} else if (slotId == 8) {
				return (artifact.CanBeOnGem () && !(equipmentCampaign2.UnlockedSlots < 2));
			} else if (slotId == 9) {
				return (artifact.CanBeOnGem () && !(equipmentCampaign2.UnlockedSlots < 3));
			} else if (slotId == 10) {
				return (artifact.CanBeOnBoot ());
			} else if (slotId == 11) {
				return (artifact.CanBeOnGlove ());
			} else {
				// Any other id, such as a bag position, accepts the artifact.
				return true;
			}
		}

		/// <summary>
		/// Move the specified avatarContainer, srcArtifactInstance, srcSlotId, destArtifactInstanceOrNull and destSlotId.
		/// </summary>
		/// <param name="avatarContainer">Avatar container.</param>
		/// <param name="srcArtifactInstance">Source artifact instance.</param>
		/// <param name="srcSlotId">Source slot id.</param>
		/// <param name="destArtifactInstanceOrNull">Destination artifact instance or null.</param>
		/// <param name="destSlotId">Destination slot id.</param>
		public override void Move(TAvatarContainer avatarContainer, TArtifactInstance srcArtifactInstance, int srcSlotId, TArtifactInstance destArtifactInstanceOrNull, int destSlotId)
		{
			TArtifact artifact = Loader.TLoaderSingleton.GetSingleton ().RessourceLoader.GetArtifact (srcArtifactInstance.IdArtifact);
			TEquipmentWeaponAndShield equipment = avatarContainer.Equipment as TEquipmentWeaponAndShield;
			// A negative destSlotId that names an occupant means the drop target is not an
			// equipped slot, so the working copy is made with that occupant removed. Otherwise a
			// plain clone is taken, and every change below is made on this working object.
			if (destArtifactInstanceOrNull != null && destSlotId < 0) {
				equipment = equipment.CloneAndRemoveArtifact (destArtifactInstanceOrNull) as TEquipmentWeaponAndShield;
			} else {
				equipment = Common.ODX.TODX.GetSingleton ().Clone (equipment);
			}
			// The source instance is placed at the destination first; an id outside 1 to 11 sends
			// it to the bag instead.
			switch (destSlotId) {
			case 1:
				equipment.CurrentArmorArtifactInstance = srcArtifactInstance;
				break;
			case 2:
				equipment.CurrentHelmetArtifactInstance = srcArtifactInstance;
				break;
			case 3:
				equipment.CurrentWeaponArtifactInstance = srcArtifactInstance;
				break;
			case 4:
				equipment.CurrentShieldArtifactInstance = srcArtifactInstance;
				break;
			case 5:
				equipment.CurrentNeckGemArtifactInstance = srcArtifactInstance;
				break;
			case 6:
				equipment.CurrentLeftGemArtifactInstance = srcArtifactInstance;
				break;
			case 7:
				equipment.CurrentRightGemArtifactInstance = srcArtifactInstance;
				break;
			case 8:
				equipment.CurrentLeftGem2ArtifactInstance = srcArtifactInstance;
				break;
			case 9:
				equipment.CurrentRightGem2ArtifactInstance = srcArtifactInstance;
				break;
			case 10:
				equipment.CurrentBootArtifactInstance = srcArtifactInstance;
				break;
			case 11:
				equipment.CurrentGloveArtifactInstance = srcArtifactInstance;
				break;
			default:
				equipment.AddToBag (srcArtifactInstance);
				break;
			}
			// Next the source slot receives whatever was at the destination, and null empties it.
			// For example, moving a weapon from slot 3 onto slot 4 holding shield S puts the
			// weapon in slot 4 and S in slot 3.
			switch (srcSlotId) {
			case 1:
				equipment.CurrentArmorArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 2:
				equipment.CurrentHelmetArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 3:
				equipment.CurrentWeaponArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 4:
				equipment.CurrentShieldArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 5:
				equipment.CurrentNeckGemArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 6:
				equipment.CurrentLeftGemArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 7:
				equipment.CurrentRightGemArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 8:
				equipment.CurrentLeftGem2ArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 9:
				equipment.CurrentRightGem2ArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 10:
				equipment.CurrentBootArtifactInstance = destArtifactInstanceOrNull;
				break;
			case 11:
				equipment.CurrentGloveArtifactInstance = destArtifactInstanceOrNull;
				break;
			// When the source is not an equipped slot, the source instance is removed through
			// another clone, and a displaced destination occupant goes to the bag. For example,
			// dragging a bag gem onto neck slot 5 holding gem G equips the new gem and bags G.
			default:
				equipment = equipment.CloneAndRemoveArtifact (srcArtifactInstance) as TEquipmentWeaponAndShield;
				if (destArtifactInstanceOrNull != null) {
					equipment.AddToBag (destArtifactInstanceOrNull);
				}
				break;
			}
			// The finished object is stored on the container only at the end, so the container's
			// equipment is replaced in one step.
			avatarContainer.SetEquipment (equipment);
		}
	}
}
