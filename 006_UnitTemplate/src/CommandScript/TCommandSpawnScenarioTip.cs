/*
 * Script command that places a scenario tip unit at a tag unit's position and attaches the content
 * to display. IsValid checks that Location names an existing unit of type TUnitTemplateBalise;
 * ExecuteAtomic relies on this when it indexes UnitDico directly. The static SpawnScenarioTip does
 * the work and takes an origin unit and a client-only flag, so other callers can use it too. It
 * creates the unit, sets its content and origin properties, and only then starts it.
 */
using Common.CommandBase;
using Common.CommandScript;
using Common.Geom;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.World;


namespace UnitTemplate.CommandScript
{
  #region TCommandSpawnScenarioTip
  [ODXDoc(Name = "Scenario information", Tip = "Displays a tip when a unit is detected.")]
  public class TCommandSpawnScenarioTip : TCommandAtomic, IScriptCommand
  {
    [ODX]
    [ODXConstraintIsUnitNotNull(UnitFilterType = typeof(TUnitFilterTag), Tip = "Location to spawn tip.")]
    public int Location;

    [ODX]
    [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Information to display.")]
    public TInterfaceBuilder InterfaceBuilder;
    
    public TCommandSpawnScenarioTip()
    {
    }

    #region ITestCoherence
    public bool IsValid(TWorld world, out string error)
    {
      TUnit unit;
      if (world.UnitDico.TryGetValue(Location, out unit) == false)
      {
        error = "Unknown Location with Id=" + Location;
        return false;
      }
      
      if (unit.UnitType is UnitType.TUnitTemplateBalise == false)
      {
        error = "Location with Id=" + Location + " is not a Tag";
        return false;
      }
      
      error = null;
      return true;
    }
    #endregion ITestCoherence

    #region IScriptCommand
    public void SetLogScript(ILog logScriptOrNull)
    {
    }

    public override void ExecuteAtomic(IContextGetter contextGetter)
    {
      base.ExecuteAtomic(contextGetter);
      
      TVector2D position = contextGetter.World.UnitDico[Location].Position2D;
      
      // A script spawn has no origin unit, and false selects the CreateUnit branch below.
      SpawnScenarioTip(null, contextGetter.World, position, InterfaceBuilder, false);
    }

    public static void SpawnScenarioTip(TUnit originUnitOrNull, TWorld world, TVector2D position, TInterfaceBuilder interfaceBuilder, bool isOnlyOnClient)
    {
      // Tip units are always owned by the people with id 1.
      TPeople people = world.GetPeopleFromId(1);
      
      TUnitType unitType = TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>("/UTV/ScenarioTip");
      
      TUnit unit;
      // The client-only path creates the unit without placement, notifies the world, then sets
      // position, facing (1,0) and scale 1 by hand. The other path passes the same values straight
      // to CreateUnit.
      if(isOnlyOnClient)
      {
        unit = unitType.CreateUnitOnlyOnClient(world, people);
        unit.World.OnUnitUpdated(unit);
        unit.SetPositionOrientation(position, new TVector2D(1.0, 0.0));
        unit.Scale = 1.0;
      }
      else
      {
        unit = unitType.CreateUnit(world, people, position, new TVector2D(1.0, 0.0), 1.0, -1);
      }
      
      // The tip unit type must carry this property as a TPropertyObject, or the cast or the
      // assignment throws.
      TPropertyType pt2 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/ScenarioTip");
      ((TPropertyObject)unit.FindProperty(pt2)).ObjectValue = interfaceBuilder;
      
      TPropertyType pt3 = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyType>("/CommonProperty/UnitOrigin");
      ((TPropertyUnit)unit.FindProperty(pt3)).UnitValue = originUnitOrNull;
      
      // Start comes last, so the unit begins with its content and origin already set.
      unit.Start();
    }
    #endregion IScriptCommand
  }
  #endregion TCommandSpawnScenarioTip
}
