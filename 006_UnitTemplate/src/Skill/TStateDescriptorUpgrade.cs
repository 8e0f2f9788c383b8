/*
 * Skill state that performs a timed upgrade: after UpgradeDurationInSeconds it records
 * VariableName on the unit through THelperVariableString. The waiting command waits for the
 * remaining duration and then calls SetVariable, so a state that has already run for some seconds
 * only waits for the rest. Both the running flag and the progress come from IsCancellableNow,
 * which measures time since the unit's first order was received, as long as that order is this
 * skill. CanInterrupt is false for this state.
 */
using System;
using Common.Avatar;
using Common.CommandBase;
using Common.CommandIA;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.Helper;
using Common;

namespace UnitTemplate.Skill
{
    [ODXDoc(Name="Upgrade", Tip="Upgrade.")]
    public class TStateDescriptorUpgrade : TStateDescriptor
	{
		[ODXAttribute]
        [ODXConstraintIsFXInfinite(Tip="FX to play on launcher unit.")]
		public int FX; // FX played by the launcher unit.

		[ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositive(Tip="Upgrade duration.")]
		public double UpgradeDurationInSeconds;

		[ODXAttribute]
        [ODXConstraintIsStringNotNull(Tip="Variable Name.")]
		public string VariableName;

	    public override bool CanInterrupt
	    {
	        get
	        {
	            return false;
	        }
	    }
		
		
		[ODXConstraintMethod]
		public bool IsConstraintMultiOk2(out string error)
		{
			if (VariableName.Contains(";"))
			{
				error = "VariableName can't contain ';'";
				return false;
			}
		
			error = null;
			return true;
		}
		
        public TStateDescriptorUpgrade()
        {
        }
        
        public override bool IsSpecificState
        {
            get
            {
            	return true;
            }
        }

        public override bool IsSpecificWeapon
        {
            get
            {
        		return false;
            }
        }

        /// <summary>
        /// Running exactly while IsCancellableNow holds, which is while the unit's first order is
        /// this skill. The remaining time is always left at zero.
        /// </summary>
        public override bool IsRunning(TSkill skill, TUnit unit, out double remainingTimeOrZeroForInfinite)
        {
            remainingTimeOrZeroForInfinite = 0.0;
            double proportionWaitDone;
            return IsCancellableNow(unit, skill, null, out proportionWaitDone);
        }

        /// <summary>
        /// Progress is the game time elapsed since the order was received, divided by the upgrade
        /// duration and clamped to [0, 1]. Example: order received at 10 s, now 13 s, duration 6 s
        /// gives 0.5. At 20 s the ratio would be 1.67 and is clamped to 1.
        /// </summary>
        public override bool IsCancellableNow(TUnit unit, TSkill skill, IGetFXById getFXById, out double proportionWaitDone)
        {
            if ((unit.FirstOrder != null) && (unit.FirstOrder.OrderType == TAIConst.OrderSkill))
            {
                TSkill currentSkill = unit.UnitType.FindSkillOrNull(unit, (unit.FirstOrder as TOrderWithAll).IntValue);
                // Compares the resolved skill object with the one passed in, so an order for
                // another skill on the same unit yields false with zero progress.
                if (skill == currentSkill)
                {
                    proportionWaitDone = (unit.World.Scheduler.GameTimeInSeconds - unit.FirstOrder.ReceivedTime) / UpgradeDurationInSeconds;
                    if (proportionWaitDone < 0)
                    {
                        proportionWaitDone = 0;
                    }
                    if (proportionWaitDone > 1)
                    {
                        proportionWaitDone = 1;
                    }
                    return true;
                }
                else
                {
                    proportionWaitDone = 0;
                    return false;
                }
            }
            else
            {
                proportionWaitDone = 0;
                return false;
            }
        }

        public override global::Common.CommandBase.TCommand ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, IGetFXById getFXById)
        {
            // Launcher Unit will play that FX until animation is completed.
            var getFX = getFXById.GetFX(FX);

	        // Time already spent in the state is subtracted, so resuming does not restart the
	        // wait. With a 6 s duration and 2 s elapsed it waits 4 s; with 8 s elapsed the clamp
	        // gives 0.
	        var dur = Math.Max(UpgradeDurationInSeconds - nbSecondAlreadyElapsed, 0.0);
            var waitForAnimationCommand = new TCommandWait(dur);

            TCommand sequence = new TCommandSequence(
                waitForAnimationCommand,
                new TCommandCallFunctionWithUnit(SetVariable));

            return sequence;
        }

        public override TCommand GetFX(IGetFXById getFXById)
		{
            var FXCommand = getFXById.GetFX(FX); // Can be NULL.
            return FXCommand;
		}
        
        /// <summary>
        /// Runs only at the end of the sequence, after the full wait, so the variable is added once
        /// the upgrade time has passed.
        /// </summary>
        private void SetVariable(TUnit unit)
        {
            THelperVariableString.AddVariable(unit, VariableName);
        }
        
        public override void ModifyWeapon(TUnit unit, TWeapon weapon)
        {
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            return new TInterfaceBuilderTranslatedText("Upgrade", true, false);
        }
	}
}
