/*
 * Defines a charm type that adds its LightPower to a unit's vision in dark maps, plus a static
 * query that returns the strongest light bonus among the unit's active light charms. GetDoc shows
 * the power next to a light icon. IsUseless reports the charm as pointless on a world whose
 * darkness level is zero.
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
    [ODXDoc(Name = "Light Charm", Tip = "Unit can better see in dark maps.")]
    public class TCharmTypeLight : TCharmTypeCommon
    {
        [ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositive(Tip = "Light Power, added to vision radius.")]
        public double LightPower;

        public TCharmTypeLight()
            : base()
        {

        }
        /// <summary>
        /// Only the highest LightPower counts: charms of 2 and 5 give 5, not 7. With no light
        /// charm, or a null charm list, the bonus is 0.
        /// </summary>
        public static double GetCharmLightBonus(TUnit unit)
        {
            double lightBonus = 0;
            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharm charm = unit.CharmListOrNull[i];
                    if (charm.CharmType is TCharmTypeLight)
                    {
                        TCharmTypeLight charmType = charm.CharmType as TCharmTypeLight;
                        if (charmType.LightPower > lightBonus)
                        {
                            lightBonus = charmType.LightPower;
                        }
                    }
                }
            }
            return lightBonus;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilderImage interfaceBuilderImage = new TInterfaceBuilderImage();
            interfaceBuilderImage.Image = TConst.GetSingleton().Image.Unit.LightIcon;
            interfaceBuilderImage.Width = 20;
            interfaceBuilderImage.Height = 20;


            TInterfaceBuilderNotTranslatedText interfaceBuilderNotTranslatedText = new TInterfaceBuilderNotTranslatedText();
            interfaceBuilderNotTranslatedText.Text = getI18NValue.GetI18NValue(true, "Light +{0}", LightPower);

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
            // The charm counts as useless only on a world with no darkness at all; any nonzero
            // level makes it useful.
            return targetUnit.World.WorldData.DarknessLevel == 0;
        }
    }
}
