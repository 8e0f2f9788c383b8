/*
 * Usage type that never blocks a skill: it is always enabled, reports its wait as fully done (1)
 * and needs no mana.
 */
using Common.Unit;
using Common.ODX;
using Common.Avatar;
using Common.Helper;
using Common.Interface;
using Common.CommandProtocol;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Always available", Tip = "Skill is always available.")]
  public class TSkillUsageTypeAlwaysAvailable : TSkillUsageType {

    protected override bool ProtectedIsEnableNow(TUnit unit, TSkill skill, out double proportionWaitDone) {
      proportionWaitDone=1;
      return true;
    }

    public override int ManaNeeded() {
      return 0;
    }
  }
}
