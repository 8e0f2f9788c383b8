using System.Linq;

using Common;
using Common.Generic;
using Common.Geom;
using Common.CommandProtocol;
using Common.ODX;
using Common.Unit;
using Common.World;
using UnitTemplate.UnitType;

namespace UnitTemplate.Helper
{
    /// <summary>
    /// This class contains static methods to spawn units from server commands.
    /// </summary>
    public class THelperSpawnFromServer
    {
        /// <summary>
        /// Adjust kills number depending on difficulty (easy, normal, hard) set in the map.
        /// </summary>
        static public int AdjustKillsWithMapDifficulty(int kills, TWorld world) {
            // Unlisted difficulties fall through to default and return kills unchanged.
            switch (world.MapDifficulty) {
                default:
                    return kills;
                // Easy maps give at least one kill; for example 2 becomes 4, and 4 or more is
                // capped at 6.
                case EMapDifficulty.Easy:
                    switch (kills) {
                        case 0: return 1;
                        case 1: return 3;
                        case 2: return 4;
                        case 3: return 5;
                        default: return 6;
                    }
                // Normal maps ignore the given kills and always use 6.
                case EMapDifficulty.Normal:
                    return 6;
            }
        }

        /// <summary>
        /// Spawn the idUnitTypeVer/kills couple at the specified position with specified orientation and scale.
        /// </summary>
        static public void SpawnUnit(TWorld world, TPeople people, TVector2D position, TVector2D orientation, double scale, int idUnitTypeVer, int kills, 
            string unitTypeNameOrNull, TGroup groupOrNull, TList<TCommandAtomicOnUnit> commandListOnSpawnedUnitOrNull, double limitRadius) {

            // A non-positive id leaves both lists empty, so the list overload runs with nothing to
            // spawn.
            TList<int> idUnitTypeVerList = new TList<int>();
            TList<int> listKills = new TList<int>();
            if (idUnitTypeVer > 0) {
                idUnitTypeVerList.Add(idUnitTypeVer);
                listKills.Add(kills);
            }
            SpawnUnit(world, people, position, orientation, scale, 
                idUnitTypeVerList, listKills, 
                unitTypeNameOrNull, groupOrNull, 
                commandListOnSpawnedUnitOrNull, limitRadius);
        }

        /// <summary>
        /// Spawn the idUnitTypeVer/kills couple of lists at the specified position with specified orientation and scale.
        /// </summary>
        static public void SpawnUnit(TWorld world, TPeople people, TVector2D position, TVector2D orientation, double scale, TList<int> idUnitTypeVerList, TList<int> listKills, 
            string unitTypeNameOrNull, TGroup groupOrNull, TList<TCommandAtomicOnUnit> commandListOnSpawnedUnitOrNull, double limitRadius) {

            // first, find the unitType
            TUnitTypeSpawner unitType = TODX.GetSingleton().ODXDatabase.GetObject<TUnitTypeSpawner>("/UTV/Spawner");

            // then, create a unit
            TUnit unit = unitType.CreateUnit(world, people, position, orientation, scale, -1);

            // then prepare to spawn
            unitType.Prepare(unit, idUnitTypeVerList, listKills, unitTypeNameOrNull, groupOrNull, commandListOnSpawnedUnitOrNull, limitRadius);

            // then start the unit
            unit.Start();
        }

    }
}
