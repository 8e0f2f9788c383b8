/*
 * Reports whether any started cadaver lies inside the configured surface around the unit. The unit
 * grid's bounding-box query narrows the candidates, the surface's exact intersection confirms
 * them, and the first match ends the search.
 */
using System.Linq;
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
  [ODXDoc(Name = "Has Cadaver around?", Tip = "Test if the unit has cadavers around.")]
  public class TConditionOnUnitHasCadaverAround : TConditionOnUnit {

    [ODX()]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Surface")]
    public TSurface Surface;

    public override bool IsTrue(TUnit unit) {
      foreach(TUnit unitInSurface in unit.World.UnitGrid.Select(Surface.GetBoundingBox(unit))) {
        // Cadaver status comes only from the unit type.
        if(unitInSurface.UnitType is TUnitTypeCadaver && unitInSurface.Started && Surface.Intersect(unit, unitInSurface)) {
          return true;
        }
      }

      return false;
    }
  }
}
