/*
 * Defines a charm type that speeds up a unit's life recovery by a percentage. Its constructor
 * stores the static GetMultiplicator as a hook on TCommandPeriodicLifeRecovery. The hook is
 * therefore in place once any instance of this type has been built, and it computes the factor
 * from the unit's active charms each time it is called.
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
    [ODXDoc(Name = "Life Recovery Bonus Charm", Tip = "Unit life Recovery will be temporary modified.")]
    public class TCharmTypeLifeRecoveryBonus : TCharmTypeCommon
    {
        [ODXAttribute]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Life Recovery Bonus.")]
        public int LifeRecoveryBonusPercent;

        public TCharmTypeLifeRecoveryBonus()
            : base()
        {
            // Every construction writes the same static method to the hook, so building more
            // instances leaves the same value.
            TCommandPeriodicLifeRecovery.LifeRecoveryAdditionalBonusFuncOrNull = GetMultiplicator;
        }
        /// <summary>
        /// Bonuses multiply rather than add: +50% and +20% give 1.5 × 1.2 = 1.8, not 1.7. A null
        /// charm list, or no charm of this type, yields 1, meaning no change.
        /// </summary>
        public static double GetMultiplicator(TUnit unit)
        {
            double multi = 1;
            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharm charm = unit.CharmListOrNull[i];
                    if (charm.CharmType is TCharmTypeLifeRecoveryBonus)
                    {
                        TCharmTypeLifeRecoveryBonus charmType = charm.CharmType as TCharmTypeLifeRecoveryBonus;
                        // Dividing by 100.0 keeps the arithmetic in floating point; 100 + 25 over
                        // an integer 100 would truncate to 1.
                        multi *= (100 + charmType.LifeRecoveryBonusPercent) / 100.0;
                    }
                }
            }
            return multi;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilderImage interfaceBuilderImage = new TInterfaceBuilderImage();
            interfaceBuilderImage.Image = TConst.GetSingleton().Image.Unit.PVIcon;
            interfaceBuilderImage.Width = 20;
            interfaceBuilderImage.Height = 20;

            TInterfaceBuilderNotTranslatedText interfaceBuilderNotTranslatedText = new TInterfaceBuilderNotTranslatedText();
            interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "Life Recovery +{0}%", LifeRecoveryBonusPercent);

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
