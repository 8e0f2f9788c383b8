/*
 * Target type for skills cast on the launching unit itself. It reports direct execution with the
 * unit as its own target, needs no range, uses the unit's position as target point, and shows a
 * transparent pointer, no mouse FX and the instant-skill icon.
 */
using System;
using System.Linq;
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
  [ODXDoc(Name = "Unit self", Tip = "Skill is used on launching unit.")]
  public class TSkillTargetTypeSelf : TSkillTargetType {

    public override bool IsDirectExecution(TUnit unit, out TUnit target) {
      target=unit;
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

    public override TVector2D CurrentTargetPosition(TUnit unit, TOrderWithAll orderWithAll) {
      return unit.Position2D;
    }

    public override bool SendOrder(TSkill skill, ISendAIRequest sendAIRequest,
      TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition) {
      // An empty unit list counts as success with nothing sent; otherwise the first listed unit
      // replaces targetUnit, so the list [A, B] sends an order targeting A.
      return unitList.Count<=0 || this.ProtectedSendOrder(skill, sendAIRequest, orderGroup, unitList, unitList[0], targetPosition);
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
