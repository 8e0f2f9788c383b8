/*
 * Defines two state descriptors. The visual one has no effect on play: it is running while the
 * unit's first order is a skill order naming this skill, cannot interrupt, waits for as long as
 * its FX lasts, and reports cancel progress from the order's age against the FX duration. The
 * abstract no-state base marks states that are neither specific nor carry a waiting command or FX.
 */
using Common.Unit;
using Common.ODX;
using UnitTemplate.Common;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Avatar;
using Common;
using Common.Helper;
using Common.Interface;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Specific Visual State", Tip = "No real effect on game, only visual behaviour.")]
  public class TStateDescriptorOnlyVisual : TStateDescriptor{

    [ODX()]
    [ODXConstraintIsFXInfiniteOrConstantAndNotZero(Tip="FX to play on unit.")]
    public int FX;

    [ODX()]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Graphic Category")]
    public TWeaponGraphicCategory WeaponGraphicCategory;

    public override bool CanInterrupt {get{ return false;} }

    public override TWeaponGraphicCategory GetGraphicCategory() {
      return WeaponGraphicCategory;
    }

    public override bool IsSpecificState {get{ return true;}}

    public override  bool IsSpecificWeapon {get{ return true;}}

    public override bool IsRunning(TSkill skill, TUnit unit, out double remainingTimeOrZeroForInfinite) {
      // Remaining time is always reported as 0.
      remainingTimeOrZeroForInfinite=0;
      // Not running unless the first order exists and is a skill order; the order value holds the skill
      // index.
      TOrderWithAll firstOrder=unit.FirstOrder as TOrderWithAll;
      if(firstOrder==null || unit.FirstOrder.OrderType!=TAIConst.OrderSkill) return false;
      TSkill currentSkill=unit.UnitType.FindSkillOrNull(unit, firstOrder.IntValue);
      return skill==currentSkill;
    }

    /// <summary>
    /// Cancellation is allowed only while this skill's order is the unit's first order.
    /// </summary>
    public override bool IsCancellableNow(TUnit unit, TSkill skill, IGetFXById getFXById, out double proportionWaitDone) {
      TCommand command=getFXById.GetFX(FX);
      TTimeInterval ti=command.GetScheduleData();
      if(unit.FirstOrder!=null && unit.FirstOrder.OrderType==TAIConst.OrderSkill) {
        TSkill currentSkill=unit.UnitType.FindSkillOrNull(unit, (unit.FirstOrder as TOrderWithAll).IntValue);
        if(skill==currentSkill) {
          // An infinite FX can be cancelled at once with full progress.
          if(ti.IsInfinite){
            proportionWaitDone=1;
            return true;
          } else {
            // Progress is the order's age over the FX's maximum duration, clamped: an FX of 2s
            // with an order received 0.5s ago gives 0.25, received 3s ago gives 1.
            proportionWaitDone=(unit.World.Scheduler.GameTimeInSeconds-unit.FirstOrder.ReceivedTime)/ti.MaxDuration;
            if(proportionWaitDone<0)proportionWaitDone=0;
            if(proportionWaitDone>1)proportionWaitDone=1;
            return true;
          }
        } else {
          // A different skill's order is first, so this one cannot be cancelled.
          proportionWaitDone=0;
          return false;
        }
      }

      // The first order is missing or is not a skill order.
      proportionWaitDone=0;
      return false;
    }

    /// <summary>
    /// The wait lasts the FX's maximum duration; an infinite FX gives a TCommandSleep instead of a
    /// timed wait.
    /// </summary>
    public override TCommand ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, IGetFXById getFXById) {
      TCommand command=getFXById.GetFX(FX);
      TTimeInterval ti=command.GetScheduleData();
      if(ti.IsInfinite) {
        return new TCommandSleep();
      } else {
        return new TCommandWait(ti.MaxDuration);
      }
    }

    public override TCommand GetFX(IGetFXById getFXById) {
      TCommand command=getFXById.GetFX(FX);
      return command;
    }

    /// <summary>
    /// Visual only, so the weapon is left unchanged.
    /// </summary>
    public override void ModifyWeapon(TUnit unit, TWeapon weapon) {
    }

    public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue) {
      return null;
    }
  }

  /// <summary>
  /// Base for descriptors that put the unit in no specific state: no specific state or weapon, and
  /// null for both the waiting command and the FX.
  /// </summary>
  public abstract class TStateDescriptorNoState : TStateDescriptor{
    public override bool IsSpecificState {get{ return false;} }

    public override bool IsSpecificWeapon {get{ return false;} }

    public override TCommand ProtectedCreateWaitingCommandOnMasterOrSlaveOnly(TUnit unit, double nbSecondAlreadyElapsed, IGetFXById getFXById) {
      return null;
    }

    public override TCommand GetFX(IGetFXById getFXById) {
      return null;
    }
  }
}
