/*
 * Picks the next state type for an avatar unit each time it thinks, from its order, its current
 * weapon and what its scanner sees. It first drops a reached move order through the base class. It
 * then gathers a target to shoot, a target to walk to and, when neither exists, an alarm point.
 * Puppet and mesmerized checks come next and override everything else. The rest dispatches on the
 * first order's type, and most branches end in a shoot, use-artifact, skill, move or idle state,
 * with a rooted variant chosen when the unit is rooted. The returned state parameter carries the
 * target unit, position or skill data the chosen state needs.
 */
using System.Linq;
using Common;
using Common.Unit;
using Common.Geom;
using Common.Helper;

namespace UnitTemplate.UnitType
{
  /// <summary>
  /// A brain for an UnitType given to a play character.
  /// </summary>
  public class TBrainAvatar : TBrainMoverBase
  {
    /// <summary>
    /// The unit filter
    /// </summary>
    private global::Common.Filter.TUnitFilterInjured m_UnitFilterInjured;

    #region Public Methods
    /// <summary>
    /// Constructor.
    /// </summary>
    public TBrainAvatar()
    {
      // Built once per brain and reused on every think call. It decides whether a unit counts as
      // an injured heal target, for scanner picks and for the self-heal, artifact and attack-order
      // checks below.
      m_UnitFilterInjured = new global::Common.Filter.TUnitFilterInjured(true);
    }
    #endregion

