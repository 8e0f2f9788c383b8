/*
 * Defines the win and loss rules for skirmish games between two, three or four player peoples. A
 * game ends when all but one player are dead, when at most one team is alive, or when the
 * multiplayer time limit expires. Validate checks the map before play: it needs NbPlayerMax player
 * peoples plus one extra people, a unique "start" tag for each player, and it checks the active
 * units. During play IsGameFinished_SideEffectToEndPeopleGame_IFN counts dead players through
 * NbPeopleDead and ends the game of each newly dead one while the match goes on. Once the game has
 * finished, OnGameFinished sorts every player into winners, defeated, abandoned or neither, and
 * stores the result in world.EndOfGameInfo only once.
 */
using System;
using Common.ODX;
using Common.Unit;
using Common.World;
using Common.Generic;
using UnitTemplate.ScenarioType;
using UnitTemplate.Skill;
using UnitTemplate.UnitType;
using Common.CommandBase;
using Common.CommandIAClient;
using Common.CommandIA;

namespace UnitTemplate.ScenarioType
{
	/// <summary>
	/// Common base for Skirmish Scenario Games
	/// End when only one team has units
	/// Abstract
	/// </summary>
	public abstract class TScenarioTypeSkirmishBase : TScenarioTypeCommon
	{
        #region Methods
        #region Constructor
        public TScenarioTypeSkirmishBase() : base()
        {

        }

        public TScenarioTypeSkirmishBase(String name)
            : base(name)
        {

        }
        #endregion
        #region NbTeamMin
        public override int NbTeamMin()
        {
            // Fixed at two for every subclass, whatever NbPlayerMax returns.
            return 2;
        }
        #endregion
        #region Validate
        public override bool Validate(TWorld world, out TList<String> errorList)
        {
            // This creates errorList with the unique-tag errors; each later step appends to the
            // same list, so its final count decides the return value.
            HasOnlyUniqueTag(world, out errorList);
            // Verif peoples
            TList<TPeople> playerPeopleList;
            // Also yields the player list; when there are too few peoples the list comes back
            // empty.
            CheckPeople(world, errorList, out playerPeopleList);
            // start
            if (errorList.Count == 0)
            {
                // Start tags are checked only when no earlier error exists, including unique-tag
                // errors.
                foreach (TPeople people in playerPeopleList)
                {
                    TList<String> errorListLocal;
                    // start
                    ProtectedRetrieveUniqueTag(world, people, "start", out errorListLocal);
                    errorList.AddRange(errorListLocal);
                }
            }

            TList<String> errorListLocal2;
            // Runs even when earlier checks failed, so its errors are always appended.
            CheckNbActiveUnit(world, out errorListLocal2);
            errorList.AddRange(errorListLocal2);

            // return ok
            return (errorList.Count == 0);
        }

        /// <summary>
        /// Appends at most one error. For Skirmish3 (NbPlayerMax 3), a world with 3 peoples fails
        /// the first test because it needs 4, and a world with 4 peoples of which only 2 are
        /// players fails the second test.
        /// </summary>
        private void CheckPeople(TWorld world, TList<String> errorList, out TList<TPeople> playerPeopleList)
        {
            playerPeopleList = new TList<TPeople>();

            // plus one for the nature
            if (world.PeopleList.Count < this.NbPlayerMax() + 1)
            {
                errorList.Add("There must be at least " + (this.NbPlayerMax()+1) + " Peoples");
                return;
            }

            playerPeopleList = RetrievePlayerPeopleList(world);
            if (playerPeopleList.Count != this.NbPlayerMax())
            {
                errorList.Add("There is not " + this.NbPlayerMax() + " Player People");
            }
        }
        #endregion
        public override bool DisplayClock()
        {
            return true;
        }

        #region Icon
        public override int Icon()
        {
            // Shares the exploration scenario image as its icon.
            return Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.ScenarioExploration;
        }
        #endregion

        #region RootMapConfigurationType
        public override Type RootMapConfigurationType()
        {
            return null;
        }
        #endregion

