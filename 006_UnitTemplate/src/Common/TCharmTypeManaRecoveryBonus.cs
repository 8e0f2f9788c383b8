/*
 * Defines a charm type that multiplies a unit's mana recovery by a percentage, optionally only
 * while a weapon of a given XP category is in use. Both constructors store the static
 * GetMultiplicator as a hook on TCommandPeriodicManaRecovery. Called through that hook, the
 * multiplier combines every matching active charm on the unit. GetDoc shows the percentage as
 * energy recovery next to a mana icon.
 */
using Common.ODX;
using Common.Helper;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Message.Ressource;
using Common.Interface;
using Common.CommandBase;
using Common.CommandIA;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Mana Recovery Bonus Charm", Tip = "Unit mana Recovery will be temporary modified.")]
    public class TCharmTypeManaRecoveryBonus : TCharmTypeCommon
    {
        [ODXAttribute]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Mana Recovery Bonus.")]
        public int ManaRecoveryBonusPercent;

        /// <summary>
        /// When null, the bonus applies with any weapon; otherwise the caller's weapon category
        /// must have the same runtime type.
        /// </summary>
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "XP category of weapon used to get bonus, or NULL.")]
        [ODXAttribute]
        public TWeaponXPCategory XPCategory;

        public TCharmTypeManaRecoveryBonus()
            : base()
        {
            TCommandPeriodicManaRecovery.ManaRecoveryAdditionalBonusFuncOrNull = GetMultiplicator;
        }
        /// <summary>
        /// Sets the same static hook as the parameterless constructor, so the hook is in place
        /// whichever constructor builds the instance.
        /// </summary>
        public TCharmTypeManaRecoveryBonus(double durationInSeconds, int fx, int manaRecoveryBonusPercent, TWeaponXPCategory weaponXPCategory)
            : base(durationInSeconds, fx)
        {
            TCommandPeriodicManaRecovery.ManaRecoveryAdditionalBonusFuncOrNull = GetMultiplicator;
            ManaRecoveryBonusPercent = manaRecoveryBonusPercent;
            XPCategory = weaponXPCategory;
        }

        /// <summary>
        /// Matching charms multiply: +25% and +10% give 1.25 × 1.1 = 1.375. With a null weapon
        /// category only charms without a category count, and a null charm list yields 1.
        /// </summary>
        public static double GetMultiplicator(TUnit unit, TWeaponXPCategory weaponXPCategoryOrNull)
        {
            double multi = 1;
            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharm charm = unit.CharmListOrNull[i];
                    if (charm.CharmType is TCharmTypeManaRecoveryBonus)
                    {
                        TCharmTypeManaRecoveryBonus charmType = charm.CharmType as TCharmTypeManaRecoveryBonus;
                        // Categories are compared by runtime type, not by reference, as in the
                        // dexterity charm.
                        if (charmType.XPCategory == null ||
                            (weaponXPCategoryOrNull != null && weaponXPCategoryOrNull.GetType() == charmType.XPCategory.GetType()))
                        {
                            multi *= (100 + charmType.ManaRecoveryBonusPercent) / 100.0;
                        }
                    }
                }
            }
            return multi;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilderImage interfaceBuilderImage = new TInterfaceBuilderImage();
            interfaceBuilderImage.Image = TConst.GetSingleton().Image.Unit.ManaIcon;
            interfaceBuilderImage.Width = 20;
            interfaceBuilderImage.Height = 20;

            TInterfaceBuilderNotTranslatedText interfaceBuilderNotTranslatedText = new TInterfaceBuilderNotTranslatedText();
            interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "Energy Recovery +{0}%", ManaRecoveryBonusPercent);

            TInterfaceBuilder interfaceBuilderOut
                = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(interfaceBuilderImage, interfaceBuilderNotTranslatedText);

            TInterfaceBuilder interfaceBuilderInBase = base.GetDoc(getI18NValue);
            if (interfaceBuilderInBase != null)
            {
                interfaceBuilderOut = TInterfaceBuilderGrid.EncapsulateInAGridVertical(interfaceBuilderOut, interfaceBuilderInBase);
            }

            return interfaceBuilderOut;
        }
        public override bool IsUseless(TUnit targetUnit)
        {
            return false;
        }
    }
}