    #region Protected Methods/Think
    /// <summary>
    /// Launch the appropriate action.
    /// </summary>
    protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
    {
      // The template supplies the weapon, the reaction radius and every state returned below, so
      // the unit type is expected to be an avatar template.
      TUnitTemplateAvatar templateMe = unit.UnitType as TUnitTemplateAvatar;

      // Runs before FirstOrder is read below, so a move order already close enough to its
      // destination is killed first.
      KillMoveOrder_IFN(unit);
      // Both stay null when the unit has no scanner. Later code shoots at targetScan and walks
      // toward targetGo.
      TUnit targetScan = null, targetGo = null;
      TWeapon weapon = templateMe.GetWeapon(unit);
      // Mana is only checked when the weapon costs some. For example, a cost of 0 passes even with
      // no mana, while a cost of 10 needs at least 10 mana.
      bool manaOK = weapon.ManaCost == 0 || (weapon.ManaCost <= THelperMana.GetMana(unit));
      // 1. Find the enemy around
      if (unit.Scanner != null)
      {
        // A healing weapon makes the scanner pick friends that pass the injured filter instead of
        // enemies.
        if (weapon.IsHealingWeapon)
        {
          unit.Scanner.BestFriendTargetFromScanner(unit, m_UnitFilterInjured, weapon.IsShootNotDirect,
          templateMe.UnitTemplateData.ReactionRadius,
          out targetScan, out targetGo);
        }
        else
        {
          unit.Scanner.BestEnemyTargetFromScanner(unit, weapon,
          templateMe.UnitTemplateData.ReactionRadius,
          out targetScan, out targetGo);
        }
      }

      TVector2D positionGo = TVector2D.Null;
      // An alarm point is only looked up when the scanner found nothing and the unit's AI may
      // think. Otherwise positionGo stays Null, which the later IsNull checks read as no alarm
      // point.
      if (targetGo == null && targetScan == null && !unit.NoThinkingAI)
      {
        // The search radius depends on danger zone and health, as computed in the base class.
        double alarmDistance = CalculateAlarmDistance(unit, templateMe.UnitTemplateData.ReactionRadius);
        positionGo = unit.People.AlarmPointGIS.GetClosestOrNull(unit.Position2D,
          alarmDistance,
          unit.World.Scheduler.GameTimeInSeconds, unit.GameTimeLastReceivedOrder);
      }

      // 2. Puppet
      if (unit.PuppetTrajectory != null)
      {
        // Puppet and mesmerized are checked after the scans but before any order, so these states
        // win over every order.
        stateParam = null;
        return templateMe.StatePuppet;
      }

      // Mesmerized
      if (THelperRootMez.IsMesmerized(unit))
      {
        stateParam = null;
        return templateMe.StateMesmerized;
      }

      // 3. No order => attack closest unit or go to closest alarm point
      if (unit.FirstOrder == null)
      {
        // With no order the priority is: shoot the scanner target, walk to the move target, walk
        // to an alarm point, heal self, else idle.
        if (targetScan != null)
        {
          if (manaOK)
          {
            if (THelperRootMez.IsRooted(unit))
            {
              stateParam = new TStateParamUnit(targetScan);
              return templateMe.StateShootRooted;
            }

            stateParam = new TStateParamUnit(targetScan);
            return templateMe.StateShoot;

          }
          else
          {
            // Out of mana with a target in sight, the unit idles instead of falling through to
            // targetGo or an alarm point.
            return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
          }
        }
        if (targetGo != null)
        {
          return LaunchThinkGoTo(unit, targetGo, templateMe.StateMoveAndAttack, templateMe.StateRooted, out stateParam);
        }
        if (!positionGo.IsNull())
        {
          return LaunchThinkGoTo(unit, positionGo, templateMe.StateMoveAndAttack, templateMe.StateRooted, out stateParam);
        }
        // Self-heal needs mana, a healing weapon, the unit itself passing the injured filter and
        // thinking AI enabled. The unit is passed as its own target.
        if (manaOK && weapon.IsHealingWeapon && m_UnitFilterInjured.KeepUnit(unit) && !unit.NoThinkingAI)
        {
          // Healing self 
          if (THelperRootMez.IsRooted(unit))
          {
            stateParam = new TStateParamUnit(unit);
            return templateMe.StateShootRooted;
          }

          stateParam = new TStateParamUnit(unit);
          return templateMe.StateShoot;
        }

        return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
      }

      // 4. With first order
      // 4.1 move order => attack closest unit or continue to go to obj
      if (unit.FirstOrder.OrderType == TAIConst.OrderMoveAndAttackWithDestination
        || unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition)
      {
        // Only guard orders prune targets; a move-and-attack order keeps whatever the scans found.
        if (unit.FirstOrder.OrderType == TAIConst.OrderGuardPosition)
        {
          // Only forward to the near objectif if I'm a player, else if strong enought
          if (unit.People.IsPlayer || THelperPV.GetPVProportion(unit) > 0.5)
          {
            // A player unit, or one above half its PV, drops each target or alarm point that is
            // both far from the guarded destination and not close to itself. With ReactionRadius
            // 10, an enemy 25 from the destination and 6 from the unit is dropped (25 > 20 and 6 >
            // 5), but one only 4 from the unit is kept.
            TVector2D destination = (unit.FirstOrder as TOrderWithDestination).Destination;
            // Scanner target far from destination => go to objective
            if (targetScan != null
              && THelperGeom.Distance2D(targetScan.Position2D, destination) > 2.0 * templateMe.UnitTemplateData.ReactionRadius
              && THelperGeom.Distance2D(targetScan.Position2D, unit.Position2D) > 0.5 * templateMe.UnitTemplateData.ReactionRadius
              )
            {
              targetScan = null;
            }
            // Navigator target far from destination => go to objective
            if (targetGo != null
              && THelperGeom.Distance2D(targetGo.Position2D, destination) > 2.0 * templateMe.UnitTemplateData.ReactionRadius
              && THelperGeom.Distance2D(targetGo.Position2D, unit.Position2D) > 0.5 * templateMe.UnitTemplateData.ReactionRadius
              )
            {
              targetGo = null;
            }

            // Alarm point far from destination => go to objective
            if (!positionGo.IsNull()
              && THelperGeom.Distance2D(positionGo, destination) > 2.0 * templateMe.UnitTemplateData.ReactionRadius
              && THelperGeom.Distance2D(positionGo, unit.Position2D) > 0.5 * templateMe.UnitTemplateData.ReactionRadius
              )
            {
              positionGo = TVector2D.Null;
            }
          }
        }

        // For both order types, a scanner or move target diverts the unit only with enough mana.
        // Without it, the unit keeps walking to the order's destination.
        if (targetScan != null)
        {
          if (manaOK)
          {
            if (THelperRootMez.IsRooted(unit))
            {
              stateParam = new TStateParamUnit(targetScan);
              return templateMe.StateShootRooted;
            }
            stateParam = new TStateParamUnit(targetScan);
            return templateMe.StateShoot;
          }
          else
          {
            TOrderWithDestination orderD = unit.FirstOrder as TOrderWithDestination;
            return LaunchThinkGoTo(unit, orderD.Destination, templateMe.StateMoveAndAttack, templateMe.StateRooted, out stateParam);
          }
        }
        if (targetGo != null)
        {
          if (manaOK)
          {
            return LaunchThinkGoTo(unit, targetGo, templateMe.StateMoveAndAttack, templateMe.StateRooted, out stateParam);
          }
          else
          {
            TOrderWithDestination orderD = unit.FirstOrder as TOrderWithDestination;
            return LaunchThinkGoTo(unit, orderD.Destination, templateMe.StateMoveAndAttack, templateMe.StateRooted, out stateParam);
          }
        }
        if (!positionGo.IsNull())
        {
          return LaunchThinkGoTo(unit, positionGo, templateMe.StateMoveAndAttack, templateMe.StateRooted, out stateParam);
        }
        // Avatar at older order destination
        TOrderWithDestination orderD2 = unit.FirstOrder as TOrderWithDestination;
        // 0.2 is the arrival tolerance. At 0.15 from the destination the unit idles; at 0.3 it
        // walks on.
        if (THelperGeom.Distance2D(unit.Position2D, orderD2.Destination) < 0.2)
        {
          return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
        }
        return LaunchThinkGoTo(unit, orderD2.Destination, templateMe.StateMoveAndAttack, templateMe.StateRooted, out stateParam);

      }
      // 4.2 UseUnit => if ok use else follow unit until ok
      if (unit.FirstOrder.OrderType == TAIConst.OrderUseUnit)
      {
        TUnit targetUnit = (unit.FirstOrder as TOrderWithUnit).UnitValue;
        // Within 1.4 of the unit to use, this method only returns an idle state. Farther away, the
        // unit follows the target with the plain move state.
        if (THelperGeom.Distance2D(unit.Position2D, targetUnit.Position2D) <= 1.4)
        {
          return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
        }
        {
          return LaunchThinkGoTo(unit, targetUnit, templateMe.StateMove, templateMe.StateRooted, out stateParam);
        }
      }
      // 4.3 UseArtifactOnUnit => if targetOK use else follow unit until ok
      if (unit.FirstOrder.OrderType == TAIConst.OrderUseArtifactOnUnit)
      {
        TUnit targetUnit = (unit.FirstOrder as TOrderWithUnitAndInt).UnitValue;
        int artifactId = (unit.FirstOrder as TOrderWithUnitAndInt).IntValue;
        global::Common.Avatar.TArtifact artifact = (unit.UnitType as TUnitTemplateAvatar).RessourceLoader.GetArtifact(artifactId);
        // The artifact's first weapon replaces the template weapon for this order, and mana is
        // recomputed for it. An artifact with no weapon counts as affordable.
        weapon = artifact.GetWeaponOrNull(0);
        manaOK = weapon == null || weapon.ManaCost == 0 || (weapon.ManaCost <= THelperMana.GetMana(unit));

        // An artifact without a weapon is used at once. Otherwise the target must be shootable
        // from here and, for a healing weapon, pass the injured filter; if not, the unit moves
        // toward the target.
        if (weapon == null
          || (unit.Scanner != null
          && unit.Scanner.CanShootAt(unit, targetUnit, weapon)
          && (!weapon.IsHealingWeapon || m_UnitFilterInjured.KeepUnit(targetUnit))))
        {
          if (manaOK)
          {
            if (THelperRootMez.IsRooted(unit))
            {
              stateParam = new TStateParamUnitAndInt(targetUnit, artifactId);
              return templateMe.StateUseArtifactRooted;
            }
            stateParam = new TStateParamUnitAndInt(targetUnit, artifactId);
            return templateMe.StateUseArtifact;
          }
          return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
        }
        {
          return LaunchThinkGoTo(unit, targetUnit, templateMe.StateMoveToAttack, templateMe.StateRooted, out stateParam);
        }
      }
      // 4.4 AttackUnit
      if (unit.FirstOrder.OrderType == TAIConst.OrderAttackUnit || unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce)
      {
        TUnit targetUnit = (unit.FirstOrder as TOrderWithUnit).UnitValue;
        // Covers both the repeated and the once attack orders with the template weapon. If the
        // target can't be shot from here, the unit moves toward it.
        if (unit.Scanner != null && unit.Scanner.CanShootAt(unit, targetUnit, weapon))
        {
          if (!weapon.IsHealingWeapon || m_UnitFilterInjured.KeepUnit(targetUnit))
          {
            if (manaOK)
            {
              if (THelperRootMez.IsRooted(unit))
              {
                stateParam = new TStateParamUnit(targetUnit);
                return templateMe.StateShootRooted;
              }
              stateParam = new TStateParamUnit(targetUnit);
              return templateMe.StateShoot;
            }
            return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
          }
          else
          { // Healing weapon and full life
            return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
          }
        }
        {
          return LaunchThinkGoTo(unit, targetUnit, templateMe.StateMoveToAttack, templateMe.StateRooted, out stateParam);
        }
      }
      // 4.5 Skill
      // 4.5.1 MoveStateSkill => If target or direction OK cast else go
      // 4.5.2 Regular state skill => Go then do skill
      // 4.5.3 Regular unit skill => if targetOK use else follow unit until ok
      if (unit.FirstOrder.OrderType == TAIConst.OrderSkill)
      {
        TOrderWithAll orderAll = unit.FirstOrder as TOrderWithAll;
        TSkill skillInfo = unit.UnitType.FindSkillOrNull(unit, orderAll.IntValue);
        // The skill is found by the order's int value. A skill with its own specific state is cast
        // through StateSkill when it needs no range or is already in range. Otherwise the unit
        // walks to the skill's current target position.
        if (skillInfo.StateOfUnit.IsSpecificState)
        {
          if (skillInfo.TargetType.IsRangeNecessary
            && THelperGeom.Distance2D(unit.Position2D, skillInfo.CurrentTargetPosition(unit, orderAll))
            > skillInfo.TargetType.RangeToTarget)
          {// 4.5.2 Regular state skill => Go then do skill 
            return LaunchThinkGoTo(unit, skillInfo.CurrentTargetPosition(unit, orderAll), templateMe.StateMoveToAttack, templateMe.StateRooted, out stateParam);
          }
          else // 4.5.1 MoveStateSkill => If target or direction OK cast
          {
            if (THelperRootMez.IsRooted (unit))
            {
              stateParam = new TStateParamAll(orderAll.UnitValue, orderAll.IntValue, orderAll.Destination);
              return templateMe.StateSkillRooted;
            }
            stateParam = new TStateParamAll(orderAll.UnitValue, orderAll.IntValue, orderAll.Destination);
            return templateMe.StateSkill;
          }
        }

        // Attack unit? 
        if (orderAll.UnitValue != null)
        { // 4.5.3 Regular unit skill => if targetOK use else follow unit until ok
          TUnit targetUnit = orderAll.UnitValue;
          // Skills without a specific state fall back to the template weapon: orders with a unit
          // shoot that unit, orders without one shoot the destination.
          if (weapon.IsHealingWeapon == false)
          {
            if (unit.Scanner != null && unit.Scanner.CanShootAt(unit, targetUnit, weapon))
            {
              if (manaOK)
              {
                if (THelperRootMez.IsRooted(unit))
                {
                  stateParam = new TStateParamUnit(targetUnit);
                  return templateMe.StateShootRooted;
                }

                stateParam = new global::Common.Unit.TStateParamUnit(targetUnit);
                return templateMe.StateShoot;
              }
              else
              {
                return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
              }
            }
            else
            {
              return LaunchThinkGoTo(unit, targetUnit.Position2D, templateMe.StateMoveToAttack, templateMe.StateRooted, out stateParam);
            }
          }
          else // Healing Weapon
          {
            // Healing needs only weapon range, not a clear shot, and a unit targeting itself
            // qualifies whenever it has mana. Out of range, the unit idles instead of moving
            // closer.
            if (manaOK && ((unit.Scanner != null && unit.Scanner.IsInWeaponRange(unit, targetUnit, weapon)) || unit == targetUnit))
            {
              if (THelperRootMez.IsRooted(unit))
              {
                stateParam = new TStateParamUnit(targetUnit);
                return templateMe.StateShootRooted;
              }
              stateParam = new TStateParamUnit(targetUnit);
              return templateMe.StateShoot;

            }
            else
            {
              return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
            }
          }
        }
        else // 4.5.1 MoveStateSkill => If target or direction OK cast else go
        {
          TVector2D destination = orderAll.Destination;
          if (weapon.IsHealingWeapon == false)
          {
            if (unit.Scanner != null && unit.Scanner.CanShootAt(unit, destination, weapon))
            {
              if (manaOK)
              {
                if (THelperRootMez.IsRooted(unit))
                {
                  stateParam = new TStateParamPosition(destination);
                  return templateMe.StateShootRooted;
                }
                stateParam = new TStateParamPosition(destination);
                return templateMe.StateShoot;
              }
              return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
            }
            else
            {
              return LaunchThinkGoTo(unit, destination, templateMe.StateMoveToAttack, templateMe.StateRooted, out stateParam);
            }
          }
          else // Healing weapon
          {
            // Position healing likewise idles when out of range or mana, while the damage branch
            // above walks to the destination.
            if (manaOK && unit.Scanner != null && unit.Scanner.IsInWeaponRange(unit, destination, weapon))
            {
              if (THelperRootMez.IsRooted(unit))
              {
                stateParam = new TStateParamPosition(destination);
                return templateMe.StateShootRooted;
              }
              stateParam = new TStateParamPosition(destination);
              return templateMe.StateShoot;
            }
            else
            {
              return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
            }
          }
        }
      }

      // 4.6 hold => nothing to do
      if (unit.FirstOrder.OrderType == TAIConst.OrderHoldPosition)
      {
        // Hold position shoots a scanner target but never walks toward targetGo or an alarm point.
        if (targetScan != null)
        {
          if (manaOK)
          {
            if (THelperRootMez.IsRooted(unit))
            {
              stateParam = new TStateParamUnit(targetScan);
              return templateMe.StateShootRooted;
            }
            stateParam = new TStateParamUnit(targetScan);
            return templateMe.StateShoot;
          }
          else
          {
            return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
          }
        }
        return LaunchThinkNothing(unit, templateMe.StateDoNothing, templateMe.StateRooted, out stateParam);
      }

      {
        // Any other order type is read as an order with a destination, and the unit moves there
        // with the plain move state.
        TOrderWithDestination orderD = unit.FirstOrder as TOrderWithDestination;
        return LaunchThinkGoTo(unit, orderD.Destination, templateMe.StateMove, templateMe.StateRooted, out stateParam);
      }
    }

    #endregion
  }
}