        #region NbPeopleDead
        // return the number of people that are dead 
        // and 
        // fill 
        // the list of newly to be added in EndedGamePeopleList
        private int NbPeopleDead(TWorld world, out TList<TPeople> newPeopleGameToEndList)
        {
            // output init
            newPeopleGameToEndList = null;
            // list of player
            TList<TPeople> playerPeopleList = this.RetrievePlayerPeopleList(world);
            // The count includes players already in EndedGamePeopleList, but the out list holds
            // only players not yet ended and stays null when there are none, so callers must
            // null-check it.
            int nbPeopleDead = 0;
            foreach (TPeople playerPeople in playerPeopleList)
            {
                if (IsPeopleDead(playerPeople) == true)
                {
                    nbPeopleDead++;
                    if (world.EndedGamePeopleList.Contains(playerPeople) == false)
                    {
                        // lazy alloc
                        if (newPeopleGameToEndList == null)
                        {
                            newPeopleGameToEndList = new TList<TPeople>();
                        }
                        newPeopleGameToEndList.Add(playerPeople);
                    }
                }
            }
            return (nbPeopleDead);
        }
        #endregion
        #region IsGameFinished_SideEffectToEndPeopleGame_IFN
        protected override bool IsGameFinished_SideEffectToEndPeopleGame_IFN(TWorld world)
        {
            // end people game
            TList<TPeople> newPeopleGameToEndList;
            int nbPeopleDead = this.NbPeopleDead(world, out newPeopleGameToEndList);
            
            // With NbPlayerMax 3, two dead players give 2 >= 2 and the game is over, while one
            // dead player gives 1 >= 2, which is false.
            bool finished = (nbPeopleDead >= this.NbPlayerMax()-1);// game over if only one not dead
            
            // other end game criteria
            if (finished == false)
            {
            	// end player game if needed
            	if(newPeopleGameToEndList != null)
            	{
            		// Newly dead players are ended one by one only while the game continues. When
            		// this check finishes the game, they stay out of EndedGamePeopleList and
            		// OnGameFinished classifies them instead.
            		foreach(TPeople people in newPeopleGameToEndList)
            		{
            			world.EndPeopleGame(people, false , false);
            		}
            	}
            }

            // second time limit
            double limitInSecond;
            // The timeout and NbAliveTeam tests are ORed in after the per-player step, so the game
            // can finish on them even when fewer than NbPlayerMax-1 players are dead;
            // limitInSecond is not read here.
            bool timeoutMulti = TScenarioType.IsTimeoutMulti(world, out limitInSecond);
            finished |= (base.NbAliveTeam(world)<=1 || timeoutMulti);
            return(finished);
        }
        #endregion
        #region OnGameFinished
        protected override void OnGameFinished(TWorld world)
        {
            // The result is computed only once; a later call leaves an existing EndOfGameInfo
            // untouched.
            if (world.EndOfGameInfo == null)
            {
                // second time limit
                double limitInSecond;
                bool timeoutMulti = TScenarioType.IsTimeoutMulti(world, out limitInSecond);
                TList<TPeople> playerPeopleList = this.RetrievePlayerPeopleList(world);
                TList<TPeople> winners = new TList<TPeople>();
                TList<TPeople> defaiteds = new TList<TPeople>();
                TList<TPeople> neitherWinNorLose = new TList<TPeople>();
                TList<TPeople> abandons = new TList<TPeople>();
                // On timeout nobody wins: players already ended earlier are defeated, and those
                // still playing are neither winners nor losers.
                if (timeoutMulti == true)
                {// timeout
                    foreach (TPeople playerPeople in playerPeopleList)
                    {
                        if (playerPeople.IsAbandon == true)
                        {
                            abandons.Add(playerPeople);
                        }
                        else
                        {
                            if (world.EndedGamePeopleList.Contains(playerPeople) == true)
                            {// triumph first
                                defaiteds.Add(playerPeople);
                            }
                            else
                            {// triumph after
                                neitherWinNorLose.Add(playerPeople);
                            }
                        }
                    }
                }
                else
                {
                    TList<TPeople> newPeopleGameToEndList;
                    // In a Duel where both players die in the same check, NbPeopleDead returns 2,
                    // which equals 2. Neither player was ended, so both land in neitherWinNorLose.
                    if (this.NbPeopleDead(world, out newPeopleGameToEndList) == this.NbPlayerMax())
                    {// every one is dead at the same time
                        foreach (TPeople playerPeople in playerPeopleList)
                        {
                            if (playerPeople.IsAbandon == true)
                            {
                                abandons.Add(playerPeople);
                            }
                            else
                            {
                                if (world.EndedGamePeopleList.Contains(playerPeople) == true)
                                {// triumph first
                                    defaiteds.Add(playerPeople);
                                }
                                else
                                {// trimumph after
                                    neitherWinNorLose.Add(playerPeople);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Normal finish: abandoning takes precedence, then an earlier end counts
                        // as defeat, then IsPeopleDead separates the defeated from the winners.
                        foreach (TPeople playerPeople in playerPeopleList)
                        {
                            if (playerPeople.IsAbandon == true)
                            {
                                abandons.Add(playerPeople);
                            }
                            else
                            {
                                if (world.EndedGamePeopleList.Contains(playerPeople) == true)
                                {// triumph first
                                    defaiteds.Add(playerPeople);
                                }
                                else
                                {
                                    if (IsPeopleDead(playerPeople) == true)
                                    {// defeated
                                        defaiteds.Add(playerPeople);
                                    }
                                    else
                                    {// win
                                        winners.Add(playerPeople);
                                    }
                                }
                            }
                        }
                    }
                }
                // The game time is read from the scheduler at this moment and stored with the four
                // lists.
                world.EndOfGameInfo = new TEndOfGameInfo(neitherWinNorLose, winners, defaiteds, abandons, world.Scheduler.GameTimeInSeconds);
            }
        }
        #endregion
        #region MainObjective
        public override String MainObjective()
        {
            // Objective text shared by the Duel and Skirmish subclasses.
            return "Kill all enemies.";
        }
        #endregion
        #endregion
	}

    #region TScenarioTypeDuel

    /// <summary>
    /// The concrete classes differ only in NbPlayerMax. With 2 the map needs three peoples, and the
    /// game ends once one player is dead.
    /// </summary>
    [ODXDoc(Name = "Duel", Tip = "Two players are fighting until one of them resigns or not longer has units.")]
    public class TScenarioTypeDuel : TScenarioTypeSkirmishBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeDuel() : base()
        {
        }

        public TScenarioTypeDuel(String name)
            : base(name)
        {
        }
        #endregion
        #region HasRandomUnit
        protected override bool HasRandomUnit()
        {
            return false;
        }
        #endregion
        #region NbPlayerMax
        public override int NbPlayerMax()
        {
            return 2;
        }
        #endregion
        #endregion
    }
    #endregion
    #region TScenarioTypeSkirmish

    /// <summary>
    /// With NbPlayerMax 3 the map needs four peoples, and the game ends when two players are dead.
    /// </summary>
    [ODXDoc(Name = "Skirmish (3 players)", Tip = "Three players are fighting until only one has units.")]
    public class TScenarioTypeSkirmish3 : TScenarioTypeSkirmishBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeSkirmish3() : base()
        {
        }

        public TScenarioTypeSkirmish3(String name)
            : base(name)
        {
        }
        #endregion
        #region HasRandomUnit
        protected override bool HasRandomUnit()
        {
            return false;
        }
        #endregion
        #region NbPlayerMax
        public override int NbPlayerMax()
        {
            return 3;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// With NbPlayerMax 4 the map needs five peoples, and the game ends when three players are
    /// dead.
    /// </summary>
    [ODXDoc(Name = "Skirmish (4 players)", Tip = "Four players are fighting until only one has units.")]
    public class TScenarioTypeSkirmish4 : TScenarioTypeSkirmishBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeSkirmish4() : base()
        {
        }

        public TScenarioTypeSkirmish4(String name)
            : base(name)
        {
        }
        #endregion
        #region HasRandomUnit
        protected override bool HasRandomUnit()
        {
            return false;
        }
        #endregion
        #region NbPlayerMax
        public override int NbPlayerMax()
        {
            return 4;
        }
        #endregion
        #endregion
    }
    #endregion
}
