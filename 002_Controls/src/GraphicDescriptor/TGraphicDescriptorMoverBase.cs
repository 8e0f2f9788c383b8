/*
 * Shared client drawing for mover units. It adds the map visuals (life bar, level and
 * invulnerability signs, shadow, state mobile) and the minimap colour. It also provides two skill
 * FX lookups that subclasses register in Init.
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
  public class TGraphicDescriptorMoverBase : TGraphicDescriptorCommon<TUnitTemplateDataMoverBase>
  {
    public TGraphicDescriptorMoverBase() : base()
    {
      //NOP
    }

    /// <summary>
    /// Returns the base selection list unchanged.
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

      THelperMobileAndLeefUnity.CreateLifeBarLeef(unit, view);
      THelperMobileAndLeefUnity.CreateLevelSignLeef(unit, view);
      THelperMobileAndLeefUnity.CreateInvulnerabilitySignLeef(unit, isEditMode, view);

      // Template Shadow settings are used when present; otherwise the default shadow is created.
      if (this.UnitTemplateData.Shadow != null)
      {
        THelperMobileAndLeefUnity.CreateShadow(unit, view, false, this.UnitTemplateData.Shadow.TranslateY, this.UnitTemplateData.Shadow.Scale, this.UnitTemplateData.Shadow.Image);
      }
      else
      {
        THelperMobileAndLeefUnity.CreateShadow(unit, view, false);
      }

      // Built with this descriptor and attached to the unit's mobile for this view, then launched.
      TMobileWithState stateMobileBase = new TMobileWithState(unit, this, view, TLeefZIndex.UnitSign);
      unit.UnitClientData.MobileUnit(view).AddSon(stateMobileBase);
      stateMobileBase.Launch();
    }

    /// <summary>
    /// Fully opaque people colour; minimapDescriptor is always null.
    /// </summary>
    public override TColor GetColorForMinimap(TUnit unit, out TMinimapDescriptor minimapDescriptor)
    {
      minimapDescriptor = null;
      return
        TColor.FromArgb(
          255, unit.People.ColorR, unit.People.ColorG, unit.People.ColorB);
    }

    public Common.CommandBase.TCommand GetSkillCommand(TUnit unit)
    {
      // Expects the unit's state param to be a TStateParamAll whose IntValue selects the skill on
      // the unit's type.
      TStateParamAll stateParamAll = unit.State.StateParam as TStateParamAll;

      TSkill skill = unit.UnitType.FindSkillOrNull(unit, stateParamAll.IntValue);

      // The skill's StateOfUnit supplies the FX, loaded through the shared resource loader.
      Common.CommandBase.TCommand command =
          skill.StateOfUnit.GetFX(TLoaderSingleton.GetSingleton().RessourceLoader);

      return (command);
    }

    /// <summary>
    /// Same skill lookup as GetSkillCommand, registered separately for the rooted skill state.
    /// </summary>
    public Common.CommandBase.TCommand GetSkillCommandRooted(TUnit unit)
    {
      TStateParamAll stateParamAll = unit.State.StateParam as TStateParamAll;

      TSkill skill = unit.UnitType.FindSkillOrNull(unit, stateParamAll.IntValue);

      Common.CommandBase.TCommand command =
          skill.StateOfUnit.GetFX(TLoaderSingleton.GetSingleton().RessourceLoader);

      return (command);
    }
  }
}
