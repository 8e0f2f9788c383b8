/*
 * Predicts whether the unit's current shot hits. When the unit's state uses a random roll and has
 * a target, the target's template-based unit type decides from the shooter's agility and the
 * state's stored roll between 0 and 99; other targets count as hit.
 */
using Common.ODX;
using Common.Unit;
using UnitTemplate.Common;
using Common.CommandBase;
using Common.CommandProtocol;
using UnitTemplate.Skill;
using Common.Interface;
using Common.Helper;
using Common.Geom;
using Common.Avatar;
using Common;
using Common.Generic;
using Message.Ressource;
using UnitTemplate.UnitType;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Does Shoot Succeed", Tip = "Test if current shoot will hit target (TRUE) or miss (FALSE).")]
  public class TConditionOnUnitDoesShootSucceed : TConditionOnUnit {

    [ODX()]
    [ODXConstraintIsBoolean(Tip = "If unit is not during shooting.")]
    public bool ResultIfUnitIsInBadState;

    public override bool IsTrue(TUnit unit) {
      if(unit.State!=null && unit.State.StateType.RandomNeeded && unit.State.StateParam!=null && unit.State.StateParam.TargetUnitOrNull()!=null) {
        TUnit target=unit.State.StateParam.TargetUnitOrNull();
        if(target.UnitType is TCommonUnitTypeFromTemplate2) { // Killed unit can be a cadaver
          TCommonUnitTypeFromTemplate2 unitType=target.UnitType as TCommonUnitTypeFromTemplate2;
          return unitType.IsDamageDone(unit, unit.UnitType.RetrieveAgilityOrMinusOne(unit), target, unit.State.RandomIntBetweenZeroAnd99, null);
        }
        return true;
      }
      // Reached with no state, a state needing no roll, no state parameters or no target.
      return ResultIfUnitIsInBadState;
    }
  }
}
