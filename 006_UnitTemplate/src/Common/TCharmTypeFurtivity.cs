/*
 * Defines a charm type that gives a unit a furtivity radius, plus a static query that returns the
 * smallest radius among the unit's active furtivity charms. When the unit has no such charm, the
 * query returns 100000, so callers always get a number and need no separate empty case. GetDoc
 * turns the radius into one of three size labels and stacks the base documentation under it.
 */
using Common.ODX;
using Common.Helper;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Message.Ressource;
using Common.Interface;
using Common.World;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Furtivity Charm", Tip = "Unit furtivity.")]
    public class TCharmTypeFurtivity : TCharmTypeCommon
    {
        /// <summary>
        /// Radius used by GetCharmFurtivityRadiusOrBigNumber; the constraint requires it to be
        /// above zero.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositive(Tip = "Furtivity radius.")]
        public double FurtivityRadius;

        public TCharmTypeFurtivity()
            : base()
        {

        }
        /// <summary>
        /// Charms of this type do not stack: the smallest radius wins, so charms of 1.5 and 3 give
        /// 1.5. A null charm list, or no furtivity charm in it, returns 100000.
        /// </summary>
        public static double GetCharmFurtivityRadiusOrBigNumber(TUnit unit)
        {
            double furtivityRadius = 100000;
            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharm charm = unit.CharmListOrNull[i];
                    if (charm.CharmType is TCharmTypeFurtivity)
                    {
                        TCharmTypeFurtivity charmType = charm.CharmType as TCharmTypeFurtivity;
                        if (charmType.FurtivityRadius < furtivityRadius)
                        {
                            furtivityRadius = charmType.FurtivityRadius;
                        }
                    }
                }
            }
            return furtivityRadius;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilderImage interfaceBuilderImage = new TInterfaceBuilderImage();
            interfaceBuilderImage.Image = TConst.GetSingleton().Image.Unit.FurtivityIcon;
            interfaceBuilderImage.Width = 20;
            interfaceBuilderImage.Height = 20;

            TInterfaceBuilderNotTranslatedText interfaceBuilderNotTranslatedText = new TInterfaceBuilderNotTranslatedText();
            // Each label threshold is inclusive: 1.0 and 1.2 show Small, 2.0 and 2.2 show Medium,
            // and 2.5 shows Large.
            if (FurtivityRadius <= 1.2)
            {
                interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "Furtivity Small");
            }
            else if (FurtivityRadius <= 2.2)
            {
                interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "Furtivity Medium");
            }
            else
            {
                interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "Furtivity Large");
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
