/*
 * Holds the behaviour shared by the scenario types. This covers finding per-faction tag markers
 * (units whose type is TUnitTemplateBalise, carrying a string property), building game slots from
 * 'start' tags, checking maps, and assembling the server command that drives a game.
 * CreateCommandOnServer runs two things in parallel: a loop that polls
 * IsGameFinished_SideEffectToEndPeopleGame_IFN every half second and then calls OnGameFinished,
 * and, when allowed, a random spawn of a campaign unit. Subclasses supply the end condition, the
 * end-of-game result and whether random units appear.
 */
namespace UnitTemplate.ScenarioType
{
    using System;
    using System.Collections.Generic;
    using global::Common.Base;
    using global::Common.CommandBase;
    using global::Common.CommandIA;
    using global::Common.CommandIAClient;
    using global::Common.Game;
    using global::Common.Generic;
    using global::Common.Geom;
    using global::Common.Helper;
    using global::Common.ODX;
    using global::Common.Unit;
    using global::Common.World;
    using Message.Ressource;
    using UnitTemplate.CommandScript;
    using UnitTemplate.Common;
    using UnitTemplate.UnitType;

    public abstract class TScenarioTypeCommon : TScenarioType
    {
        /// <summary>
        /// Lets each subclass decide whether CreateCommandOnServer adds the random-unit spawn
        /// command.
        /// </summary>
        protected abstract bool HasRandomUnit();

        public TScenarioTypeCommon()
        {
        }

