/*
 * Chooses what a projectile shows in each state. While moving, it plays the FX id stored on the
 * projectile unit. In any other state it turns the projectile transparent and, when the state has
 * a target, plays a hit or fail FX decided by the target type's damage check. Map drawing adds a
 * state mobile at the ProjectileFX z-index.
 */
using Common;
using Common.Geom;
using Common.Generic;
using Client.View;
using Client.Mobile;
using UnitTemplate.UnitType;
using Loader;
using Message.Interface;
using Message.Ressource;
using Common.Unit;
using Common.CommandBase;
using Client.Loader;
using Common.ODX;

namespace GraphicDescriptor
{
  public class TGraphicDescriptorProjectile : TGraphicDescriptorCommon<TUnitTemplateDataProjectile>
  {
    public TGraphicDescriptorProjectile() : base()
    {
      //NOP
    }

    public override void Init(TUnitType unitType)
    {
      base.Init(unitType);
    }

    //
    // TGraphicDescriptorWithType
    //
    public override TCommand GetFX(TUnit unit, TStateType stateType)
    {
      // Expects the unit's type to be a TUnitTypeProjectile.
      TUnitTypeProjectile unitTypeProjectile = unit.UnitType as TUnitTypeProjectile;

      // STATE OF MOVE? Move
      if (object.ReferenceEquals(stateType, unitTypeProjectile.StateMove))
      {
        // The move FX id is read from a per-unit int property, not from template data.
        int fx = (unit.FindProperty(unitTypeProjectile.PropertyTypeMoveFX) as TPropertyInt).IntValue;
        return (TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(fx, null).Command);
      }

      // STATE OF DESTROYED?

      // Destroyed

      // Set FX that depend on random...
      int fxIdForGfx = 0;

      // Zero means no extra FX; the value stays zero when there is no state param or no target.
      if ((unit.State.StateParam != null) && (unit.State.StateParam.TargetUnitOrNull() != null))
      {
        TUnit targetUnit = unit.State.StateParam.TargetUnitOrNull();

        int shooterAgilityForTargetUnit =
          (unit.FindProperty(unitTypeProjectile.PropertyTypeShooterAgilityOrMinusOne) as TPropertyInt).IntValue;

        int random =
          (unit.FindProperty(unitTypeProjectile.PropertyTypeRandom) as TPropertyInt).IntValue;

        // The damage check is fed the stored shooter, shooter agility and random property, so the
        // outcome comes from values kept on the projectile, not a new roll. False picks FailFX,
        // true picks HitFX.
        if (targetUnit.UnitType.IsDamageDone((unit.FindProperty(unitTypeProjectile.PropertyTypeShooter) as TPropertyUnit).UnitValue,
          shooterAgilityForTargetUnit, targetUnit, random, null) == false)
        {
          // Failed
          fxIdForGfx = (unit.FindProperty(unitTypeProjectile.PropertyTypeFailFX) as TPropertyInt).IntValue;
        }
        else
        {
          // Hit
          fxIdForGfx = (unit.FindProperty(unitTypeProjectile.PropertyTypeHitFX) as TPropertyInt).IntValue;
        }
      }

      // Example: a hit with HitFX 42 returns a sequence of SetTransparent then FX 42. No target,
      // or a stored id of 0, returns SetTransparent alone.
      if (fxIdForGfx != 0)
      {
        TCommandSequence commandSequence = new TCommandSequence();
        commandSequence.List = new TList<Common.CommandBase.TCommand>();

        commandSequence.List.Add(
          TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            TFXConst.SetTransparent, null).Command);
        commandSequence.List.Add(
          TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            fxIdForGfx, null).Command);

        return (commandSequence);
      }
      else
      {
        return (TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            TFXConst.SetTransparent, null).Command);
      }
    }

    public override void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
    {
      base.CreateMobileListForMap(unit, isEditMode, view);

      // Uses the ProjectileFX z-index; no bars, signs or shadow are added for projectiles.
      TMobileWithState stateMobileBase = new TMobileWithState(unit, this, view, TLeefZIndex.ProjectileFX);
      unit.UnitClientData.MobileUnit(view).AddSon(stateMobileBase);
      stateMobileBase.Launch();
    }
  }
}
