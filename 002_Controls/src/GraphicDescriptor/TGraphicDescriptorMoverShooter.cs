/*
 * Registers state FX for a shooting mover and reacts to new orders given to it. Init follows the
 * healer pattern, with ShootFX in place of HealFX and one shoot command shared by the shoot and
 * rooted-shoot states. OnNewOrder lets the base handle the order first. Then, for the local
 * player's own unit, it shows an orange warning at the target when that unit is told to attack a
 * unit of its own team.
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
using Message.Ressource;

namespace GraphicDescriptor
{
  public class TGraphicDescriptorMoverShooter : TGraphicDescriptorMoverBase
  {
    public TGraphicDescriptorMoverShooter() : base()
    {
      //NOP
    }

    public override void Init(TUnitType unitType)
    {
      base.Init(unitType);

      // Init expects a TUnitTemplateMoverShooter; any other type makes the next member access
      // throw.
      TUnitTemplateMoverShooter unitTemplateMoverShooter = unitType as TUnitTemplateMoverShooter;

      TUnitTemplateDataMoverShooter unitTemplateDataMoverShooter =
        unitTemplateMoverShooter.UnitTemplateData;

      // Idle, moving and both attack-movement states use MoveFX; rooted uses RestFX.
      this.AddFX(unitTemplateMoverShooter.StateDoNothing,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMoverShooter.MoveFX, null).Command);
      this.AddFX(unitTemplateMoverShooter.StateMove,
       TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
           unitTemplateDataMoverShooter.MoveFX, null).Command);
      // Stunned: each call shows the stun tutorial dialog and returns a new concurrent command of
      // MoveFX and UnitStunned.
      this.AddFX(unitTemplateMoverShooter.StatePuppet,
        delegate (TUnit unit)
        {
          this.DrawTutorialStunDialog_IFN();

          return (new Common.CommandBase.TCommandConcurrent(
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            unitTemplateDataMoverShooter.MoveFX, null).Command, 
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            Message.Ressource.TConst.GetSingleton().FX.UnitStunned, null).Command));
        }
      );
      this.AddFX(unitTemplateMoverShooter.StateRooted,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMoverShooter.RestFX, null).Command);
      // Mesmerized: RestFX played together with UnitMesmerized, after the mez tutorial dialog.
      this.AddFX(unitTemplateMoverShooter.StateMesmerized,
        delegate (TUnit unit)
        {
          this.DrawTutorialMezDialog_IFN();

          return (new Common.CommandBase.TCommandConcurrent(
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            unitTemplateDataMoverShooter.RestFX, null).Command,
            TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
            Message.Ressource.TConst.GetSingleton().FX.UnitMesmerized, null).Command));
        }
      );
      this.AddFX(unitTemplateMoverShooter.StateMoveAndAttack,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMoverShooter.MoveFX, null).Command);
      this.AddFX(unitTemplateMoverShooter.StateMoveToAttack,
        TLoaderSingleton.GetSingleton().RessourceLoader.GetFX_IFP(
          unitTemplateDataMoverShooter.MoveFX, null).Command);

      // Resolved once; the same command instance serves StateShoot and StateShootRooted.
      Common.CommandBase.TCommand shootCommand = THelperShoot.CreateShootCommand(TLoaderSingleton.GetSingleton().RessourceLoader, unitTemplateDataMoverShooter.Weapon, unitTemplateDataMoverShooter.ShootFX);
      this.AddFX(unitTemplateMoverShooter.StateShoot, shootCommand);
      this.AddFX(unitTemplateMoverShooter.StateShootRooted, shootCommand);

      this.AddFX(unitTemplateMoverShooter.StateSkill,
        GetSkillCommand);
      this.AddFX(unitTemplateMoverShooter.StateSkillRooted,
        GetSkillCommandRooted);
    }

    /// <summary>
    /// This override only adds a message; it does not change the order.
    /// </summary>
    public override void OnNewOrder(TUnit unit, TOrder order)
    {
      base.OnNewOrder(unit, order);

      // Applies only to units owned by the local player, matched by people id. The order type is
      // compared by reference with the two attack-unit orders. If the target is non-null and on
      // the unit's team, the localized text "You are hitting a friend" is shown in orange at the
      // target's 2D position. Example: ordering your shooter to attack an ally shows the warning;
      // attacking an enemy, or giving a move order, shows nothing.
      if (unit.World.WorldClientData.PeopleId == unit.People.Id)
      {
        // That player control
        if (object.ReferenceEquals(
          order.OrderType, TAIConst.OrderAttackUnitOnce) ||
          object.ReferenceEquals(
          order.OrderType, TAIConst.OrderAttackUnit)) 
        {
          // Which order?
          if (((order as TOrderWithUnit).UnitValue != null) &&
            ((order as TOrderWithUnit).UnitValue.People.IsTeamWith(unit.People)))
          {
            // Visual error
            unit.World.WorldClientData.DisplayTextMessage(
              TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(
                true, "You are hitting a friend"),
              TColor.Orange,
              (order as TOrderWithUnit).UnitValue.Position2D);
          }
        }
      }
    }
  }
}
