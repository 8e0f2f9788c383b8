using Loader;
namespace Player
{
    using Client.Loader;
    using Common.CommandBase;
    using Common.CommandProtocol;
    using Common.Geom;
    using Common.Generic;
    using Common.Helper;
    using Common.Unit;
    using Common.World;
    using Loader;
    using Message.Ressource;
    using System;
    using UnityEngine;

    public class TCheatCode : TSuper
    {
        public TCheatCode() { }

        /// <summary>
        /// Keys are tested with Input.GetKeyDown, which is true only in the frame the key went
        /// down, inside an else-if chain. As a result, at most one effect happens per call, and
        /// plus wins over minus, which wins over the letters.
        /// </summary>
        public static void Cheat(TVector2D position, TWorld worldSlave, int playerPeopleId, ISendAIRequest sendAIRequest)
        {
            // cacheElement stays null unless a letter key picked a unit type. stateUnit records
            // whether the spawn goes to the player (true) or to the people in playerIsSolo
            // (false).
            TUnitTypeCacheElement cacheElement = null;
            bool stateUnit = true;
            // Opponent lookup starts from the player's own id, then takes the last non-neutral
            // people that is not on the player's team and is a player. For example, with peoples 1
            // (the player), 2 (allied), and 3 and 4 (enemy players), the result is 4.
            int playerIsSolo = playerPeopleId;
            foreach (TPeople people in worldSlave.PeopleList)
            {
                if (!people.IsNeutral() && !people.IsTeamWith(worldSlave.GetPeopleFromId(playerPeopleId)) && people.IsPlayer)
                {
                    playerIsSolo = people.Id;
                }

            }
            // When no such player was found, the code falls back to the last non-neutral people
            // not on the player's team, even if it is not a player. If there is none either,
            // spawns meant for the opponent go to the player's own people.
            if (playerIsSolo == playerPeopleId)
            {
                foreach (TPeople people in worldSlave.PeopleList)
                {
                    if (!people.IsNeutral() && !people.IsTeamWith(worldSlave.GetPeopleFromId(playerPeopleId)))
                    {
                        playerIsSolo = people.Id;
                    }

                }
            }

            if (Input.GetKeyDown(KeyCode.Plus))
            {
                TListStruct10<TUnit> unitList = new TListStruct10<TUnit>();
                // Units are selected from the world's unit grid by the box built from the position
                // and 1.
                worldSlave.UnitGrid.Select(new TBoundingBox2D(position, 1), ref unitList);
                for (int i = 0; i < unitList.Count; i++)
                {
                    TUnit unit = unitList[i];
                    // Units without PV are skipped.
                    if(Common.Helper.THelperPV.HasPV(unit))
                    {
                        TPropertyTypeInt pvIndice;
                        int pvValue = Common.Helper.THelperPV.GetPV(unit, out pvIndice);
                        int pvMax = Common.Helper.THelperPV.GetPVMax(unit);
                        // Heals by half the maximum, using integer division, then clamps to the
                        // maximum. With max 100 and current 70, 70 + 50 = 120 is cut to 100.
                        pvValue += pvMax/2;
                        if(pvValue > pvMax)
                        {
                            pvValue = pvMax;
                        }

                        TCommandSetPropertyInt command = new TCommandSetPropertyInt();
                        // The command addresses the PV property by its index in the unit type's
                        // property list, found from the property that GetPV returned. One command
                        // is sent per unit.
                        command.PropertyIndice = unit.UnitType.PropertyList.IndexOf(pvIndice);
                        command.TargetInt = pvValue;
                        command.UnitId = unit.Id;
                        sendAIRequest.SendAIRequest(command);
                    }
                }
            }
            else if (Input.GetKeyDown(KeyCode.Minus))
            {
                TListStruct10<TUnit> unitList = new TListStruct10<TUnit>();
                worldSlave.UnitGrid.Select(new TBoundingBox2D(position, 1), ref unitList);
                for (int i = 0; i < unitList.Count; i++)
                {
                    TUnit unit = unitList[i];
                    if (Common.Helper.THelperPV.HasPV(unit))
                    {
                        TPropertyTypeInt pvIndice;
                        int pvValue = Common.Helper.THelperPV.GetPV(unit, out pvIndice);
                        int pvMax = Common.Helper.THelperPV.GetPVMax(unit);
                        // Wounds by half the maximum; C# integer division truncates toward zero,
                        // so a max of 5 removes 2. With max 100, current 30 gives -20 and the unit
                        // is killed, while current 80 gives 30, which is set as the new value.
                        pvValue += -pvMax/2;
                        if (pvValue <= 0)
                        {
                            // At zero or below, a kill command flagged as a natural death is sent
                            // instead of a non-positive PV.
                            TCommandKillUnit command = new TCommandKillUnit();
                            command.UnitId = unit.Id;
                            command.IsNaturalDeath = true;
                            sendAIRequest.SendAIRequest(command);
                        }
                        else
                        {
                            TCommandSetPropertyInt command = new TCommandSetPropertyInt();
                            command.PropertyIndice = unit.UnitType.PropertyList.IndexOf(pvIndice);
                            command.TargetInt = pvValue;
                            command.UnitId = unit.Id;
                            sendAIRequest.SendAIRequest(command);
                        }
                    }
                }
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                // Each letter reads a unit type id from the campaign constants of the stored
                // campaign id and asks the resource loader for its cache element, with null as the
                // second argument.
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeA, null);
            }
            else if (Input.GetKeyDown(KeyCode.B))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeB, null);

            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeC, null);
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeD, null);
            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeE, null);
            }
            else if (Input.GetKeyDown(KeyCode.F))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeF, null);
            }
            else if (Input.GetKeyDown(KeyCode.G))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeG, null);
            }
            else if (Input.GetKeyDown(KeyCode.H))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeH, null);
            }
            else if (Input.GetKeyDown(KeyCode.I))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeI, null);
            }

            else if (Input.GetKeyDown(KeyCode.R))
            {
                // From R onward the mapping runs backwards: R uses CheatCodeI, and so on down to
                // Z, which uses CheatCodeA. stateUnit false sends the spawn to the opponent chosen
                // above.
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeI, null);
                stateUnit = false;
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeH, null);
                stateUnit = false;
            }
            else if (Input.GetKeyDown(KeyCode.T))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeG, null);
                stateUnit = false;
            }
            else if (Input.GetKeyDown(KeyCode.U))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeF, null);
                stateUnit = false;
            }
            else if (Input.GetKeyDown(KeyCode.V))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeE, null);
                stateUnit = false;
            }
            else if (Input.GetKeyDown(KeyCode.W))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeD, null);
                stateUnit = false;
            }
            else if (Input.GetKeyDown(KeyCode.X))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeC, null);
                stateUnit = false;
            }
            else if (Input.GetKeyDown(KeyCode.Y))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeB, null);
                stateUnit = false;
            }
            else if (Input.GetKeyDown(KeyCode.Z))
            {
                cacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(TConst.GetSingleton().GetConstCampaign(TStorageSingleton.GetSingleton().IdCampaign).Unit.CheatCodeA, null);
                stateUnit = false;
            }

            // Nothing is spawned while the resource loader reports it is loading. The key press is
            // then lost, since GetKeyDown does not fire again for the same press.
            if (cacheElement != null && !TLoaderSingleton.GetSingleton().RessourceLoader.IsDuringLoading(true, true))
            {
                TUnitType unitType = cacheElement.GetOrCreateUnitType();
                int idPeople;
                if (stateUnit)
                {
                    idPeople = playerPeopleId;
                }
                else
                {
                    idPeople = playerIsSolo;
                }
                // The create command is built for the chosen people at the position; a null result
                // sends nothing.
                TCommandAtomic command = THelperSpawn.GenerateCreateCommandFromClient_IFP(unitType, worldSlave, position, idPeople);
                if (command != null)
                {
                    sendAIRequest.SendAIRequest(command);
                }
            }
        }
    }
}
