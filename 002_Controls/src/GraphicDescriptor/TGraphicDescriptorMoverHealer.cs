/*
 * Registers state FX for a healing mover. On top of the common mover states, the movement-based
 * states use MoveFX. Both heal states share a single shoot command built from the template's
 * Weapon and HealFX. Drawing and the skill lookups come from TGraphicDescriptorMoverBase.
 */
using Common;
using Canvas;
using Common.Geom;
using Common.Generic;
using UnitTemplate.UnitType;
using Client.View;
using Loader;
using Client.Loader;
using Player.Helper;
using Message.Interface;
using Common.ODX;
using Common.Unit;

namespace GraphicDescriptor
{
  public class TGraphicDescriptorMoverHealer : TGraphicDescriptorMoverBase
  {
    public TGraphicDescriptorMoverHealer() : base()
    {
      //NOP
    }

    public override void Init(TUnitType unitType)
    {
      base.Init(unitType);

      // Init expects a TUnitTemplateMoverHealer; another type leaves this null and the next line
      // throws.
      TUnitTemplateMoverHealer unitTemplateMoverHealer = unitType as TUnitTemplateMoverHealer;

      TUnitTemplateDataMoverHealer unitTemplateDataMoverHealer =
        unitTemplateMoverHealer.UnitTemplateData;

      // Idle, moving, move-and-attack and move-to-attack all use MoveFX; rooted uses RestFX.
      this.AddFX(unitTemplateMoverHealer.StateDoNothing,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMoverHealer.MoveFX, null).Command);
      this.AddFX(unitTemplateMoverHealer.StateMove,
       TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
           unitTemplateDataMoverHealer.MoveFX, null).Command);
      // Each call shows the stun tutorial dialog and returns a new concurrent command of MoveFX
      // and the shared UnitStunned FX.
      this.AddFX(unitTemplateMoverHealer.StatePuppet,
        delegate (TUnit unit)
        {
          this.DrawTutorialStunDialog_IFN();

          return (new Common.CommandBase.TCommandConcurrent(
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            unitTemplateDataMoverHealer.MoveFX, null).Command,
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            Message.Ressource.TConst.GetSingleton().FX.UnitStunned, null).Command));
        }
      );
      this.AddFX(unitTemplateMoverHealer.StateRooted,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMoverHealer.RestFX, null).Command);
      // Mesmerized pairs RestFX with the shared UnitMesmerized FX and shows the mez tutorial
      // dialog.
      this.AddFX(unitTemplateMoverHealer.StateMesmerized,
        delegate (TUnit unit)
        {
          this.DrawTutorialMezDialog_IFN();

          return (new Common.CommandBase.TCommandConcurrent(
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            unitTemplateDataMoverHealer.RestFX, null).Command,
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            Message.Ressource.TConst.GetSingleton().FX.UnitMesmerized, null).Command));
        }
      );
      this.AddFX(unitTemplateMoverHealer.StateMoveAndAttack,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMoverHealer.MoveFX, null).Command);
      this.AddFX(unitTemplateMoverHealer.StateMoveToAttack,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMoverHealer.MoveFX, null).Command);

      // Built once in Init from Weapon and HealFX; the same command object is registered for both
      // StateHeal and StateHealRooted.
      Common.CommandBase.TCommand shootCommand = THelperShoot.CreateShootCommand(TLoaderSingleton.GetSingleton().RessourceLoader, unitTemplateDataMoverHealer.Weapon, unitTemplateDataMoverHealer.HealFX);
      this.AddFX(unitTemplateMoverHealer.StateHeal, shootCommand);
      this.AddFX(unitTemplateMoverHealer.StateHealRooted, shootCommand);

      // Skill FX are looked up per unit from the skill id in its state param.
      this.AddFX(unitTemplateMoverHealer.StateSkill,
        GetSkillCommand);
      this.AddFX(unitTemplateMoverHealer.StateSkillRooted,
        GetSkillCommandRooted);
    }
  }
}
