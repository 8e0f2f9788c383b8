/*
 * Abstract base for data-described state effects. Subclasses supply the waiting command, FX,
 * documentation, weapon changes and running or cancel queries.
 * CreateWaitingCommandOnMasterOrSlaveOnly wraps the subclass's waiting command so that, when a
 * variable name is configured, that unit variable is removed first.
 */
using System;
using System.Linq;
using Common.CommandBase;
using Common.Localization;
using Common.ODX;
using Common.Interface;
using Common.Avatar;
using Common.Unit;
using Common.CommandIA;
using Common.Helper;

namespace Common.Unit
{
    public abstract class TStateDescriptor : TSuper
    {
        /// <summary>
        /// A name of null or only whitespace means no variable is removed.
        /// </summary>
        [ODX]
        [ODXConstraintIsString(Tip = "Variable to remove or empty")]
        public string VariableNameToRemoveAfterOrEmpty;

        public virtual double SplashRange { get { return 0; } }
        public virtual bool CanInterrupt { get { return true; } }
        public virtual TWeaponGraphicCategory GetGraphicCategory() { return null; }
        public TCommand CreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, IGetFXById getFXById)
        {
            TCommand command = ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(unit, nbSecondAlreadyElapsed, getFXById);
            // With no variable to remove, the subclass result is returned as is, even when it is
            // null.
            if (this.VariableNameToRemoveAfterOrEmpty == null || this.VariableNameToRemoveAfterOrEmpty.Trim() == "")
            {
                return command;
            }
            else
            {
                TCommand commandToRemoveVariable = new TCommandCallFunctionWithUnit(RemoveVariable);
                // The removal runs before the subclass command in the sequence. If the subclass
                // returns null, the removal alone is returned.
                return command != null ? new TCommandSequence(commandToRemoveVariable, command) : commandToRemoveVariable;
            }
        }
        private void RemoveVariable(TUnit unit)
        {
            THelperVariableString.RemoveVariable(unit, VariableNameToRemoveAfterOrEmpty);
        }
        public abstract TCommand ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, IGetFXById getFXById);
        public abstract TCommand GetFX(IGetFXById getFXById);
        /// <summary>
        /// Data validation rule: null is accepted, and any name containing ';' is rejected with an
        /// error message.
        /// </summary>
        [ODXConstraintMethod]
        public bool IsConstraintMultiOk(out string error)
        {
            if (VariableNameToRemoveAfterOrEmpty != null && VariableNameToRemoveAfterOrEmpty.Contains(";"))
            {
                error = "VariableNameToRemoveAfterOrEmpty can't contain ';'";
                return false;
            }
            else
            {
                error = null;
                return true;
            }
        }
        public abstract bool IsSpecificState { get; }
        public abstract bool IsSpecificWeapon { get; }
        public abstract void ModifyWeapon(TUnit unit, TWeapon weapon);
        /// <summary>
        /// By default a state is never cancellable and reports zero progress.
        /// </summary>
        public virtual bool IsCancellableNow(TUnit unit, TSkill skill, IGetFXById getFXById, out double proportionWaitDone) { proportionWaitDone = 0; return false; }
        public abstract TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue);
        public abstract bool IsRunning(TSkill skill, TUnit unit, out double remainingTimeOrZeroForInfinite);
    }
}
