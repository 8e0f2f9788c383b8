/*
 * A charm type that changes a unit's damage by a percentage, either for every weapon or only for
 * weapons of one XP category. The static multiplier walks the unit's charm list and multiplies in
 * each matching charm. GetDoc builds a damage icon next to a "Damage +N%" line, and puts the base
 * class's duration line under it when the charm has a finite duration.
 */
using Common.ODX;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Common.Interface;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Damage Bonus Charm", Tip = "Unit damage will be temporary modified.")]
    public class TCharmTypeDamageBonus : TCharmTypeCommon
    {
        /// <summary>
        /// The editor keeps the percent within -100..1000, so one charm's factor lies between 0
        /// (-100 removes all damage) and 11.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsIntBorne(Min = -100, Max = 1000, Tip = "Damage Bonus percent.")]
        public int DamageBonusPercent;

        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "XP category of weapon used to get bonus, or NULL.")]
        [ODXAttribute]
        public TWeaponXPCategory XPCategory;

        public TCharmTypeDamageBonus() : base() { }

        /// <summary>
        /// Compounds the damage bonus charms on the unit whose XP category is null or has the same
        /// runtime type as the weapon's category: two +50% charms give 2.25. It is 1 with no charm.
        /// </summary>
        public static double GetCharmDamageBonusMultiplicator(TUnit unit, TWeaponXPCategory weaponXPCategoryOrNull)
        {
            double multi = 1;
            // A unit with no charm list gives the neutral factor 1; the unit itself is
            // dereferenced without a null check.
            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharmTypeDamageBonus charmType = unit.CharmListOrNull[i].CharmType as TCharmTypeDamageBonus;
                    // Categories are matched by runtime type, not by instance. With no weapon
                    // category, only charms without a category count.
                    if (charmType != null && (charmType.XPCategory == null ||
                        (weaponXPCategoryOrNull != null && weaponXPCategoryOrNull.GetType() == charmType.XPCategory.GetType())))
                    {
                        // Dividing by 100.0 keeps the step in floating point: with integer 100,
                        // (100 + 50) / 100 would give 1 instead of 1.5. A -20% charm multiplies by
                        // 0.8.
                        multi *= (100 + charmType.DamageBonusPercent) / 100.0;
                    }
                }
            }
            return multi;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilderImage interfaceBuilderImage = new TInterfaceBuilderImage();
            interfaceBuilderImage.Image = TConst.GetSingleton().Image.Unit.DamageIcon;
            // The icon is drawn at 20 by 20, to the left of the text line.
            interfaceBuilderImage.Width = 20;
            interfaceBuilderImage.Height = 20;

            TInterfaceBuilderNotTranslatedText interfaceBuilderNotTranslatedText = new TInterfaceBuilderNotTranslatedText();
            interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "Damage +{0}%", DamageBonusPercent);

            TInterfaceBuilder interfaceBuilderOut
                = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(interfaceBuilderImage, interfaceBuilderNotTranslatedText);

            // The base gives null for a zero duration, so an infinite charm shows only the icon
            // line.
            TInterfaceBuilder interfaceBuilderInBase = base.GetDoc(getI18NValue);
            if (interfaceBuilderInBase != null)
            {
                interfaceBuilderOut = TInterfaceBuilderGrid.EncapsulateInAGridVertical(interfaceBuilderOut, interfaceBuilderInBase);
            }
            return interfaceBuilderOut;
        }

        /// <summary>
        /// Always counts as useful, since a damage bonus can matter on any target.
        /// </summary>
        public override bool IsUseless(TUnit targetUnit)
        {
            return false;
        }
    }
}
