/*
 * Runtime part of the fog-of-war command. Run creates a fog-of-war unit for a faction at a tag's
 * position with the command's radius, and OnKilled kills that unit again. The area is therefore
 * revealed only while this runtime command lives. Both steps write to the command's log when one
 * is set.
 */
using Common.CommandBase;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.Unit;
using Common.World;


namespace UnitTemplate.CommandScript
{
  public class TRuntimeCmdRemoveFogOfWar : TRuntimeCmd
  {
    /// <summary>
    /// Holds the created unit so OnKilled can reach it. Run sets it.
    /// </summary>
    TKillableRef<TUnit> m_UnitRef;
    
    public TRuntimeCmdRemoveFogOfWar(TCommand command):base(command)
    {
    }
        
    public override void Run(IContextGetter contextGetter)
    {
      TCommandRemoveFogOfWar cmd = (TCommandRemoveFogOfWar)Command;
      
      // The location is read once, so later moves of the tag do not move the revealed area.
      TVector2D location = contextGetter.World.UnitDico[cmd.Location].Position2D;
      TPeople people = contextGetter.World.GetPeopleFromId(cmd.Faction);
      
      TUnit unit = THelperFOW.CreateFOWUnitOnMaster(contextGetter.World, people, location, 0.0, cmd.Radius);
      
      m_UnitRef = new TKillableRef<TUnit>();
      m_UnitRef.Set(unit);
      
      if (cmd.LogScriptOrNull != null)
      {
        cmd.LogScriptOrNull.Log(0, delegate { return "Remove FOW, radius=" + cmd.Radius + " at " + location.ToDisplayableString(); });
      }
    }

    protected override void OnKilled()
    {
      TCommandRemoveFogOfWar cmd = (TCommandRemoveFogOfWar)Command;
      
      base.OnKilled();
      
      // The kill is skipped when the reference no longer yields a unit.
      if (m_UnitRef.Get() != null)
      {
        m_UnitRef.Get().Kill();
      }

      if (cmd.LogScriptOrNull != null)
      {
        cmd.LogScriptOrNull.Log(0, delegate { return "Stop Remove FOW"; });
      }
    }
  }
}
