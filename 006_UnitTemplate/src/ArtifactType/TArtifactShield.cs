/*
 * Defines a shield: a weapon artifact that also carries armor and can only be held in the left
 * hand. It reuses everything from TArtifactWeapon and adds the Armor field, which feeds both the
 * armor lookup and the in-game documentation.
 */
using Common.ODX;
using Common.Avatar;
using Common.Generic;
using Common.Interface;
using Common.Unit;
using Common.World;
using UnitTemplate.Common;
using Message.Helper;
using UnitTemplate.UnitType;

namespace UnitTemplate.ArtifactType
{
    [ODXDoc(Name = "Shield",
        Tip = "Armor artifact handled in hand.")]
	public class TArtifactShield : TArtifactWeapon
	{
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Armor.")]
        [ODX]
        public TArmorCommon Armor;

        public TArtifactShield()
		{
		}

        /// <summary>
        /// Only the left hand can hold a shield. CanBeOnTwoHand is inherited, so it still returns
        /// IsTwoHandWeapon.
        /// </summary>
        public override bool CanBeInRightHand()
        {
            return false;
        }

        public override bool CanBeInLeftHand()
        {
            return true;
        }

        public override string Category
        {
            get { return "CategoryWeapon"; }
        }

        /// <summary>
        /// The echelon is ignored, so every echelon gets the same Armor object.
        /// </summary>
        public override TArmor GetArmorOrNull(int echelon)
        {
            return Armor;
        }

        /// <summary>
        /// In arcade mode only the armor sheet is shown. Otherwise the armor sheet is stacked in a
        /// vertical grid above the weapon sheet that TArtifactWeapon builds from Weapon.
        /// </summary>
        protected override TInterfaceBuilder ProtectedGetDoc(IGetI18NValue getI18NValue, bool isArcadeMode, 
            bool isSmall, int echelon )
        {
            if (isArcadeMode)
            {
                return THelperArmor.GetDoc(Armor.CreateArmorSynthetic(), getI18NValue, isSmall);
            }
            else
            {
                return TInterfaceBuilderGrid.EncapsulateInAGridVertical(THelperArmor.GetDoc(Armor.CreateArmorSynthetic(), getI18NValue, isSmall),
                base.ProtectedGetDoc(getI18NValue, isArcadeMode, isSmall, echelon));
            }
        }
    }
}
