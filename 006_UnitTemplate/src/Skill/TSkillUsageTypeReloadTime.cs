/*
 * Usage type enforcing a cooldown. NotifyUse stamps the game time of the last use into a
 * synchronized box kept per unit and keyed by the skill's index; ProtectedIsEnableNow compares the
 * current game time with that stamp plus ReloadTime. Before the first use there is no box and the
 * skill counts as ready.
 */
using System;
using Common.Unit;
using Common.ODX;
using Common.Avatar;
using Common.Helper;
using Common.Interface;
using Message.Ressource;
using Common.CommandProtocol;
using System.Globalization;
using Common.Generic;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Reload Time", Tip = "Skill needs to be reloaded after use.")]
  public class TSkillUsageTypeReloadTime : TSkillUsageType {

    [ODX()]
    [ODXConstraintIsDoubleStrictlyPositive(Tip = "Reload time in seconds.")]
    public double ReloadTime; // reload time in seconds

    public TSkillUsageTypeReloadTime() {
    }

    public TSkillUsageTypeReloadTime(double reloadTime) {
      ReloadTime=reloadTime;
    }

    protected override bool ProtectedIsEnableNow(TUnit unit, TSkill skill, out double proportionWaitDone) {
      // Unlike NotifyUse no factory is passed here; a null result is handled below as never used.
      TBox<double> dateLastUseSync=unit.World.GetOrCreateUnitFreeObjectSynchronized<TBox<double>>(unit, "TSkillUsageTypeReloadTime"+unit.UnitType.FindIndexOfSkill(unit, skill), null);
      if(dateLastUseSync!=null) {
        // Both methods lock the same box, so the stamp is read and written under the same lock.
        double dateLastUse; lock(dateLastUseSync) {
          dateLastUse=dateLastUseSync.Object;
          // Progress is elapsed time over ReloadTime, clamped to [0,1]: with ReloadTime 4, used at
          // 10 and now 11, it is 0.25 and the skill is disabled; at 14 it is 1 and enabled.
          proportionWaitDone=(unit.World.Scheduler.GameTimeInSeconds-dateLastUse)/ReloadTime;
          if(proportionWaitDone<0)proportionWaitDone=0;
          if(proportionWaitDone>1)proportionWaitDone=1;

          return unit.World.Scheduler.GameTimeInSeconds>=dateLastUse+ReloadTime;
        }
      }

      proportionWaitDone=1;
      return true;
    }

    public override void NotifyUse(TUnit unit, TSkill skill) {
      // The key must match the one built in ProtectedIsEnableNow, or the stamp would never be
      // found.
      TBox<double> dateLastUseSync=unit.World.GetOrCreateUnitFreeObjectSynchronized<TBox<double>>(unit, "TSkillUsageTypeReloadTime"+unit.UnitType.FindIndexOfSkill(unit, skill), delegate() {
        return new TBox<double>();
      });

      lock(dateLastUseSync) {
        dateLastUseSync.Object=unit.World.Scheduler.GameTimeInSeconds;
      }
    }

    public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue) {
      TInterfaceBuilderNotTranslatedText text = new TInterfaceBuilderNotTranslatedText();
      // Invariant culture keeps a decimal point regardless of locale, e.g. " 1.5s".
      text.Text=" "+ReloadTime.ToString(CultureInfo.InvariantCulture)+"s";

      return TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(
        new TInterfaceBuilderImage(){ Image=TConst.GetSingleton().Image.Unit.ReloadTimeIcon, Width=20, Height=20},
        text
      );
    }

    public override int ManaNeeded() {
      return 0;
    }
  }
}
