/*
 * Skill state that applies a charm to units and can spread it over a splash area, optionally with
 * a separate charm type for splashed units. Its waiting command is a sequence: it first calls
 * LaunchCharm, then either waits for the launcher FX's maximum duration or sleeps forever if that
 * FX is scheduled as infinite. LaunchCharm chooses targets from the unit's first order. For a
 * skill order that resolves to this descriptor, it charms the order's target unit and the units
 * around it, or, with no target unit, only the splash around the destination. In every other case
 * it charms the launcher itself and its surroundings. Splash lookups leave out units that already
 * hold the charm type they would receive.
 */
using Common.Avatar;
using Common.CommandBase;
using Common.CommandIA;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common;

namespace UnitTemplate.Skill
{
    [ODXDoc(Name="Launch Charm", Tip="Launch Charm on target unit.")]
    public class TStateDescriptorLaunchCharm : TStateDescriptor
	{
		/// <summary>
		/// This FX constant is looked up through IGetFXById both when the waiting command is built
		/// and in GetFX. Its schedule decides how long the launcher stays in the state after the
		/// charm is applied.
		/// </summary>
		[ODXAttribute]
        [ODXConstraintIsFXConstant(Tip="FX to play on launcher unit.")]
		public int FX; // FX played by the launcher unit.

		[ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Charm description.")]
		public TCharmType CharmType;

		[ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip="Charm can be applied to nearby units.")]
		public TWeaponSplash Splash;

		/// <summary>
		/// Null means splashed units receive CharmType instead.
		/// </summary>
		[ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip="Charm description for splashed units, or NULL to use CharmType.")]
		public TCharmType CharmTypeForSplashedUnits;

		/// <summary>
		/// This is a cross-field check: CharmTypeForSplashedUnits without Splash is rejected,
		/// because LaunchCharm and GetDoc only use it when Splash exists.
		/// </summary>
		[ODXConstraintMethod]
		public bool IsConstraintMultiOk2(out string error)
		{
			if ((Splash == null) && (CharmTypeForSplashedUnits != null))
			{
				error = "CharmTypeForSplashedUnits can only be defined if Splash is defined";
				return false;
			}
		
			error = null;
			return true;
		}
		
        public TStateDescriptorLaunchCharm()
        {
        }
        
        public override bool IsSpecificState
        {
            get
            {
            	return true;
            }
        }

        /// <summary>
        /// Zero when no splash is configured; otherwise the splash radius.
        /// </summary>
        public override double SplashRange
        {
        	get
        	{
                if (Splash != null)
                {
					return Splash.SplashRadius;
				}
				return 0.0;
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
        /// Builds the sequence in which LaunchCharm runs once and the launcher then holds the state
        /// for the FX duration. Example: an FX whose schedule has a MaxDuration of 2 gives
        /// call-then-wait-2s. An infinite schedule gives call-then-sleep, so the state never ends
        /// on its own.
        /// </summary>
        public override global::Common.CommandBase.TCommand ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, IGetFXById getFXById)
        {
            var getFX = getFXById.GetFX(FX);
	        global::Common.CommandBase.TTimeInterval ti = getFX.GetScheduleData();

            global::Common.CommandBase.TCommand continueFX;
	        
	        if (ti.IsInfinite)
	        {
                continueFX = new TCommandSleep();
	        }
	        else
	        {
	            continueFX = new global::Common.CommandBase.TCommandWait(ti.MaxDuration); // Launcher Unit will play that FX until animation is completed
	        }
            
            return new TCommandSequence(
                new TCommandCallFunctionWithUnit(LaunchCharm),  // Launcher Unit will launch charm
                continueFX);
        }

        /// <summary>
        /// Filter for splash lookups. It returns false when the candidate already carries the charm
        /// type splashed units would receive (CharmTypeForSplashedUnits if set, otherwise
        /// CharmType), so that candidate drops out of the hit list.
        /// </summary>
        private bool DoesUnitHasNotAlreadyThisCharm(TUnit unit)
        {
            TCharmType charmType = CharmType;

            if (CharmTypeForSplashedUnits != null)
            {
            	charmType = CharmTypeForSplashedUnits;
            }

            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    TCharm charm = unit.CharmListOrNull[i];
                    if (charm.CharmType == charmType)   // No use to apply twice the same charm on a unit : the update of the charm could be tricky if apply only one time the charm.
                    {
                        return false; // DO NOT apply charm on this unit.
                    }
                }
            }
            
