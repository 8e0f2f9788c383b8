/*
 * Defines two usage types. One enables a skill only while a TConditionOnUnit holds for the unit;
 * the AND type requires two usage types at once and forwards enable checks, use notifications,
 * documentation and mana totals to both children. Usage rules such as mana and reload time can
 * thus be nested into trees.
 */
using System;
using System.Linq;
using Common;
using Common.Unit;
using Common.ODX;
using Common.Avatar;
using Common.Interface;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "ConditionOnUnit", Tip = "Condition to test on Unit.")]
  public class TSkillUsageTypeConditionOnUnit : TSkillUsageType {

    [ODX()]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Condition which must be true to enable skill.")]
    public TConditionOnUnit Condition;

    public TSkillUsageTypeConditionOnUnit() {
    }

    public TSkillUsageTypeConditionOnUnit(TConditionOnUnit condition) {
      Condition=condition;
    }

    protected override bool ProtectedIsEnableNow(TUnit unit, TSkill skill, out double proportionWaitDone) {
      proportionWaitDone=1;
      // A condition has no waiting period, so progress is always reported complete.
      return Condition.IsTrue(unit);
    }

    public override void NotifyUse(TUnit unit, TSkill skill) {
    }

    public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue) {
      // Null lets the AND type show only the other child's documentation.
      return null;
    }

    public override int ManaNeeded() {
      return 0;
    }
  }

  [ODXDoc(Name = "AND", Tip = "Combine two Usage Types.")]
  public class TSkillUsageTypeAnd : TSkillUsageType {

    [ODX()]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Usage Type 1.")]
    public TSkillUsageType UsageType1;

    [ODX()]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Usage Type 2.")]
    public TSkillUsageType UsageType2;

    public TSkillUsageTypeAnd() {
    }

    public TSkillUsageTypeAnd(TSkillUsageType usageType1, TSkillUsageType usageType2) {
      UsageType1=usageType1;
      UsageType2=usageType2;
    }

    protected override bool ProtectedIsEnableNow(TUnit unit, TSkill skill, out double proportionWaitDone) {
      double proportionWaitDone1=1;
      double proportionWaitDone2=1;
      // && short-circuits: if UsageType1 is disabled, UsageType2 is not queried and its proportion
      // stays at the initial 1, so the minimum reflects only the first child.
      bool value=UsageType1.IsEnableNow(unit, skill, out proportionWaitDone1) && UsageType2.IsEnableNow(unit, skill, out proportionWaitDone2);
      // The least advanced child sets the combined progress: 0.4 and 0.9 give 0.4.
      proportionWaitDone=Math.Min(proportionWaitDone1, proportionWaitDone2);
      return value;
    }

    /// <summary>
    /// Both children are told of the use, so each does its own bookkeeping, such as spending mana
    /// or stamping a reload time.
    /// </summary>
    public override void NotifyUse(TUnit unit, TSkill skill) {
      UsageType1.NotifyUse(unit, skill);
      UsageType2.NotifyUse(unit, skill);
    }

    public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue) {
      TInterfaceBuilder builder1=UsageType1.GetDoc(getI18NValue);
      TInterfaceBuilder builder2=UsageType2.GetDoc(getI18NValue);
      // Both docs are stacked vertically; with only one present it is returned alone, and with
      // none the result is null.
      if(builder1!=null && builder2!=null) {
        return TInterfaceBuilderGrid.EncapsulateInAGridVertical(builder1, builder2);
      }
      if(builder1!=null) {
        return builder1;
      }

      return builder2;
    }

    public override int ManaNeeded() {
      // Mana needs add up: a 10 mana child and a reload-time child (0) give 10.
      return UsageType1.ManaNeeded()+UsageType2.ManaNeeded();
    }
  }
}
