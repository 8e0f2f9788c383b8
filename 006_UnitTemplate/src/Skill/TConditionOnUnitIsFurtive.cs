/*
 * Treats the unit as furtive when its furtivity radius lies strictly between 0 and 100.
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
  [ODXDoc(Name = "Is Unit Furtive?", Tip = "Test if the unit is furtive.")]
  public class TConditionOnUnitIsFurtive : TConditionOnUnit {

    public override bool IsTrue(TUnit unit) {
      double res=unit.UnitType.RetrieveFurtivityRadiusOrBigNumber(unit);
      // Both bounds are exclusive: a radius of 40 is furtive, while 0, a negative value, 100 or
      // 150 are not.
      return (res>0 && res<100);
    }

  }
}
