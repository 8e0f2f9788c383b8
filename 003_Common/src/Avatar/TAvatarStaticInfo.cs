/*
 * Describes an avatar type as ODX-edited data: its unit types, out-of-game animations with their
 * scale and durations, and its inventory image. It also holds the default weapon and artifact
 * list, campaign, diamond price, and how the mana and damage characteristics are named and drawn.
 * Only ManaColor computes anything: it builds a color from the three stored mana channels. Every
 * field except ArtifactList carries a constraint that requires a value, such as a non-null string,
 * a strictly positive number or a bounded integer.
 */
using System;
using Common.Geom;
using Common.ODX;
using Common.Unit;

namespace Common.Avatar
{
	public class TAvatarStaticInfo : TSuper
	{
        [ODX]
        [ODXConstraintIsIntStrictlyPositive(Tip="Avatar Unit Type")]
        public int IdAvatarUnitType;

        [ODX]
        [ODXConstraintIsUnitType(Tip="Unit Type")]
        public int IdUnitTypeVer;

        [ODX]
        [ODXConstraintIsBoolean(Tip="IsInProd")]
        public bool IsInProd;

        [ODX]
        [ODXConstraintIsAnimation(Tip = "Avatar OutGame Animation")]
        public int IdAnimationVer;

        [ODX]
        [ODXConstraintIsAnimation(Tip = "Avatar OutGame Animation for Shoot")]
        public int IdAnimationVerShoot;
        
        [ODX]
        [ODXConstraintIsDoubleStrictlyPositive(Tip = "Animation Scale")]
        public double AnimScale;
        
        [ODX]
        [ODXConstraintIsStringNotNull(Tip="Name to translate")]
        public string NameToTranslate;

        [ODX]
        [ODXConstraintIsStringNotNull(Tip = "Equipment class")]
        public string EquipmentClassname;

        [ODX]
        [ODXConstraintIsImage(Tip = "Image for inventory")]
        public int IdImageVer;

        /// <summary>
        /// Must refer to an existing artifact, as its constraint requires.
        /// </summary>
        [ODX]
        [ODXConstraintIsArtifactNotNull(Tip = "Default Weapon Artifact")]
        public int IdArtifactWeapon;

        /// <summary>
        /// May be null; when it is set, the object and its list must satisfy their own constraints.
        /// </summary>
        [ODX]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip="Default Artifact List")]
        public TArtifactList ArtifactList;

        [ODX]
        [ODXConstraintIsIntStrictlyPositive(Tip="Campaign ID")]
        public int IdCampaign;
        
        [ODX]
        [ODXConstraintIsImage(Tip = "Image for Mana caracteristic")]
        public int ManaIcon;

        [ODX]
        [ODXConstraintIsStringNotNull(Tip = "Name to translate for Mana caracteristic")]
        public string ManaName;

        /// <summary>
        /// The three mana channels are each kept within 0..255 by their constraints, and ManaColor
        /// combines them.
        /// </summary>
        [ODX]
        [ODXConstraintIsIntBorne(Tip = "Mana color" , Min=0 , Max=255)]
        public int ManaColorR;

        [ODX]
        [ODXConstraintIsIntBorne(Tip = "Mana color" , Min=0 , Max=255)]
        public int ManaColorG;

        [ODX]
        [ODXConstraintIsIntBorne(Tip = "Mana color" , Min=0 , Max=255)]
        public int ManaColorB;
        
        [ODX]
        [ODXConstraintIsImage(Tip = "Image for Damage caracteristic")]
        public int DamageIcon;

        [ODX]
        [ODXConstraintIsStringNotNull(Tip = "Name to translate for Damage caracteristic")]
        public string DamageName;

		[ODX]
		[ODXConstraintIsIntPositiveOrZero(Tip = "Price in Diamonds")]
		public int Price;

		[ODX]
		[ODXConstraintIsDoubleStrictlyPositive(Tip="Rest animation duration")]
		public double RestDuration;

		[ODX]
		[ODXConstraintIsDoubleStrictlyPositive(Tip="Shoot animation duration")]
		public double ShootDuration;

		/// <summary>
		/// Builds a new TColor on each call, passing 255 ahead of the red, green and blue channels.
		/// </summary>
		public TColor ManaColor()
		{
			return new TColor(255, ManaColorR, ManaColorG, ManaColorB);
		}
	}
}
