/*
 * Defines a charm type that runs an action on its unit a fixed number of times at a fixed
 * interval. When the charm starts on master or slave, it launches a repeat command whose sequence
 * waits TimeInterval and then calls DoIt, repeated Number times, and records the runtime command
 * on the charm. DoIt applies the action with the shooter as source when there is one, and
 * otherwise with the unit acting on itself. The charm's own duration must be zero.
 */
using System;
using Common.ODX;
using Common.Helper;
using Common.Avatar;
using Common.CommandBase;
using Common.Unit;
using Message.Ressource;
using Common.CommandIA;
using Common.Interface;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Repeat an action On Unit", Tip = "An action is launched on Unit a defined number of times.")]
    public class TCharmTypeRepeatAction : TCharmTypeCommon
    {
        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action on Unit.")]
        public TActionOnUnit ActionOnUnit;
        [ODXAttribute]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Number.")]
        public int Number;
        [ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositive(Tip = "Time Interval.")]
        public double TimeInterval;

        /// <summary>
        /// Rejects any nonzero DurationInSeconds. With Number 3 and TimeInterval 2, the action
        /// fires at about 2, 4 and 6 seconds after the start.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            if (DurationInSeconds != 0)
            {
                error = "DurationInSeconds must be Zero";
                return false;
            }
            error = null;
            return true;
        }

        public TCharmTypeRepeatAction()
            : base()
        {

        }
        public TCharmTypeRepeatAction(double durationInSeconds, int fx, TActionOnUnit actionOnUnit, int number, double timeInterval)
            : base(durationInSeconds, fx)
        {
            ActionOnUnit = actionOnUnit;
            Number = number;
            TimeInterval = timeInterval;
        }
        public override void ActionOnUnitOnMasterOrSlaveOnly(TCharm charm, TUnit unit)
        {
            base.ActionOnUnitOnMasterOrSlaveOnly(charm, unit);
            TCommandRepeat command = new TCommandRepeat();
            command.Number = Number;
            TCommandSequence sequence = new TCommandSequence();
            sequence.List = new global::Common.Generic.TList<TCommand>();
            // The wait comes before the call, so the first action happens after one interval
            // rather than at launch.
            sequence.List.Add(new TCommandWait(TimeInterval));
            sequence.List.Add(new TCommandCallFunctionWithCharm(DoIt));
            command.Command = sequence;
            // LaunchCommand may return null; only a non-null runtime command is recorded on the
            // charm.
            TRuntimeCmd cmdRuntimeOrNull = unit.LaunchCommand(command, charm);
            if (cmdRuntimeOrNull != null)
                charm.AddRuntimeCmd(cmdRuntimeOrNull);
        }
        private void DoIt(TCharm charm)
        {
            // Without a shooter, the unit is both the source and the target of the action.
            if (charm.ShooterUnit != null)
                ActionOnUnit.DoIt(charm.ShooterUnit, charm.Unit);
            else
                ActionOnUnit.DoIt(charm.Unit, charm.Unit);
        }
        /// <summary>
        /// When the action's documentation is a horizontal grid of exactly two elements, the "Nx "
        /// badge is placed between them: first element, badge, second element. Otherwise the badge
        /// goes in front of the whole documentation.
        /// </summary>
        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            TInterfaceBuilder interfaceBuilder = ActionOnUnit.GetDoc(getI18NValue);
            TInterfaceBuilderNotTranslatedText interfaceBuilderNumber = new TInterfaceBuilderNotTranslatedText(Number + "x ", true);
            interfaceBuilderNumber.IsSquared = true;
            if (interfaceBuilder is TInterfaceBuilderGrid && (interfaceBuilder as TInterfaceBuilderGrid).IsHorizontal
                && (interfaceBuilder as TInterfaceBuilderGrid).ElementList != null && (interfaceBuilder as TInterfaceBuilderGrid).ElementList.Count == 2)
            {
                TInterfaceBuilder i1 = (interfaceBuilder as TInterfaceBuilderGrid).ElementList[0];
                TInterfaceBuilder i2 = (interfaceBuilder as TInterfaceBuilderGrid).ElementList[1];
                return TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(i1, TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(interfaceBuilderNumber, i2));
            }
            else
                return TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(interfaceBuilderNumber, interfaceBuilder);
        }
        public override bool IsUseless(TUnit targetUnit)
        {
            // Useless exactly when the repeated action is useless for the target.
            return ActionOnUnit.IsUseless(targetUnit);
        }
    }
}
