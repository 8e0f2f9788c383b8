/*
 * Target type for skills that run at once with no target. It reports direct execution with a null
 * target, needs no range, uses the unit's own position as the target point, shows a transparent
 * pointer with no mouse FX and the instant-skill icon. Orders go to the base ProtectedSendOrder
 * with their arguments unchanged.
 */
using Common.ODX;
using Common.Unit;
using UnitTemplate.UnitType;
using UnitTemplate.Common;
using Common.CommandProtocol;
using Common.Avatar;
using Message.Ressource;
using Common;
using Common.Generic;
using Common.Geom;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Immediate, no target", Tip = "Skill use is immediate.")]
  public class TSkillTargetTypeNone : TSkillTargetType {

    /// <summary>
    /// True with a null target: execution is direct and nothing is targeted.
    /// </summary>
    public override bool IsDirectExecution(TUnit unit, out TUnit target) {
      target=null;
      return true;
    }

    public override bool IsRangeNecessary {
      get {
        return false;
      }
    }

    public override double RangeToTarget {
      get {
        return 0;
      }
    }

    /// <summary>
    /// With no target, the unit's own position serves as the target point.
    /// </summary>
    public override TVector2D CurrentTargetPosition(TUnit unit, TOrderWithAll orderWithAll) {
      return unit.Position2D;
    }

    public override bool SendOrder(TSkill skill, ISendAIRequest sendAIRequest,
      TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition) {
      return this.ProtectedSendOrder(skill, sendAIRequest, orderGroup, unitList, targetUnit, targetPosition);
    }

    public override int GetMousePointer() {
      return TImageConst.Transparent;
    }

    public override int GetMouseFX() {
      return 0;
    }

    public override int Icon() {
      return TConst.GetSingleton().Image.OutGameGUI.SkillInstant;
    }
  }
}
