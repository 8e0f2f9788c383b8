/*
 * Builds the client-side command that places one new unit of a given type near a requested point.
 * The world's client data is asked for the closest free position. When one is found, a single
 * create-unit command is wrapped in a local-variable command list. When none is found the method
 * returns null, so callers must check the result.
 */
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Generic;
using Common.Geom;
using Common.Unit;
using Common.World;

namespace Common.Helper
{
    public class THelperSpawn
    {
        public static TCommandAtomic GenerateCreateCommandFromClient_IFP(TUnitType unitType, TWorld worldSlave, TVector2D position, int peopleId)
        {
            TVector2D closestFreePosition;
            // The unit type's radius and five times that radius bound the search; a radius of 2
            // passes 2 and 10.
            bool hasFoundAPosition = worldSlave.WorldClientData.FindClosestFreePosition(unitType, position, 1, unitType.RetrieveRadius(), unitType.RetrieveRadius() * 5, out closestFreePosition, null);
            if (hasFoundAPosition)
            {
                TCommandWithLocalVariable commandWithLocalVariable = new TCommandWithLocalVariable();
                commandWithLocalVariable.List = new TList<TCommandAtomic>();

                TCommandCreateUnit commandCreateUnit = new TCommandCreateUnit();
                commandCreateUnit.MatrixPosition = closestFreePosition;
                commandCreateUnit.MatrixOrientation = new TVector2D(1d, 0);
                commandCreateUnit.MatrixScale = 1;
                commandCreateUnit.PeopleId = peopleId;
                commandCreateUnit.Started = true;
                commandCreateUnit.UnitType = unitType;
                commandWithLocalVariable.List.Add(commandCreateUnit);

                return commandWithLocalVariable;
            }

            return null;
        }
    }
}
