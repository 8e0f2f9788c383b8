/*
 * Usage type that enables a skill only when the unit has mana and holds at least Mana, and spends
 * that amount on use. How the spending happens depends on whether the skill has a specific state
 * and whether the unit is the master; GetDoc shows the cost beside the mana icon.
 */
using System;
using Common.Unit;
using UnitTemplate.Common;
using Common.ODX;
using Common.Helper;
using Common.Interface;
using Common.Avatar;
using Message.Ressource;
using Common.CommandProtocol;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Mana Needed", Tip = "Skill needs mana to be used.")]
  public class TSkillUsageTypeManaNeeded : TSkillUsageType {

    [ODX()]
    [ODXConstraintIsIntStrictlyPositive(Tip = "Mana needed.")]
    public int Mana;

    public TSkillUsageTypeManaNeeded() {
    }

    public TSkillUsageTypeManaNeeded(int mana) {
      Mana=mana;
    }

    protected override bool ProtectedIsEnableNow(TUnit unit, TSkill skill, out double proportionWaitDone) {
      proportionWaitDone=1;
      // !(x<Mana) means at least Mana: with Mana 30, a unit holding 30 passes and one holding 29
      // fails.
      return THelperMana.HasMana(unit) && !(THelperMana.GetMana(unit)<Mana);
    }

    public override void NotifyUse(TUnit unit, TSkill skill) {
      // For a skill with a specific state, mana is deducted directly.
      if(skill.StateOfUnit.IsSpecificState) {
        THelperMana.AddOrRemoveMana(unit, -Mana);
      } else {
        // Otherwise only a non-master unit deducts here, then sends the new value as a property
        // command; a master does nothing in this branch.
        if(!unit.IsMaster) {
          THelperMana.AddOrRemoveMana(unit, -Mana);

          TPropertyTypeInt dummy;
          // The out parameter gives the mana property type, whose index in the unit type's
          // property list identifies the property in the command.
          int newMana=THelperMana.GetMana(unit, out dummy);
          unit.UnitClientData.SendAIRequest(new TCommandSetPropertyInt {
            UnitId=unit.Id,
            PropertyIndice=unit.UnitType.PropertyList.IndexOf(dummy),
            TargetInt=newMana
          });
        }
      }
    }

    public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue) {
      TInterfaceBuilderNotTranslatedText text = new TInterfaceBuilderNotTranslatedText();
      text.Text=" "+Mana.ToString();
      text.IsVerdana=true;
      return TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(
        new TInterfaceBuilderImage() { Image=TConst.GetSingleton().Image.Unit.ManaIcon, Width=20, Height=20 },
        text
      );
    }

    public override int ManaNeeded() {
      return Mana;
    }
  }
}
