/*
 * World condition that is true only when the map's current difficulty is one the flags allow.
 */
using Common.Helper;
using Common.World;

using Common.ODX;


namespace UnitTemplate.CommandScript
{
  [ODXDoc(Name = "Map Difficulty", Tip = "Map Difficulty.")]
  public class TConditionOnMapDifficulty : TConditionOnWorld
  {
    [ODX]
    [ODXConstraintIsBoolean(Tip = "Easy mode?")]
    public bool AllowEasy;

    [ODX]
    [ODXConstraintIsBoolean(Tip = "Normal mode?")]
    public bool AllowNormal;

    [ODX]
    [ODXConstraintIsBoolean(Tip = "Hard mode?")]
    public bool AllowHard;

    public TConditionOnMapDifficulty()
    {
    }

    /// <summary>
    /// Each known difficulty returns its own flag, and any other enum value gives false. With only
    /// AllowHard set, an Easy map gives false and a Hard map gives true.
    /// </summary>
    public override bool IsTrue(TWorld world)
    {
      switch (world.MapDifficulty)
      {
        case EMapDifficulty.Easy: return AllowEasy;
        case EMapDifficulty.Normal: return AllowNormal;
        case EMapDifficulty.Hard: return AllowHard;
        default: return false;
      }
    }
  }
}