            return true; // Apply charm on this unit.
        }

		/// <summary>
		/// Valid for a SKill OR for a FirstOrder.
		/// </summary>
		private void LaunchCharm(TUnit unit)
		{
		   // calledFromSkill becomes true only when the first order is a skill that resolves to
		   // this exact descriptor. In every other case, including a first order that is an
		   // attack, the fallback at the end charms the launcher itself.
		   bool calledFromSkill = false;
		    
		    // Handle Skill.
			if ((unit.FirstOrder != null) && (unit.FirstOrder.OrderType == TAIConst.OrderSkill))
			{
				TOrderWithAll order = unit.FirstOrder as TOrderWithAll;
				// The order's IntValue selects the skill. Comparing its StateOfUnit with this
				// instance stops another skill on the same unit from triggering this charm.
				TSkill skill = unit.UnitType.FindSkillOrNull(unit, order.IntValue);
				
				if (skill.StateOfUnit == this)
				{
				    calledFromSkill = true;
					// Precise Skill : do not pass here if skill is not exactly this skill.
		            if (order.UnitValue != null)
		            {
		                if (Splash != null)
		                {
		                    // The splash is centred on the target unit's position. Killed units in
		                    // the returned list are skipped below.
		                    var list = Splash.RetrieveSortedHitUnitList(order.UnitValue.World, order.UnitValue, order.UnitValue.Position2D, unit.People, DoesUnitHasNotAlreadyThisCharm);
		                    for (int i = 0; i < list.Count; i++)
		                    {
		                        TUnit unitCharmed = list[i];
		                        if (!unitCharmed.Killed)
		                        {
		                        	if (CharmTypeForSplashedUnits != null)
		                        	{
		                        		unitCharmed.LaunchCharm(CharmTypeForSplashedUnits, 0, false, unit);
		                        	}
		                        	else
		                        	{
		                        		unitCharmed.LaunchCharm(CharmType, 0, false, unit);
		                        	}
		                        }
		                    }
		                }
		                
		                if (order.UnitValue != null)
		                {
		                    // The main target always receives CharmType, even when the splashed
		                    // units received CharmTypeForSplashedUnits.
		                    order.UnitValue.LaunchCharm(CharmType, 0, false, unit);
		                }
		            }
		            else if (Splash != null)
		            {
		                // If Destination is zero, the skill was cast on this unit.
		                var list = order.Destination.IsZero()
		                    ? Splash.RetrieveSortedHitUnitList(unit.World, null, order.Unit.Position2D, unit.People, DoesUnitHasNotAlreadyThisCharm)
		                    : Splash.RetrieveSortedHitUnitList(unit.World, null, order.Destination, unit.People, DoesUnitHasNotAlreadyThisCharm);
		                // With no target unit there is no main charm: only splashed units around
		                // the chosen point are charmed, and with no Splash configured the skill
		                // applies nothing.
		                for (int i = 0; i < list.Count; i++)
		                {
							TUnit unitCharmed = list[i];
		                    if (!unitCharmed.Killed)
		                    {
		                    	if (CharmTypeForSplashedUnits != null)
		                    	{
		                    		unitCharmed.LaunchCharm(CharmTypeForSplashedUnits, 0, false, unit);
		                    	}
		                    	else
		                    	{
		                    		unitCharmed.LaunchCharm(CharmType, 0, false, unit);
		                    	}
		                    }
		                }
		            }
		        }
		    }
		    
		    // Can be both a Skill and a FirstOrder Attack !!!
		    if (calledFromSkill == false)
		    {
		    	// Fallback path: the launcher charms itself with CharmType and is also passed as
		    	// the charm's source.
		    	unit.LaunchCharm(CharmType, 0, false, unit);
		    	
	            if (Splash != null)
	            {
	                // This splash is centred on the launcher's own position.
	                var list = Splash.RetrieveSortedHitUnitList(unit.World, unit, unit.Position2D, unit.People, DoesUnitHasNotAlreadyThisCharm);
					for (int i = 0; i < list.Count; i++)
					{
						TUnit unitSplashed = list[i];
	                    if (CharmTypeForSplashedUnits != null)
	                    {
	                    	unitSplashed.LaunchCharm(CharmTypeForSplashedUnits, 0, false, unit);
	                    }
	                    else
	                    {
	                    	unitSplashed.LaunchCharm(CharmType, 0, false, unit);
	                    }
					}
	            }
		    }
		}

		public override global::Common.CommandBase.TCommand GetFX(IGetFXById getFXById)
		{
            var FXCommand = getFXById.GetFX(FX); // Can be NULL.
            return FXCommand;
		}

        public override void ModifyWeapon(TUnit unit, TWeapon weapon)
        {
        }
	
		/// <summary>
		/// Stacks the charm description, the splash description and the splash-specific charm
		/// description, each in a vertical grid. The last one only appears when a splash exists,
		/// which matches the validation rule.
		/// </summary>
		public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
		{
        	var ib = CharmType.GetDoc(getI18NValue);
			if (Splash != null)
			{
				ib = TInterfaceBuilderGrid.EncapsulateInAGridVertical(ib, Splash.GetDoc(getI18NValue));
				if (CharmTypeForSplashedUnits != null)
				{
					ib = TInterfaceBuilderGrid.EncapsulateInAGridVertical(ib, CharmTypeForSplashedUnits.GetDoc(getI18NValue));
				}
			}
			return ib;
        }

        /// <summary>
        /// Scans the unit's charms and asks CharmType whether each one is running. The first match
        /// decides the result and supplies the remaining time. With no charm list it reports not
        /// running, with zero time.
        /// </summary>
        public override bool IsRunning(TSkill skill, TUnit unit, out double remainingTimeOrZeroForInfinite)
        {
            if (unit.CharmListOrNull != null)
            {
                for (int i = 0; i < unit.CharmListOrNull.Count; i++)
                {
                    var charm = unit.CharmListOrNull[i];
                    if (CharmType.IsRunning(charm, out remainingTimeOrZeroForInfinite))
					{
						return true;
					}
                }
            }

            remainingTimeOrZeroForInfinite = 0.0;
            return false;
        }
	}
}
