/*
 * Defines the rules for totem games with two to eight players, where a player is counted as out
 * once none of its units has a totem unit type. Validate checks the map: NbPlayerMax players plus
 * one extra people, a unique "start" tag and at least one totem per player, and the active units.
 * During play IsGameFinished_SideEffectToEndPeopleGame_IFN uses NbPeopleDead, which relies on
 * DoesPeopleHaveATotem, to end the game of newly totem-less players. OnGameFinished then writes
 * winners, defeated, abandoned and neither lists into world.EndOfGameInfo once. On the client,
 * OnStartOnClient shows a minimap blip on each enemy totem and launches commands that remove each
 * blip once its totem is killed.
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
	/// Common base for Scenario Totem Games
	/// Each player has a totem
	/// End when only one faction has a totem
	/// Abstract
	/// </summary>
	public abstract class TScenarioTypeTotemBase : TScenarioTypeCommon
	{
        #region Methods
        #region Constructor
        public TScenarioTypeTotemBase() : base()
        {

        }

        public TScenarioTypeTotemBase(String name)
            : base(name)
        {

        }
        #endregion
        #region NbTeamMin
        public override int NbTeamMin()
        {
            // Fixed at two for every totem subclass, whatever NbPlayerMax returns.
            return 2;
        }
        #endregion
        #region RetrieveTotemList
        /// <summary>
        /// Scans every unit in the world and keeps those whose unit type is TUnitTemplateTotem or
        /// derives from it and whose owner is the given people. The result is empty when there are
        /// none, and Validate only uses its count.
        /// </summary>
        protected TList<TUnit> RetrieveTotemList(TWorld world, TPeople people)
        {
        	TList<TUnit> totemList = new TList<TUnit>();
        	foreach(TUnit unit in world.UnitList)
        	{
        		if(unit.UnitType is TUnitTemplateTotem==true
        		   && unit.People==people)
        		{
        			totemList.Add(unit);
        		}
        	}
        	return(totemList);
        }
        #endregion
        #region Validate
        public override bool Validate(TWorld world, out TList<String> errorList)
        {
            // This creates errorList with the unique-tag errors; every later check appends to it,
            // and its final count is the result.
            HasOnlyUniqueTag(world, out errorList);
            // Verif peoples
            TList<TPeople> playerPeopleList;
            // When there are too few peoples the returned player list is empty, so the per-player
            // loop below checks nobody.
            CheckPeople(world, errorList, out playerPeopleList);
            // start
            if (errorList.Count == 0)
            {
                // Per-player checks run only when no earlier error was recorded. Each player may
                // add a start-tag error and a totem error.
                foreach (TPeople people in playerPeopleList)
                {
                    TList<String> errorListLocal;
                    // start
                    ProtectedRetrieveUniqueTag(world, people, "start", out errorListLocal);
                    errorList.AddRange(errorListLocal);
                    // Totem
                    if(RetrieveTotemList(world, people).Count==0)
                    {
                    	errorList.Add("Faction " + people.Id + " should have a Totem");
                    }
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
        /// Appends at most one error. For Totem5 (NbPlayerMax 5) the world needs at least 6
        /// peoples, and exactly 5 of them must be player peoples.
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

		#region DoesPeopleHaveATotem
        /// <summary>
        /// Unlike RetrieveTotemList, this reads the people's own UnitList. It returns true at the
        /// first totem found and false when the list is empty or holds no totem.
        /// </summary>
        protected bool DoesPeopleHaveATotem(TPeople people)
        {
            foreach(TUnit unit in people.UnitList)
            {
            	if(unit.UnitType is TUnitTemplateTotem==true)
            	{
            		return(true);
            	}
            }
			return(false);
		}
        #endregion
        #region NbPeopleDead
        // return the number of people that have no more totem
        // and 
        // fill 
        // the list of newly to be added in EndedGamePeopleList
        private int NbPeopleDead(TWorld world, out TList<TPeople> newPeopleGameToEndList)
        {
            // output init
            newPeopleGameToEndList = null;
            // list of player
            TList<TPeople> playerPeopleList = this.RetrievePlayerPeopleList(world);
            // Counts every totem-less player, including those already ended. The out list holds
            // only players not yet in EndedGamePeopleList and stays null when there are none.
            int nbPeopleDead = 0;
            foreach (TPeople playerPeople in playerPeopleList)
            {
                if (this.DoesPeopleHaveATotem(playerPeople) == false)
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
            
            // For Totem8, seven totem-less players give 7 >= 7 and the game finishes; with six the
            // game continues.
            bool finished = (nbPeopleDead >= this.NbPlayerMax()-1);// game over if only one not dead
            
            // other end game criteria
            if (finished == false)
            {
            	// end player game if needed
            	if(newPeopleGameToEndList != null)
            	{
            		// Newly totem-less players are ended only while the game continues. If this
            		// check finishes the game, OnGameFinished classifies them instead.
            		foreach(TPeople people in newPeopleGameToEndList)
            		{
            			world.EndPeopleGame(people, false , false);
            		}
            	}
            }

            // second time limit
            double limitInSecond;
            // The timeout and NbAliveTeam tests can finish the game even when the totem count does
            // not; limitInSecond is not read here.
            bool timeoutMulti = TScenarioType.IsTimeoutMulti(world, out limitInSecond);
            finished |= (base.NbAliveTeam(world)<=1 || timeoutMulti);
            return(finished);
        }
        #endregion
        #region OnGameFinished
        protected override void OnGameFinished(TWorld world)
        {
            // Guarded so that EndOfGameInfo is built only on the first call.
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
                // On timeout nobody wins: players ended earlier are defeated, and the rest are
                // neither winners nor losers.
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
                    // When every player lost its totem in the same check, nobody wins. Players
                    // ended earlier are defeated, and the rest go to neitherWinNorLose.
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
                        // as defeat, then keeping a totem decides between winning and defeat.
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
                                    if (this.DoesPeopleHaveATotem(playerPeople) == true)
                                    {// win
                                        winners.Add(playerPeople);
                                    }
                                    else
                                    {// defeated
                                        defaiteds.Add(playerPeople);
                                    }
                                }
                            }
                        }
                    }
                }
                // The game time is read from the scheduler now and stored with the four lists.
                world.EndOfGameInfo = new TEndOfGameInfo(neitherWinNorLose, winners, defaiteds, abandons, world.Scheduler.GameTimeInSeconds);
            }
        }
        #endregion
        #region MainObjective
        public override String MainObjective()
        {
            // Objective text shared by every totem subclass.
            return "Destroy all enemy Totems.";
        }
        #endregion

		#region LaunchBlip
		/// <summary>
		/// Builds the command for one enemy totem: it shows a minimap blip in the colour of the
		/// totem's owner at the totem's 2D position, then waits for the totem to die and kills the
		/// blip. PlayMinimapBlip_IFP may return null, and a blip that is already killed here gets
		/// no kill step, so the sequence then only waits.
		/// </summary>
		private TCommand LaunchBlip(TWorld worldSlave, TUnit totem, TPeople playerPeople)
		{
            // start minimap beacon
			TKillable minimapBeacon = worldSlave.WorldClientData.PlayMinimapBlip_IFP(new TMinimapBlip(0, true, 6.0, 2.0, totem.People.Color), totem.Position2D, playerPeople);
			// join or launch a task to kill totem
			TCommandSequence commandSequence = new TCommandSequence();
			// The wait is added first and the kill after it, so the blip is removed only once the
			// totem has been killed.
			commandSequence.List = new TList<TCommand>();
			
			// wait for totem to be killed
			TCommandWaitKillableIsKilled commandWaitForTotemKilled = new TCommandWaitKillableIsKilled(totem);
			commandSequence.List.Add(commandWaitForTotemKilled);
			
			// kill the beacon
			if(minimapBeacon != null && minimapBeacon.Killed == false)
			{
				TCommandKillKillable commandKill = new TCommandKillKillable(minimapBeacon);
				commandSequence.List.Add(commandKill);
			}
			
			return(commandSequence);
		}
        #endregion

        #region OnStartOnClient
        /// <summary>
        /// Runs on the client world for one player. One blip sequence per enemy totem is gathered
        /// into a single parallel command, which is launched once.
        /// </summary>
        public override void OnStartOnClient(TWorld worldSlave, TPeople playerPeople, IGetFXById getFXById)
        {
            // launch waypoint commands
            // create a parallel task
            TCommandParallel taskToLaunch = new TCommandParallel();
            taskToLaunch.List = new TList<TCommand>();
            TCommand taskForATotem;
            foreach (TUnit totem in worldSlave.UnitList)
            {
                // The as-cast matches the same totem types as the is-tests elsewhere, and the
                // condition on People skips the player's own totems.
                if ((totem.UnitType as TUnitTemplateTotem) != null
                    // not my faction
                    && totem.People != playerPeople)
                {
                	taskForATotem = LaunchBlip(worldSlave, totem, playerPeople);
                    taskToLaunch.List.Add(taskForATotem);
                }
            }
            // Launched even when no enemy totem exists, in which case the command list is empty.
            worldSlave.CommandManager.LaunchCommand(taskToLaunch, worldSlave);
        }
        #endregion
        #endregion
	}

    #region TScenarioTypeTotem

    /// <summary>
    /// Totem subclasses differ only in NbPlayerMax. With 2 the map needs three peoples, and the
    /// game ends once one player has no totem.
    /// </summary>
    [ODXDoc(Name = "Totem (2 players)", Tip = "Two players are fighting until only one has alive totems.")]
    public class TScenarioTypeTotem2 : TScenarioTypeTotemBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeTotem2() : base()
        {
        }

        public TScenarioTypeTotem2(String name)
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

    /// <summary>
    /// With NbPlayerMax 3 the map needs four peoples, and the game ends when two players have no
    /// totem.
    /// </summary>
    [ODXDoc(Name = "Totem (3 players)", Tip = "Three players are fighting until only one has alive totems.")]
    public class TScenarioTypeTotem3 : TScenarioTypeTotemBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeTotem3() : base()
        {
        }

        public TScenarioTypeTotem3(String name)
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

    [ODXDoc(Name = "Totem (4 players)", Tip = "Four players are fighting until only one has alive totems.")]
    public class TScenarioTypeTotem4 : TScenarioTypeTotemBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeTotem4() : base()
        {
        }

        public TScenarioTypeTotem4(String name)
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

    [ODXDoc(Name = "Totem (5 players)", Tip = "Five players are fighting until only one has units.")]
    public class TScenarioTypeTotem5 : TScenarioTypeTotemBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeTotem5() : base()
        {
        }

        public TScenarioTypeTotem5(String name)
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
            return 5;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// With NbPlayerMax 6 the map needs seven peoples, and the game ends when five players have no
    /// totem.
    /// </summary>
    [ODXDoc(Name = "Totem (6 players)", Tip = "Six players are fighting until only one has units.")]
    public class TScenarioTypeTotem6 : TScenarioTypeTotemBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeTotem6() : base()
        {
        }

        public TScenarioTypeTotem6(String name)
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
            return 6;
        }
        #endregion
        #endregion
    }

    [ODXDoc(Name = "Totem (7 players)", Tip = "Seven players are fighting until only one has units.")]
    public class TScenarioTypeTotem7 : TScenarioTypeTotemBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeTotem7() : base()
        {
        }

        public TScenarioTypeTotem7(String name)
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
            return 7;
        }
        #endregion
        #endregion
    }

    [ODXDoc(Name = "Totem (8 players)", Tip = "Eight players are fighting until only one has units.")]
    public class TScenarioTypeTotem8 : TScenarioTypeTotemBase
    {
        #region Methods
        #region Constructor
        public TScenarioTypeTotem8() : base()
        {
        }

        public TScenarioTypeTotem8(String name)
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
            return 8;
        }
        #endregion
        #endregion
    }
    #endregion
}
