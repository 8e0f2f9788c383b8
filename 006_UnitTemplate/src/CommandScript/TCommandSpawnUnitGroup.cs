/*
 * Script command that spawns a named group of units for one faction at a tag unit's position.
 * ExecuteAtomic expands the type/quantity entries into two parallel lists, holding one unit type
 * id and one kill count per unit. It then creates an empty group and hands everything to
 * THelperSpawnFromServer.SpawnUnit. IsValid checks that the location is an existing tag and that
 * the faction exists; the direct lookups in ExecuteAtomic assume both.
 */
using Common.CommandBase;
using Common.CommandScript;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.World;
using UnitTemplate.Common;
using UnitTemplate.Helper;


namespace UnitTemplate.CommandScript
{
  #region TCommandSpawnUnitGroup
  [ODXDoc(Name = "Spawn units", Tip = "Spawn Group of Units.")]
  public class TCommandSpawnUnitGroup : TCommandAtomic, IScriptCommand
  {
    #region Private Fields
    /// <summary>
    /// Set only through SetLogScript. It stays null when no log is supplied, and then nothing is
    /// logged.
    /// </summary>
    protected ILog m_LogScriptOrNull;
    #endregion
    
    [ODX]
    [ODXConstraintIsUnitNotNull(UnitFilterType = typeof(TUnitFilterTag), Tip = "Location to spawn units.")]
    public int Location;

    [ODX]
    [ODXConstraintIsPeopleNotNull(Tip = "New Faction.")]
    public int Faction;

    [ODX]
    [ODXConstraintIsListNotEmptyAndConstraintOK(Tip = "Units to create.")]
    public TList<TUnitTypeQuantity> UnitTypeQuantityList;
    
    [ODX]
    [ODXConstraintIsString(Tip = "Name of NULL")]
    public string GroupName;
    
    [ODX]
    [ODXConstraintIsBoolean(Tip = "Adjust kills with map difficulty")]
    public bool UseMapDifficultyBonus;

    #region Public Properties

    internal ILog LogScriptOrNull
    {
      get { return m_LogScriptOrNull; }
    }
    #endregion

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
      
      // The faction check comes last, so a bad location is reported before a bad faction.
      if (world.GetPeopleFromId(Faction) != null)
      {
        error = null;
        return true;
      }
      else
      {
        error = "Unknown Faction Id=" + Faction;
        return false;
      }
    }
    #endregion ITestCoherence

    #region IScriptCommand
    public void SetLogScript(ILog logScriptOrNull)
    {
      m_LogScriptOrNull = logScriptOrNull;
    }

    public override void ExecuteAtomic(IContextGetter contextGetter)
    {
      base.ExecuteAtomic(contextGetter);
      
      TVector2D position = contextGetter.World.UnitDico[Location].Position2D;
      
      TPeople people = contextGetter.World.GetPeopleFromId(Faction);
      
      // Index k in both lists describes the same unit. Take two entries, type A with quantity 2
      // and kills 5, and type B with quantity 1 and kills 0. They give unitTypeList [A, A, B] and
      // unitKillsList [5, 5, 0], before any difficulty adjustment.
      TList<int> unitTypeList = new TList<int>();
      TList<int> unitKillsList = new TList<int>();
      for (int i = 0; i < UnitTypeQuantityList.Count; i++)
      {
        // A quantity of zero or less adds nothing for that entry.
        for (int q = 0; q < UnitTypeQuantityList[i].Quantity; q++)
        {
          unitTypeList.Add(UnitTypeQuantityList[i].UnitType);

          // With the bonus on, each unit's kills go through the map difficulty adjustment.
          // Otherwise the entry's value is copied unchanged.
          if (UseMapDifficultyBonus)
          {
            unitKillsList.Add(THelperSpawnFromServer.AdjustKillsWithMapDifficulty(UnitTypeQuantityList[i].Kills, contextGetter.World));
          }
          else
          {
            unitKillsList.Add(UnitTypeQuantityList[i].Kills);
          }
        }
      }
      
      // The group is created even when every quantity was zero and the expanded lists are empty.
      TGroup group = contextGetter.World.CreateNewEmptyGroup(GroupName);
      
      // Both lists are passed side by side, which is why they are filled in step above. Units face
      // (1,0) with scale 1.0.
      THelperSpawnFromServer.SpawnUnit(contextGetter.World, people, position, new TVector2D(1.0, 0.0), 1.0, unitTypeList, unitKillsList, null, group, null, 3.0);

      if(m_LogScriptOrNull != null)
      {
        // The count logged is the number of expanded units, not the number of list entries.
        m_LogScriptOrNull.Log(1, delegate { return "" + unitTypeList.Count + " units created at " + position.ToDisplayableString(); });
      }
    }
    #endregion IScriptCommand
  }
  #endregion TCommandSpawnUnitGroup
}
