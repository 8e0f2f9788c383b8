/*
 * Defines a charm type that raises a unit's dexterity by a fixed amount, optionally only while the
 * unit uses a weapon of a given XP category. The static ApplyCharmDexterityBonus takes a base
 * dexterity from the caller, walks the unit's active charms, and adds the bonus of every charm of
 * this type whose category condition holds. GetDoc builds an icon-and-text line and stacks the
 * base charm documentation under it when the base class supplies any.
 */
using Common.ODX;
using Common.Helper;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Message.Ressource;
using Common.Interface;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Dexterity Bonus Charm", Tip = "Unit dexterity will be temporary modified.")]
    public class TCharmTypeDexterityBonus : TCharmTypeCommon
    {
        /// <summary>
        /// Amount added for each matching active charm; the constraint requires it to be above
        /// zero.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Dexterity Bonus.")]
        public int DexterityBonus;

        /// <summary>
        /// When null, the bonus applies with any weapon; otherwise it applies only when the
        /// caller's weapon category has the same runtime type.
        /// </summary>
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "XP category of weapon used to get bonus, or NULL.")]
        [ODXAttribute]
        public TWeaponXPCategory XPCategory;

        public TCharmTypeDexterityBonus() : base() { }
        public TCharmTypeDexterityBonus(double durationInSeconds, int fx, int dexterityBonus, TWeaponXPCategory weaponXPCategory)
            : base(durationInSeconds, fx)
        {
            DexterityBonus = dexterityBonus;
            XPCategory = weaponXPCategory;
        }
        /// <summary>
        /// Bonuses add up: with a base of 10 and two matching charms of +3 and +2, the result is
        /// 15. A unit with a null charm list gets the input back unchanged. A null weapon category
        /// matches only charms whose own category is null.
        /// </summary>
        public static int ApplyCharmDexterityBonus(int dexterity, TUnit unit, TWeaponXPCategory weaponXPCategoryOrNull)
        {
            if (unit.CharmListOrNull != null)
            {
                int dexterityModifled = dexterity;
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharm charm = unit.CharmListOrNull[i];
                    if (charm.CharmType is TCharmTypeDexterityBonus)
                    {
                        TCharmTypeDexterityBonus charmType = charm.CharmType as TCharmTypeDexterityBonus;
                        // Categories are compared by runtime type rather than by reference, so two
                        // distinct instances of the same category class match.
                        if (charmType.XPCategory == null ||
                            (weaponXPCategoryOrNull != null && weaponXPCategoryOrNull.GetType() == charmType.XPCategory.GetType()))
                        {
                            dexterityModifled += charmType.DexterityBonus;
                        }
                    }
                }
                return dexterityModifled;
            }
            return dexterity;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilderImage interfaceBuilderImage = new TInterfaceBuilderImage();
            interfaceBuilderImage.Image = TConst.GetSingleton().Image.Unit.AgilityIcon;
            interfaceBuilderImage.Width = 20;
            interfaceBuilderImage.Height = 20;

            TInterfaceBuilderNotTranslatedText interfaceBuilderNotTranslatedText = new TInterfaceBuilderNotTranslatedText();
            interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "Dexterity +{0}", DexterityBonus);

            TInterfaceBuilder interfaceBuilderOut
                = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(interfaceBuilderImage, interfaceBuilderNotTranslatedText);

            // The base documentation may be null, and then the header line is returned on its own.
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
