/*
 * Defines the single-player defense scenario. The game ends when the player has no shootable unit
 * left or when world.WorldCommandRuntime_Free becomes null. The player wins if anything shootable
 * remains at that point. Validate requires at least three peoples, exactly one player and a single
 * 'start' tag, and this scenario spawns no random units.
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

    [ODXDoc(Name = "Defense", Tip = "At least one unit of Player must survive until the end of map script.")]
    public class TScenarioTypeDefense : TScenarioTypeCommon
    {
        public TScenarioTypeDefense()
        {
        }

        public TScenarioTypeDefense(string name)
            : base(name)
        {
        }

        protected override bool HasRandomUnit()
        {
            return false;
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
        /// HasOnlyUniqueTag creates errorList and CheckPeople appends to it. The start-tag and
        /// unit-count checks run only when both passed, because thePlayer is null after a
        /// CheckPeople failure.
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
        /// Requires at least three peoples and exactly one player people, and hands that player
        /// back. On failure it adds one error and leaves people null.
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
            return TConst.GetSingleton().Image.OutGameGUI.ScenarioDefense;
        }

        public override System.Type RootMapConfigurationType()
        {
            return typeof (TMapConfigurationSolo);
        }

        /// <summary>
        /// Indexes playerList[0], relying on Validate having required exactly one player. The game
        /// ends on the player's death, or once world.WorldCommandRuntime_Free is null.
        /// </summary>
        protected override bool IsGameFinished_SideEffectToEndPeopleGame_IFN(TWorld world)
        {
            var playerList = base.RetrievePlayerPeopleList(world);

            if (IsPeopleDead(playerList[0]))
            {
                return true;
            }

            if (world.WorldCommandRuntime_Free == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes EndOfGameInfo only if none exists yet, so repeated calls keep the first result.
        /// Abandoning takes precedence: an abandoning player is listed as forfeit even when dead.
        /// Otherwise a dead player loses and a surviving one wins. The neutral list is always
        /// passed empty.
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
            return "Survive.";
        }
    }
}
