/*
 * Registers the FX for each state of a basic mover unit. Map drawing, minimap colour and the skill
 * FX lookups come from TGraphicDescriptorMoverBase. This class overrides only Init, which must be
 * given a TUnitTemplateMover.
 */
using Common;
using Canvas;
using Common.Geom;
using Common.Generic;
using UnitTemplate.UnitType;
using Client.View;
using Client.Loader;
using Client.Mobile;
using Loader;
using Player.Helper;
using Message.Interface;
using Common.ODX;
using Common.Unit;

namespace GraphicDescriptor
{
  public class TGraphicDescriptorMover : TGraphicDescriptorMoverBase
  {
    public TGraphicDescriptorMover() : base()
    {
      //NOP
    }

    public override void Init(TUnitType unitType)
    {
      base.Init(unitType);

      // Any other unit type makes this cast null and the next line throw.
      TUnitTemplateMover unitTemplateMover = unitType as TUnitTemplateMover;

      TUnitTemplateDataMover unitTemplateDataMover =
        unitTemplateMover.UnitTemplateData;

      // Idle and moving both use MoveFX; rooted uses RestFX.
      this.AddFX(unitTemplateMover.StateDoNothing,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMover.MoveFX, null).Command);
      this.AddFX(unitTemplateMover.StateMove,
       TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
           unitTemplateDataMover.MoveFX, null).Command);
      // Stunned and mesmerized are delegates: each call shows the matching tutorial dialog and
      // returns a new concurrent command. The command pairs the unit's own FX with the shared stun
      // or mez FX.
      this.AddFX(unitTemplateMover.StatePuppet,
        delegate (TUnit unit)
        {
          this.DrawTutorialStunDialog_IFN();

          return (new Common.CommandBase.TCommandConcurrent(
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            unitTemplateDataMover.MoveFX, null).Command,
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            Message.Ressource.TConst.GetSingleton().FX.UnitStunned, null).Command));
        }
      );
      this.AddFX(unitTemplateMover.StateRooted,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMover.RestFX, null).Command);
      this.AddFX(unitTemplateMover.StateMesmerized,
        delegate (TUnit unit)
        {
          this.DrawTutorialMezDialog_IFN();

          return (new Common.CommandBase.TCommandConcurrent(
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            unitTemplateDataMover.RestFX, null).Command,
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            Message.Ressource.TConst.GetSingleton().FX.UnitMesmerized, null).Command));
        }
      );
      // Skill states get their FX from the skill held in the unit's state, through the base class
      // methods.
      this.AddFX(unitTemplateMover.StateSkill,
        GetSkillCommand);
      this.AddFX(unitTemplateMover.StateSkillRooted,
        GetSkillCommandRooted);
    }
  }
}
