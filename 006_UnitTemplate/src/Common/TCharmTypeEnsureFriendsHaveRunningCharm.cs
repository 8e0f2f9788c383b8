/*
 * Defines a charm type that, while active on a unit, keeps giving another charm type to allied
 * soldiers around it. When the charm starts on master or slave, it launches a repeating command on
 * the unit that waits half a second and then calls DoIt. DoIt scans the unit's people and skips
 * the carrier and any unit that is not a soldier. It then filters by distance and launches the
 * inner charm on each remaining ally that lacks it. Every charm launched this way is registered on
 * this charm through AddCharmToKillOnKill.
 */
using Common.ODX;
using Common.Helper;
using Common.Avatar;
using Common.Unit;
using Message.Ressource;
using Common.Interface;
using System.Globalization;
using Common.CommandIA;
using Common.CommandBase;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Ensure friends have a running charm", Tip = "Ensure friends have a running charm")]
    public class TCharmTypeEnsureFriendsHaveRunningCharm : TCharmTypeCommon
    {
        /// <summary>
        /// The charm type given to allies; DoesUnitHasNotAlreadyThisCharm compares against this
        /// exact instance.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Charm on friends.")]
        public TCharmType CharmType;

        /// <summary>
        /// Distance limit measured on the ground plane; zero turns the check off, and the
        /// constraint caps the value at 10.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Min = 0, Max = 10, Tip = "Limit Radius, 0 is infinite.")]
        public double Radius;

        public TCharmTypeEnsureFriendsHaveRunningCharm()
            : base()
        {

        }
        public override void ActionOnUnitOnMasterOrSlaveOnly(TCharm charm, TUnit unit)
        {
            base.ActionOnUnitOnMasterOrSlaveOnly(charm, unit);
            // Number is not set on this repeat command, unlike in the repeat-action charm, so it
            // keeps whatever value TCommandRepeat starts with.
            TCommandRepeat command = new TCommandRepeat();
            TCommandSequence sequence = new TCommandSequence();
            sequence.List = new global::Common.Generic.TList<TCommand>();
            sequence.List.Add(new TCommandWait(0.5));
            sequence.List.Add(new TCommandCallFunctionWithCharm(DoIt));
            command.Command = sequence;
            // LaunchCommand may return null; only a non-null runtime command is recorded on the
            // charm.
            TRuntimeCmd cmdRuntimeOrNull = unit.LaunchCommand(command, charm);
            if (cmdRuntimeOrNull != null)
                charm.AddRuntimeCmd(cmdRuntimeOrNull);
        }
        /// <summary>
        /// Returns true when none of the unit's charms uses this exact CharmType instance, compared
        /// by reference. A unit with a null charm list counts as not having it.
        /// </summary>
        private bool DoesUnitHasNotAlreadyThisCharm(TUnit unit)
        {
            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharm charm = unit.CharmListOrNull[i];
                    if (charm.CharmType == CharmType)
                        return false;
                }
            }
            return true;
        }
        private void DoIt(TCharm charm)
        {
            // Comparing squared distances avoids a square root. With Radius 3, an ally at distance
            // 2 gives 4 <= 9 and qualifies, while one at distance 4 gives 16 and does not.
            double radiusSquared = Radius * Radius;
            foreach (TUnit unitTarget in charm.Unit.People.UnitList)
            {
                if (unitTarget != charm.Unit && unitTarget.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier)
                {
                    // Radius == 0 short-circuits the distance test, so every allied soldier
                    // qualifies.
                    if (Radius == 0 || radiusSquared >= THelperGeom.SquaredDistance2D(unitTarget.Position2D, charm.Unit.Position2D))
                    {
                        if (DoesUnitHasNotAlreadyThisCharm(unitTarget))
                        {
                            TKillableList<TCharm> charmList = unitTarget.LaunchCharm(CharmType, 0, false, charm.Unit);
                            foreach (TCharm charm2 in charmList)
                            {
                                // Each charm created on the ally is handed to this charm's
                                // kill-on-kill list.
                                charm.AddCharmToKillOnKill(charm2);
                            }
                        }
                    }
                }
            }
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilderImage interfaceBuilderImage = new TInterfaceBuilderImage();
            interfaceBuilderImage.Image = TConst.GetSingleton().Image.Unit.ActionOnFriendsIcon;
            interfaceBuilderImage.Width = 20;
            interfaceBuilderImage.Height = 20;

            TInterfaceBuilderNotTranslatedText interfaceBuilderNotTranslatedText = new TInterfaceBuilderNotTranslatedText();
            // The radius is formatted with the invariant culture, so the decimal separator does
            // not follow the machine locale; this text is not passed through translation.
            if (Radius > 0)
                interfaceBuilderNotTranslatedText.Text = "Allies within " + Radius.ToString(CultureInfo.InvariantCulture);
            else
                interfaceBuilderNotTranslatedText.Text = "All Allies";
            interfaceBuilderNotTranslatedText.IsVerdana = true;
            TInterfaceBuilder interfaceBuilderHeader
                = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(interfaceBuilderImage, interfaceBuilderNotTranslatedText);

            // The inner charm's own documentation goes under the header, so the tooltip shows both
            // the reach and the effect given.
            TInterfaceBuilder interfaceBuilder = CharmType.GetDoc(getI18NValue);

            return TInterfaceBuilderGrid.EncapsulateInAGridVertical(interfaceBuilderHeader, interfaceBuilder);
        }
        public override bool IsUseless(TUnit targetUnit)
        {
            return false;
        }
    }
}
