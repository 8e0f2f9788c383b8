/*
 * Defines the single-player scenario won by bringing a unit to the player's 'exit' tag. Every half
 * second, the end check looks for a qualifying unit within distance 1 of the exit. The game also
 * ends if the player has no shootable unit left. On the client, the exit is marked with an effect,
 * a minimap blip and a fog-of-war unit. Validation also requires exactly one 'exit' tag for the
 * player.
 */
namespace UnitTemplate.ScenarioType
{
    using global::Common.Base;
    using global::Common.CommandBase;
    using global::Common.CommandIAClient;
    using global::Common.Generic;
    using global::Common.Geom;
    using global::Common.Helper;
    using global::Common.ODX;
    using global::Common.Unit;
    using global::Common.World;
    using Message.Ressource;

    [ODXDoc(Name = "Exit Point", Tip = "Player must reach the exit point with at least one unit.")]
    public class TScenarioTypeExitPoint : TScenarioTypeCommon
    {
        public TScenarioTypeExitPoint()
        {
        }

        public TScenarioTypeExitPoint(string name)
            : base(name)
        {
        }

        protected override bool HasRandomUnit()
        {
            return true;
        }

        public override int NbPlayerMax()
        {
            return 1;
        }

        public override int NbTeamMin()
        {
            return 1;
        }

        /// <summary>
        /// The exit tag is checked the same way as the start tag. Both checks run only once the
        /// people checks have passed and thePlayer is set.
        /// </summary>
        public override bool Validate(TWorld world, out TList<string> errorList)
        {
            this.HasOnlyUniqueTag(world, out errorList);

            TPeople thePlayer;
            this.CheckPeople(world, errorList, out thePlayer);

            if (errorList.Count == 0)
            {
                TList<string> errorListLocal;
                this.ProtectedRetrieveUniqueTag(world, thePlayer, "start", out errorListLocal);
                errorList.AddRange(errorListLocal);

                this.ProtectedRetrieveUniqueTag(world, thePlayer, "exit", out errorListLocal);
                errorList.AddRange(errorListLocal);

                this.CheckNbActiveUnit(world, out errorListLocal);
                errorList.AddRange(errorListLocal);
            }

            return errorList.Count == 0;
        }

        /// <summary>
        /// At least three peoples and exactly one player are required. On failure one error is
        /// added and people stays null.
        /// </summary>
        private void CheckPeople(TWorld world, TList<string> errorList, out TPeople people)
        {
            people = null;

            if (world.PeopleList.Count < 3)
            {
                errorList.Add("There must be at least 3 Peoples");
                return;
            }

            var playerList = base.RetrievePlayerPeopleList(world);
            if (playerList.Count != 1)
            {
                errorList.Add("There is not 1 Player People");
                return;
            }

            people = playerList[0];
        }

        public override bool DisplayClock()
        {
            return true;
        }

        public override int Icon()
        {
            return TConst.GetSingleton().Image.OutGameGUI.ScenarioExploration;
        }

        public override System.Type RootMapConfigurationType()
        {
            return typeof (TMapConfigurationSolo);
        }

        /// <summary>
        /// Looks the exit up again on every check and ignores the errors, relying on Validate to
        /// have made the tag unique.
        /// </summary>
        protected override bool IsGameFinished_SideEffectToEndPeopleGame_IFN(TWorld world)
        {
            var playerList = base.RetrievePlayerPeopleList(world);
            if (IsPeopleDead(playerList[0]))
            {
                return true;
            }

            TList<string> errorList;
            var posExit = this.ProtectedRetrieveUniqueTag(world, playerList[0], "exit", out errorList);

            // The grid query with a box around the exit only narrows the candidates; the exact
            // distance test decides. A unit counts only if it is alive, shootable, started, owned
            // by the player and has a speed above 0, so a unit with zero speed standing on the
            // exit does not end the game.
            foreach (var unit in world.UnitGrid.Select(new TBoundingBox2D(posExit, 1)))
            {
                if (!unit.Killed
                    && unit.UnitType.IsShootable
                    && unit.Started
                    && unit.People == playerList[0]
                    && unit.UnitType.RetrieveSpeed(unit) > 0
                    && THelperGeom.Distance2D(unit.Position2D, posExit) <= 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reaching the exit while alive wins, a dead player loses, and an abandoning player
        /// forfeits. Only the first call writes EndOfGameInfo.
        /// </summary>
        protected override void OnGameFinished(TWorld world)
        {
            if (world.EndOfGameInfo == null)
            {
                var playerList = base.RetrievePlayerPeopleList(world);
                TList<TPeople> winnerList = new TList<TPeople>();
                TList<TPeople> deadList = new TList<TPeople>();
                TList<TPeople> neutralList = new TList<TPeople>();
                TList<TPeople> forfaitList = new TList<TPeople>();
                if (playerList[0].IsAbandon)
                {
                    forfaitList.Add(playerList[0]);
                }
                else
                {
                    if (IsPeopleDead(playerList[0]))
                    {
                        deadList.Add(playerList[0]);
                    }
                    else
                    {
                        winnerList.Add(playerList[0]);
                    }
                }

                world.EndOfGameInfo = new TEndOfGameInfo(neutralList, winnerList, deadList, forfaitList, world.Scheduler.GameTimeInSeconds);
            }
        }

        /// <summary>
        /// Runs on the client world for the local player. It plays the ExitPoint effect at the exit
        /// for playerPeople, adds a minimap blip there, and creates a client-side fog-of-war unit
        /// at the same position.
        /// </summary>
        public override void OnStartOnClient(TWorld worldSlave, TPeople playerPeople, IGetFXById getFXById)
        {
            var position2DExitFlare = RetrieveUniqueTag(worldSlave, playerPeople, "exit");
            worldSlave.WorldClientData.PlayFX_IFP(getFXById.GetFX(TConst.GetSingleton().FX.ExitPoint), position2DExitFlare, new TVector2D(1, 0), 1, new TVector2D(1, 1), playerPeople, false);
            worldSlave.WorldClientData.PlayMinimapBlip_IFP(new TMinimapBlip(0, true, 10, 2, new TColor(255, 0, 255, 0)), position2DExitFlare, playerPeople);

            THelperFOW.CreateFOWUnitOnClient(worldSlave, playerPeople, position2DExitFlare, 0, 2);
        }

        public override string MainObjective()
        {
            return "Reach Exit Point.";
        }
    }
}
