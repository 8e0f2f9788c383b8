/*
 * Defines the single-player scenario won by eliminating every computer people that is not neutral.
 * The end watcher stops when the player, or all such opponents, have no shootable unit left. The
 * player is recorded as winner if still alive. Random campaign units may spawn. Validation
 * requires three peoples, one player, one 'start' tag and the unit limits.
 */
namespace UnitTemplate.ScenarioType
{
    using global::Common.Base;
    using global::Common.CommandBase;
    using global::Common.Generic;
    using global::Common.ODX;
    using global::Common.Unit;
    using global::Common.World;
    using Message.Ressource;

    [ODXDoc(Name = "Destroy all enemies", Tip = "Player must destroy all enemy units.")]
    public class TScenarioTypeDestroyAll : TScenarioTypeCommon
    {
        public TScenarioTypeDestroyAll()
        {
        }

        public TScenarioTypeDestroyAll(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Enables the random spawn that CreateCommandOnServer adds.
        /// </summary>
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
        /// The start-tag and unit checks are skipped unless the tag and people checks passed, since
        /// thePlayer is null otherwise.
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

                this.CheckNbActiveUnit(world, out errorListLocal);
                errorList.AddRange(errorListLocal);
            }

            return errorList.Count == 0;
        }

        /// <summary>
        /// Needs at least three peoples and exactly one player. On failure it adds one error and
        /// leaves people null.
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
        /// The player's death is checked first, so if both sides are wiped out between two checks,
        /// the game still ends and OnGameFinished lists the player as dead. With no computer
        /// opponents the loop is empty, and the game ends at the first check.
        /// </summary>
        protected override bool IsGameFinished_SideEffectToEndPeopleGame_IFN(TWorld world)
        {
            var playerList = base.RetrievePlayerPeopleList(world);

            if (IsPeopleDead(playerList[0]))
            {
                return true;
            }

            playerList = base.RetrieveComputerAndNotNeutralPeopleList(world);

            // Game End if all AI are dead...
            foreach (var computerPeople in playerList)
            {
                if (!IsPeopleDead(computerPeople))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only the first call stores a result. Forfeit outranks death, and a living player who has
        /// not abandoned is the winner.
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

        public override void OnStartOnClient(TWorld worldSlave, TPeople playerPeople, IGetFXById getFXById)
        {
         }

        public override string MainObjective()
        {
            return "Kill all enemies.";
        }
    }
}
