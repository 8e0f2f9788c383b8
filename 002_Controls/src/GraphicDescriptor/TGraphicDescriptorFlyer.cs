/*
 * Describes how a flying unit is drawn on the client. Init runs with the unit type and maps each
 * flyer state to an FX through AddFX, either as a command resolved once or as a delegate that
 * builds a command per unit. CreateMobileListForMap attaches bars, signs, a shadow and a
 * TMobileWithState built with this same descriptor. The minimap colour comes from the unit's
 * people.
 */
using Common;
using Canvas;
using Common.Geom;
using Common.Generic;
using Common.Lib;
using UnitTemplate.UnitType;
using Client.View;
using Loader;
using Client.Loader;
using Player.Helper;
using Message.Interface;
using Common.ODX;
using Common.Unit;
using Client.Mobile;

namespace GraphicDescriptor
{
  /// <summary>
  /// Typed on TUnitTemplateDataFlyer, so UnitTemplateData exposes the flyer's optional Shadow
  /// settings.
  /// </summary>
  public class TGraphicDescriptorFlyer : TGraphicDescriptorCommon<UnitTemplate.UnitType.TUnitTemplateDataFlyer>
  {
    public TGraphicDescriptorFlyer() : base()
    {
      //NOP
    }

    /// <summary>
    /// Adds nothing: the base selection list is returned as is.
    /// </summary>
    public override TList<TMobile> CreateMobileListForSelection(
      TUnit unit, bool isEditMode, TView view)
    {
      TList<TMobile> l = base.CreateMobileListForSelection(unit, isEditMode, view);
      return(l);
    }

    public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
    {
      base.CreateMobileListForMap(unit, isEditMode, view);

      // Overlays are created after the base mobiles: life bar, level sign, then the
      // invulnerability sign, the only one that also receives isEditMode.
      THelperMobileAndLeefUnity.CreateLifeBarLeef(unit, view);
      THelperMobileAndLeefUnity.CreateLevelSignLeef(unit, view);
      THelperMobileAndLeefUnity.CreateInvulnerabilitySignLeef(unit, isEditMode, view);

      // A template Shadow supplies the vertical offset, scale and image; without one the default
      // shadow is created.
      if (this.UnitTemplateData.Shadow != null)
      {
        THelperMobileAndLeefUnity.CreateShadow(unit, view, false, this.UnitTemplateData.Shadow.TranslateY, this.UnitTemplateData.Shadow.Scale, this.UnitTemplateData.Shadow.Image);
      }
      else
      {
        THelperMobileAndLeefUnity.CreateShadow(unit, view, false);
      }

      // Attached as a son of the unit's mobile for this view before Launch is called.
      TMobileWithState stateMobileBase = new TMobileWithState(unit, this, view, TLeefZIndex.UnitSign);
      unit.UnitClientData.MobileUnit(view).AddSon(stateMobileBase);
      stateMobileBase.Launch();
    }

    /// <summary>
    /// Opaque colour from the people's RGB values; no minimap descriptor is produced.
    /// </summary>
    public override TColor GetColorForMinimap(TUnit unit, out TMinimapDescriptor minimapDescriptor)
    {
      minimapDescriptor = null;
      return
        TColor.FromArgb(
          255, unit.People.ColorR, unit.People.ColorG, unit.People.ColorB);
    }

    public override void Init(TUnitType unitType)
    {
      base.Init(unitType);

      // Init expects a TUnitTemplateFlyer; with any other type the cast gives null and the next
      // line throws.
      TUnitTemplateFlyer unitTemplateFlyer = unitType as TUnitTemplateFlyer;

      TUnitTemplateDataFlyer unitTemplateDataFlyer =
        unitTemplateFlyer.UnitTemplateData;

      // Idle and flying both use FlyFX, each looked up separately here.
      this.AddFX(unitTemplateFlyer.StateDoNothing,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataFlyer.FlyFX, null).Command);
      this.AddFX(unitTemplateFlyer.StateFly,
       TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
           unitTemplateDataFlyer.FlyFX, null).Command);
      // Delegate form: each call shows the stun tutorial dialog and returns a new concurrent
      // command of FlyFX and the shared UnitStunned FX.
      this.AddFX(unitTemplateFlyer.StatePuppet,
        delegate (TUnit unit)
        {
          this.DrawTutorialStunDialog_IFN();

          return (new Common.CommandBase.TCommandConcurrent(
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            unitTemplateDataFlyer.FlyFX, null).Command,
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            Message.Ressource.TConst.GetSingleton().FX.UnitStunned, null).Command));
        }
      );
      // Rooted and mesmerized use RestFX; mesmerized also shows the mez tutorial dialog and plays
      // UnitMesmerized concurrently.
      this.AddFX(unitTemplateFlyer.StateRooted,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataFlyer.RestFX, null).Command);
      this.AddFX(unitTemplateFlyer.StateMesmerized,
        delegate (TUnit unit)
        {
          this.DrawTutorialMezDialog_IFN();

          return (new Common.CommandBase.TCommandConcurrent(
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            unitTemplateDataFlyer.RestFX, null).Command,
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            Message.Ressource.TConst.GetSingleton().FX.UnitMesmerized, null).Command));
        }
      );
    }
  }
}
