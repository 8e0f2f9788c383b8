/*
 * Checks whether any alive, started, shootable, non-neutral unit is moving inside the configured
 * surface around the given unit, optionally only counting player-controlled units. Candidates are
 * gathered from the world's unit grid with the surface's bounding box, then each is filtered and
 * confirmed with the exact surface test; the first match ends the search.
 */
using System.Linq;
using Common.ODX;
using Common.Unit;
using UnitTemplate.Common;
using Common.CommandBase;
using Common.Geom;
using UnitTemplate.UnitType;
using Message.Ressource;
using Common.CommandProtocol;
using Common.Helper;
using Common.Interface;
using Common.Avatar;
using Common;
using Common.Generic;

namespace UnitTemplate.Skill {
  [ODXDoc(Name = "Unit Detector", Tip = "Test if not Neutral moving units are around.")]
  public class TConditionOnUnitDetector : TConditionOnUnit {

    [ODX()]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Detection surface.")]
    public TSurface DetectionSurface;

    [ODX()]
    [ODXConstraintIsBoolean(Tip = "Only units controled by a player can trigger.")]
    public bool OnlyPlayerUnits;

    public override bool IsTrue(TUnit unit) {
      TListStruct10<TUnit> lstUnitInSurface=new TListStruct10<TUnit>();
      unit.World.UnitGrid.Select(DetectionSurface.GetBoundingBox(unit), ref lstUnitInSurface);
      for(int n=0; n<lstUnitInSurface.Count; n++) {
        TUnit unitInSurface=lstUnitInSurface[n];
        if(!unitInSurface.Killed && unitInSurface.UnitType.IsShootable && unitInSurface.Started && !unitInSurface.People.IsNeutral()) {
          if(!OnlyPlayerUnits || unitInSurface.People.IsPlayer){
            // A speed above zero counts as moving, and Intersect rejects units that were in the
            // bounding box but outside the surface itself.
            if(unitInSurface.UnitType.RetrieveSpeed(unitInSurface)>0 && DetectionSurface.Intersect(unit, unitInSurface)) {
              return true;
            }
          }
        }
      }
     
      return false;
    }
  }
}