        public TScenarioTypeCommon(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Scans every unit for a marker owned by people whose string property equals tagName, and
        /// returns that marker's position. The first match wins, each further match adds a 'more
        /// than one' error, and no match adds a 'needs a tag' error. errorList is always a fresh
        /// list, so callers merge it into their own.
        /// </summary>
        protected TVector2D ProtectedRetrieveUniqueTag(TWorld world, TPeople people, string tagName, out TList<string> errorList)
        {
            errorList = new TList<string>();

            var found = false;
            // Returned unchanged when no matching tag exists, so callers that ignore errorList get
            // (-1, -1).
            TVector2D position2D = new TVector2D(-1, -1);
            foreach (TUnit unit in world.UnitList)
            {
                if (unit.UnitType is TUnitTemplateBalise)
                {
                    var prop = unit.FindProperty((TPropertyType)(unit.UnitType as TUnitTemplateBalise).PropertyTypeName);
                    if ((prop as TPropertyString).StringValue == tagName && unit.People == people)
                    {
                        if (found == true)
                        {
                            errorList.Add("Faction " + people.Id + " has more than one '" + tagName + "' tag");
                        }
                        else
                        {
                            found = true;
                            position2D = unit.Position2D;
                        }
                    }
                }
            }

            if (found == false)
            {
                errorList.Add("Faction " + people.Id + " needs a '" + tagName + "' tag");
            }

            return position2D;
        }

        /// <summary>
        /// Works on save data rather than a live world. For each player people, every marker unit
        /// of that people tagged 'start' becomes a slot at its position. A player with two 'start'
        /// tags gets two slots, one with none gets none, and no error is raised here.
        /// </summary>
        public override TList<TGameSlot> CreateGameSlotList(TSaveWorld saveWorld)
        {
            var res = new TList<TGameSlot>();

            foreach (var people in saveWorld.SavePeopleList)
            {
                if (people.IsPlayer)
                {
                    foreach (var unit in saveWorld.SaveUnitList)
                    {
                        if ((unit.UnitType is TUnitTemplateBalise) && unit.PeopleId == people.Id)
                        {
                            // Saved properties are stored by position, so the index of the
                            // marker's property type in the unit type's list selects the matching
                            // entry in the saved unit's property list.
                            var posPropType = unit.UnitType.PropertyList.IndexOf((TPropertyType)(unit.UnitType as TUnitTemplateBalise).PropertyTypeName);
                            var prop = unit.PropertyList[posPropType];
                            if ((prop as TSavePropertyString).String == "start")
                            {
                                var gameSlot = new TGameSlot();
                                gameSlot.PeopleId = people.Id;
                                gameSlot.StartingPoint = unit.Position2D;
                                res.Add(gameSlot);
                            }
                        }
                    }
                }
            }

            return res;
        }

        public override TVector2D RetrieveStartingPoint(TWorld world, TPeople people)
        {
            return this.RetrieveUniqueTag(world, people, "start");
        }

        /// <summary>
        /// Drops the error list, so a missing tag quietly yields (-1, -1) and a duplicated tag
        /// yields its first match.
        /// </summary>
        public override TVector2D RetrieveUniqueTag(TWorld world, TPeople people, string tag)
        {
            TList<string> errorList;
            var pos = this.ProtectedRetrieveUniqueTag(world, people, tag, out errorList);
            return pos;
        }

        /// <summary>
        /// Builds the end watcher: half-second waits repeat until the end condition returns true,
        /// and OnGameFinished follows in sequence. The result is therefore written only after the
        /// condition has held.
        /// </summary>
        private TCommand CreateCommandWaitEndOfGame()
        {
            var sequence = new TCommandSequence();
            sequence.List = new TList<TCommand>();

            var CommandWaitFaststForEndPeopleGame_Fast = new TCommandWait(0.5);
            var ConditionEndPeopleGame_SideEffect = new TConditionCallFunctionWithWorld(this.IsGameFinished_SideEffectToEndPeopleGame_IFN);
            var repeateUntilPeopleGameIsFinished = new TCommandRepeat()
                {
                    Command = CommandWaitFaststForEndPeopleGame_Fast,
                    ExitIfConditionIsTrue = ConditionEndPeopleGame_SideEffect
                };
                
            sequence.List.Add(repeateUntilPeopleGameIsFinished);

            var CommandActionEndPeopleGame_SideEffect = new TCommandCallFunctionWithWorld(this.OnGameFinished);
            sequence.List.Add(CommandActionEndPeopleGame_SideEffect);

            return sequence;
        }

        /// <summary>
        /// Wraps the spawn in a random choice: Command1 runs with the campaign's
        /// RandomUnitProbabilityPercent, and Command2 does nothing. Only maps with one player and
        /// at least one neutral people get a real spawn, made for the first neutral people found;
        /// otherwise both branches do nothing.
        /// </summary>
        private TCommand CreateCommandSpawnRandomUnitAndMoveIt(TWorld world)
        {
            var commandRandomlySpawnRandomUnitAndMoveIt = new TCommandRandom();
            commandRandomlySpawnRandomUnitAndMoveIt.PercentChoiceCommand1 = TConst.GetSingleton().GetConstCampaign(world.IdCampaign).RandomUnitProbabilityPercent;
            commandRandomlySpawnRandomUnitAndMoveIt.Command2 = new TCommandDoNothing();
            if (this.NbPlayerMax() == 1)
            {
                foreach (var people in world.PeopleList)
                {
                    if (people.IsNeutral())
                    {
                        var commandSpawnAndMoveRandomlyRandomUnit = new TCommandCreateUnitAndMoveItRandomly();
                        commandSpawnAndMoveRandomlyRandomUnit.UnitType = TConst.GetSingleton().GetConstCampaign(world.IdCampaign).RandomUnit;
                        commandSpawnAndMoveRandomlyRandomUnit.Faction = people.Id;
                        commandRandomlySpawnRandomUnitAndMoveIt.Command1 = commandSpawnAndMoveRandomlyRandomUnit;
                        return commandRandomlySpawnRandomUnitAndMoveIt;
                    }
                }
            }

            commandRandomlySpawnRandomUnitAndMoveIt.Command1 = new TCommandDoNothing();
            return commandRandomlySpawnRandomUnitAndMoveIt;
        }

        /// <summary>
        /// Returns the parallel root command run on the server. The end-of-game watcher is always
        /// included; the random spawner is included only when TLootQuantity.NO_LOOT is false and
        /// HasRandomUnit returns true.
        /// </summary>
        public override TCommand CreateCommandOnServer(TWorld world, IGetUnitTypeById getUnitTypeById)
        {
            var parallel = new TCommandParallel();
            parallel.List = new TList<TCommand>();

            parallel.List.Add(this.CreateCommandWaitEndOfGame());

            if (!TLootQuantity.NO_LOOT && this.HasRandomUnit())
            {
                parallel.List.Add(this.CreateCommandSpawnRandomUnitAndMoveIt(world));
            }

            return parallel;
        }

        /// <summary>
        /// The default end condition never returns true, so the watcher loop keeps repeating unless
        /// a subclass overrides it.
        /// </summary>
        protected virtual bool IsGameFinished_SideEffectToEndPeopleGame_IFN(TWorld world)
        {
            return false;
        }

        /// <summary>
        /// Does nothing by default; subclasses record the end-of-game result here.
        /// </summary>
        protected virtual void OnGameFinished(TWorld world)
        {
        }

        /// <summary>
        /// A people counts as dead once none of its units has a shootable type, which includes
        /// owning no units at all.
        /// </summary>
        protected bool IsPeopleDead(TPeople people)
        {
            foreach (var unit in people.UnitList)
            {
                if (unit.UnitType.IsShootable)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Counts the teams that still have a player people not in EndedGamePeopleList. Team 0
        /// means no team, so each such player counts alone: live players on teams 0, 0, 2, 2 and 3
        /// give entries 0, 0, 2 and 3, for a result of 4.
        /// </summary>
        protected int NbAliveTeam(TWorld world)
        {
            var listAliveTeam = new TList<int>();
            foreach (var people in world.PeopleList)
            {
                if (people.IsPlayer && !world.EndedGamePeopleList.Contains(people))
                {
                    if (people.Team == 0)
                    {
                        // Team 0 = People Alone: each such people counts as one team.
                        listAliveTeam.Add(0);
                        continue;
                    }

                    if (!listAliveTeam.Contains(people.Team))
                    {
                        listAliveTeam.Add(people.Team);
                    }
                }
            }

            return listAliveTeam.Count;
        }

        /// <summary>
        /// Adds an error when the whole world exceeds TWorld.NB_LIMIT_ACTIVE_UNITS, and one more
        /// for each player people over NB_LIMIT_ACTIVE_UNITS_PAR_PLAYER. errorList is always a new
        /// list.
        /// </summary>
        public void CheckNbActiveUnit(TWorld world, out TList<string> errorList)
        {
            errorList = new TList<string>();

            var NbActiveUnits = world.RetrieveNbActiveUnits();
            if (NbActiveUnits > TWorld.NB_LIMIT_ACTIVE_UNITS)
            {
                errorList.Add("Too many active units: " + NbActiveUnits + " instead of " + TWorld.NB_LIMIT_ACTIVE_UNITS + " allowed.");
            }

            foreach (var people in world.PeopleList)
            {
                if (people.IsPlayer)
                {
                    NbActiveUnits = people.RetrieveNbActiveUnits();
                    if (NbActiveUnits > TWorld.NB_LIMIT_ACTIVE_UNITS_PAR_PLAYER)
                    {
                        errorList.Add("Too many active units for faction " + people.Id + ": " + NbActiveUnits + " instead of " + TWorld.NB_LIMIT_ACTIVE_UNITS_PAR_PLAYER + " allowed.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any player people has no shootable unit. Returns false when
        /// every player has one, or when there are no players.
        /// </summary>
        public override bool NeedsUnit(TWorld world)
        {
            foreach (var people in world.PeopleList)
            {
                if (people.IsPlayer)
                {
                    var hasUnit = false;
                    foreach (var unit in people.UnitList)
                    {
                        if (unit.UnitType.IsShootable)
                        {
                            hasUnit = true;
                        }
                    }

                    if (!hasUnit)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Records, for each tag string, the set of peoples that already own it. The same tag on
        /// different peoples is allowed, but a repeat within one people adds a 'Duplicate tag'
        /// error, and a marker with a null tag adds a 'needs a defined Name' error. Returns true
        /// only when no error was added.
        /// </summary>
        public bool HasOnlyUniqueTag(TWorld world, out TList<string> errorList)
        {
            var tagAndOccurences = new TDictionary<TString, TSet<TPeople>>();
            errorList = new TList<string>();
            foreach (var unit in world.UnitList)
            {
                if (unit.UnitType is TUnitTemplateBalise)
                {
                    var prop = unit.FindProperty((TPropertyType)(unit.UnitType as TUnitTemplateBalise).PropertyTypeName);

                    var tag = (prop as TPropertyString).StringValue;
                    if (tag == null)
                    {
                        errorList.Add("Tag at position " + unit.Position2D.ToDisplayableString() + " needs a defined Name");
                    }
                    else
                    {
                        if (tagAndOccurences.ContainsKey(tag))
                        {
                            if (tagAndOccurences[tag].Contains(unit.People))
                            {
                                errorList.Add("Duplicate tag '" + tag + "' for People " + unit.People.Id);
                            }
                            else
                            {
                                tagAndOccurences[tag].Add(unit.People);
                            }
                        }
                        else
                        {
                            tagAndOccurences[tag] = new TSet<TPeople>();
                            tagAndOccurences[tag].Add(unit.People);
                        }
                    }
                }
            }

            return errorList.Count == 0;
        }

        /// <summary>
        /// Without a map configuration, a fixed notice is returned. Otherwise the configuration
        /// builds the text; TMapConfigurationSolo, for example, calls back into MainObjective.
        /// </summary>
        public override string GetInstructions(TMapConfiguration mapConfigurationOrNull)
        {
            if (mapConfigurationOrNull != null)
            {
                return mapConfigurationOrNull.GetDocumentation(this);
            }

            return "No XP/Score configured.";
        }
    }
}
