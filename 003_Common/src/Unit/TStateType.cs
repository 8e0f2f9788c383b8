/*
 * Describes one kind of state: callbacks for entering, cancelling and exiting, a factory for the
 * waiting command, and data fields for name, mnemonic and whether a random value is needed.
 * CreateState builds the TState for a unit.
 */
using Common.Localization;
using Common.ODX;
using System;

namespace Common.Unit
{
	public class TStateType : TSuper
	{
		public Action<TUnit> OnEnterOnMasterOrSlaveOnly;
        public Action<TUnit> OnCancelOnMasterOrSlaveOnly;
		public Action<TUnit> OnExitOnMasterOrSlaveOnly;
        public Action<TUnit> OnEnterOnSlave;
        public Action<TUnit> OnExitOnSlave;
        /// <summary>
        /// Called with the unit and the seconds already spent in the state.
        /// </summary>
        public CreateWaitingCommandFunction CreateWaitingCommandOnMasterOrSlaveOnly;

        [ODX]
        public TLocalizedString Name;
        [ODX]
        public string Mnemonic;
        [ODX]
        public bool RandomNeeded;
        /// <summary>
        /// Uses the caller's value instead of drawing one.
        /// </summary>
        internal TState CreateState(TUnit unit, TStateParam stateParam, int randomIntBetweenZeroAnd99)
        {
            return new TState(unit, this, stateParam, randomIntBetweenZeroAnd99);
        }
        internal TState CreateState(TUnit unit, TStateParam stateParam)
        {
            if (RandomNeeded)
            {
                // Draws the random value only for types that need it. Otherwise the field is 0.
                return new TState(unit, this, stateParam, TSuper.RandomIntBetweenZeroAnd(100));
            }
            else
            {
                return new TState(unit, this, stateParam, 0);
            }
        }
	}
}
