/*
 * Picks the next state for a mover unit each time it thinks. The unit's situation is checked
 * before its orders, in a fixed priority: a puppet trajectory first, then mesmerize, then the type
 * of its first order. Every state returned is one of the state objects that TUnitTemplateMover
 * creates in its Init. The puppet, mesmerize and skill branches set the state parameter directly.
 * The other branches hand it to the inherited LaunchThink helpers through their out parameter.
 */
using Common;
using Common.Base;
using Common.CommandBase;
using Common.CommandIA;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Protocol;
using Common.Unit;
using Common.World;
using Message;
using Message.Helper;
using Message.Interface;
using Message.Ressource;
using Message.Unit;

namespace UnitTemplate.UnitType
{
   public class TBrainMover : TBrainMoverBase
   {
      /// <summary>
      /// Every branch must assign stateParam, either directly or through a helper's out parameter.
      /// The unit type is cast with "as", so the states come from the TUnitTemplateMover instance
      /// that owns this brain.
      /// </summary>
      protected override global::Common.Unit.TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
      {
         var unitTemplateMover = unit.UnitType as TUnitTemplateMover;
         // Runs before any check, so it happens on every think, whichever branch is taken
         // afterwards.
         this.KillMoveOrder_IFN(unit);
            
         //puppet have priority over everything
         if (unit.PuppetTrajectory != null)
         {
            stateParam = null;
            return unitTemplateMover.StatePuppet;
         }

         //mez have priority over everything too
         if (THelperRootMez.IsMesmerized(unit))
         {
            stateParam = null;
            return unitTemplateMover.StateMesmerized;
         }

         //no order
         if (unit.FirstOrder == null)
         {
            // No order and hold position both go to LaunchThinkNothing with the same two states,
            // so a unit holding position chooses its state exactly like an idle one.
            return this.LaunchThinkNothing(unit, unitTemplateMover.StateDoNothing, unitTemplateMover.StateRooted, out stateParam);
         }

         //hold position
         if (unit.FirstOrder.OrderType == TAIConst.OrderHoldPosition)
         {
            return this.LaunchThinkNothing(unit, unitTemplateMover.StateDoNothing, unitTemplateMover.StateRooted, out stateParam);
         }

         //special skill
         if (unit.FirstOrder.OrderType == TAIConst.OrderSkill)
         {
            var orderWithInt = unit.FirstOrder as TOrderWithAll;
            // The order's IntValue is the skill index; FindSkillOrNull in the base type returns
            // null when the list is missing or the index is out of range.
            TSkill skill = unit.UnitType.FindSkillOrNull(unit, orderWithInt.IntValue);

            //1) go to target
            //2) use skill
            if (skill.StateOfUnit.IsSpecificState)
            {
               // Two-step skill: while range matters and the unit is farther than RangeToTarget,
               // it walks toward the target's current position, and the check repeats on later
               // thinks. For example, with range 5, a distance of 8 picks the move state, and a
               // distance of exactly 5 is not greater, so it picks the skill.
               if (skill.TargetType.IsRangeNecessary &&
                   THelperGeom.Distance2D(unit.Position2D, skill.CurrentTargetPosition(unit, orderWithInt)) > skill.TargetType.RangeToTarget)
               {
                  return this.LaunchThinkGoTo(unit, skill.CurrentTargetPosition(unit, orderWithInt), unitTemplateMover.StateMove, unitTemplateMover.StateRooted, out stateParam);
               }
               else
               {
                  // Rooted and free units get the same parameter, built from the order's unit,
                  // skill index and destination; only the chosen state differs.
                  if (THelperRootMez.IsRooted(unit))
                  {
                     stateParam = new TStateParamAll(orderWithInt.UnitValue, orderWithInt.IntValue, orderWithInt.Destination);
                     return unitTemplateMover.StateSkillRooted;
                  }
                  else
                  {
                     stateParam = new TStateParamAll(orderWithInt.UnitValue, orderWithInt.IntValue, orderWithInt.Destination);
                     return unitTemplateMover.StateSkill;
                  }
               }
            }
            else
            {
               // A skill whose state is not specific does not drive the state here, so the unit
               // takes the idle or rooted state.
               return this.LaunchThinkNothing(unit, unitTemplateMover.StateDoNothing, unitTemplateMover.StateRooted, out stateParam);
            }
         }
         //follow unit
         else if (unit.FirstOrder.OrderType == TAIConst.OrderFollowUnit)
         {
            TUnit unitToFollow = (unit.FirstOrder as TOrderWithUnit).UnitValue;
            // LaunchThinkNothingOrFollowUnit receives the idle, move and rooted states and chooses
            // among them for the followed unit.
            return this.LaunchThinkNothingOrFollowUnit(unit, unitToFollow, unitTemplateMover.StateDoNothing, unitTemplateMover.StateMove, unitTemplateMover.StateRooted, out stateParam);
         }
         //simple move
         else
         {
            // Every other order type, including guard position and move-and-attack, is read as an
            // order that carries a destination and goes to the move state.
            TOrderWithDestination orderWithPosition = unit.FirstOrder as TOrderWithDestination;
            return this.LaunchThinkGoTo(unit, orderWithPosition.Destination, unitTemplateMover.StateMove, unitTemplateMover.StateRooted, out stateParam);
         }
      }
   }
}
