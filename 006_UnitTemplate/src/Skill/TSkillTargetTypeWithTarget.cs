/*
 * Abstract base for target types where a target must be chosen. It never executes directly, takes
 * its range, RTS mouse pointer image and ground FX from configured fields, and shows the
 * with-target skill icon.
 */
using System;
using System.Linq;
using Common.Unit;
using Common.ODX;
using UnitTemplate.Common;
using Common.CommandProtocol;
using UnitTemplate.UnitType;
using Common.Avatar;
using Message.Ressource;
using Common;
using Common.Geom;

namespace UnitTemplate.Skill {
  public abstract class TSkillTargetTypeWithTarget : TSkillTargetType {

    [ODX()]
    [ODXConstraintIsDoublePositiveOrZero(Tip = "Maximum distance from target to use Skill, or Zero for infinite")]
    public double Range;

    [ODX()]
    [ODXConstraintIsImage(Tip = "RTS mouse pointer.")]
    public int MousePointer;

    [ODX()]
    [ODXConstraintIsFXNullOrInfinite(Tip = "FX to play on ground at mouse position")]
    public int MouseFX;

    public TSkillTargetTypeWithTarget() {
    }

    public TSkillTargetTypeWithTarget(int mousePointer, int mouseFX) {
      this.MousePointer=mousePointer;
      this.MouseFX=mouseFX;
    }

    public override int GetMousePointer() {
      return MousePointer;
    }

    public override int GetMouseFX() {
      return MouseFX;
    }

    public override bool IsDirectExecution(TUnit unit, out TUnit target) {
      target=null;
      return false;
    }

    /// <summary>
    /// A Range of 0 means unlimited, so no range check is needed; Range 5 requires being within 5
    /// of the target.
    /// </summary>
    public override bool IsRangeNecessary {
      get {
        return Range>0;
      }
    }

    public override double RangeToTarget {
      get {
        return Range;
      }
    }

    public override int Icon() {
      return TConst.GetSingleton().Image.OutGameGUI.SkillWithTarget;
    }
  }
}
