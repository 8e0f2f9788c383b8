/*
 * Skill state that temporarily lifts fog of war around a point for the caster's people. Its
 * waiting command is a single call to RemoveFOW. RemoveFOW acts only when the unit's first order
 * is a skill that resolves to this descriptor, and then creates a fog-removal unit through
 * THelperFOW using DurationInSeconds and Radius. The state never reports itself as running and
 * leaves weapons unchanged.
 */
using Common.Avatar;
using Common.CommandBase;
using Common.CommandIA;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common;

namespace UnitTemplate.Skill
{
    [ODXDoc(Name="Remove Fog Of War", Tip="Remove Fog Of War around target position.")]
    public class TStateDescriptorRemoveFogOfWar : TStateDescriptor
	{
		[ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositive(Tip="Radius;")]
		public double Radius;
		
		[ODXAttribute]
        [ODXConstraintIsDoubleStrictlyPositive(Tip="Duration in seconds.")]
		public double DurationInSeconds;
		
        public TStateDescriptorRemoveFogOfWar()
        {
        }
        
        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            return new TInterfaceBuilderTranslatedText("Temporary remove Fog Of War", true, false);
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

        public override global::Common.CommandBase.TCommand ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, IGetFXById getFXById)
        {
            return new TCommandCallFunctionWithUnit(RemoveFOW);
        }

        /// <summary>
        /// Returns a 1-millisecond wait instead of looking up an FX, so the state's effect command
        /// finishes almost at once.
        /// </summary>
        public override TCommand GetFX(IGetFXById getFXById)
        {
            return new TCommandWait(0.001);
        }

        private void RemoveFOW(TUnit unit)
        {
            if ((unit.FirstOrder != null) && (unit.FirstOrder.OrderType == TAIConst.OrderSkill))
            {
                TOrderWithAll to = unit.FirstOrder as TOrderWithAll;

                TSkill skill = unit.UnitType.FindSkillOrNull(unit, to.IntValue);

                // Comparing the resolved skill's state with this instance keeps other skills on
                // the same unit from lifting fog through this descriptor.
                if (skill.StateOfUnit == this)
                {
                	// Centres on the target unit's current position when the order names one;
                	// otherwise on the order's Destination point.
                	if (to.UnitValue != null)
                	{
                		THelperFOW.CreateFOWUnitOnMaster(unit.World, unit.People, to.UnitValue.Position2D, DurationInSeconds, Radius);
                	}
                	else
                	{
                		THelperFOW.CreateFOWUnitOnMaster(unit.World, unit.People, to.Destination, DurationInSeconds, Radius);
                	}
                }
            }
        }

        public override bool IsRunning(TSkill skill, TUnit unit, out double remainingTimeOrZeroForInfinite)
        {
            remainingTimeOrZeroForInfinite = 0.0;
            return false;
        }
        
        public override void ModifyWeapon(TUnit unit, TWeapon weapon)
        {
        }
	}
}
