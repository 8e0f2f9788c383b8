/*
 * Condition that is true exactly when the unit's people is controlled by a player, read straight
 * from People.IsPlayer.
 */
using Common.ODX;
using Common.Unit;
using UnitTemplate.Common;
using Common.CommandBase;
using Common.CommandProtocol;
using UnitTemplate.Skill;
using Common.Interface;
using Common.Helper;
using Common.Geom;
using Common.Avatar;
using Common;
using Common.Generic;
using Message.Ressource;
using UnitTemplate.UnitType;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Is controled by player?", Tip = "Test if the unit is controled by a player.")]
  public class TConditionOnUnitIsPlayer : TConditionOnUnit {

    public override bool IsTrue(TUnit unit) {
      return unit.People.IsPlayer;
    }

  }
}
