/*
 * Defines a charm type that scales the XP a unit earns by a percentage. Both constructors store
 * the static GetMultiplicator as a hook on TCommandDamage. The hook multiplies together the
 * factors of all active XP charms on the unit and, for avatars, a further factor derived from
 * equipment wisdom. GetDoc shows the signed percentage next to an XP icon.
 */
using Common.ODX;
using Common.Helper;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Message.Ressource;
using Common.Interface;
using Common.CommandIA;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "XP Bonus Charm", Tip = "Unit earns XP quicker.")]
    public class TCharmTypeXPBonus : TCharmTypeCommon
    {
        /// <summary>
        /// Allowed range is -100 to 1000: -100 gives a factor of 0, and 1000 gives a factor of 11.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsIntBorne(Min = -100, Max = 1000, Tip = "XP Bonus percent.")]
        public int XPBonusPercent;

        public TCharmTypeXPBonus()
            : base()
        {
            TCommandDamage.XPBonusFuncOrNull = GetMultiplicator;
        }
        public TCharmTypeXPBonus(double durationInSeconds, int fx, int xpBonusPercent)
            : base(durationInSeconds, fx)
        {
            TCommandDamage.XPBonusFuncOrNull = GetMultiplicator;
            XPBonusPercent = xpBonusPercent;
        }

        /// <summary>
        /// Charm factors multiply: +50% and -20% give 1.5 × 0.8 = 1.2. A unit with no such charm
        /// starts from 1 before the avatar step.
        /// </summary>
        public static double GetMultiplicator(TUnit unit)
        {
            double multi = 1;
            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharm charm = unit.CharmListOrNull[i];
                    if (charm.CharmType is TCharmTypeXPBonus)
                    {
                        TCharmTypeXPBonus charmType = charm.CharmType as TCharmTypeXPBonus;
                        multi *= (100 + charmType.XPBonusPercent) / 100.0;
                    }
                }
            }
            if (unit.UnitType.IsAvatar())
            {
                TEquipment equipment = THelperAvatar.GetEquipment(unit);
                // Wisdom from the equipment, scaled by BONUS_XP_PERCENT, gives a percent.
                double xpPercent = equipment.BonusWisdom(m_GetArtifactById) * TCaracteristics.BONUS_XP_PERCENT;
                // The percent is floored at -30, so the avatar factor never drops below 0.7; for
                // example, -45 becomes -30 and multiplies by 0.7.
                if (xpPercent < -30)
                    xpPercent = -30;
                multi *= 0.01 * (100 + xpPercent);
            }
            return multi;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilderImage interfaceBuilderImage = new TInterfaceBuilderImage();
            interfaceBuilderImage.Image = TConst.GetSingleton().Image.Unit.XPIcon;
            interfaceBuilderImage.Width = 20;
            interfaceBuilderImage.Height = 20;

            TInterfaceBuilderNotTranslatedText interfaceBuilderNotTranslatedText = new TInterfaceBuilderNotTranslatedText();
            // Negative values already carry their minus sign, so only zero and positive values get
            // an explicit plus.
            if (XPBonusPercent >= 0)
            {
                interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "XP +{0}%", XPBonusPercent);
            }
            else
            {
                interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "XP {0}%", XPBonusPercent);
            }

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
