using Common.ODX;
using Common.Avatar;
using Common.Unit;
using Common.Interface;
using Message.Helper;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Armor Charm", Tip = "Unit armor will be temporary increased.")]
    public class TCharmTypeArmor : TCharmTypeCommon
    {
        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Armor added.")]
        public TArmorCommon Armor;

        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "XP category of weapon used to get bonus, or NULL.")]
        [ODXAttribute]
        public TWeaponXPCategory XPCategory;

        public TCharmTypeArmor() : base() { }

        /// <summary>
        /// Adds the armor of every armor charm on the unit whose XP category is null or has the same
        /// runtime type as the unit's weapon category, to the given armor (which may be null). With
        /// no unit or no charm the given armor comes back unchanged.
        /// </summary>
        public static TArmor ApplyCharmArmor(TArmor armor, TUnit unitOrNull, TWeaponXPCategory weaponXPCategoryOrNull)
        {
            if (unitOrNull != null && unitOrNull.CharmListOrNull != null)
            {
                for (int i = 0; i < unitOrNull.CharmListOrNull.Count; i++)
                {
                    TCharmTypeArmor charmType = unitOrNull.CharmListOrNull[i].CharmType as TCharmTypeArmor;
                    if (charmType != null && (charmType.XPCategory == null ||
                        (weaponXPCategoryOrNull != null && weaponXPCategoryOrNull.GetType() == charmType.XPCategory.GetType())))
                    {
                        if (armor == null)
                            armor = charmType.Armor;
                        else
                            armor = new TArmorSum(armor, charmType.Armor);
                    }
                }
            }
            return armor;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilder interfaceBuilderOut = THelperArmor.GetDoc(Armor.CreateArmorSynthetic(), getI18NValue, true);

            TInterfaceBuilder interfaceBuilderInBase = base.GetDoc(getI18NValue);
            if (interfaceBuilderInBase != null)
            {
                interfaceBuilderOut = TInterfaceBuilderGrid.EncapsulateInAGridVertical(interfaceBuilderOut, interfaceBuilderInBase);
            }
            return interfaceBuilderOut;
        }

        /// <summary>
        /// Always counts as useful, since armor can matter on any target.
        /// </summary>
        public override bool IsUseless(TUnit targetUnit)
        {
            return false;
        }
    }
}
