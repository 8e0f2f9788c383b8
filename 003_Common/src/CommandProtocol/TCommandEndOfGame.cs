/*
 * Settles the end of a game, or of one people's part in it. The constructor flattens a
 * TEndOfGameInfo into id-list strings, or sets IsNull when there is none. ExecuteAtomic first
 * gives non-master worlds the sent Statistics. With a positive EndedGamePeopleId it ends that
 * people and checks whether the remaining players form a single winning team. Otherwise it
 * rebuilds the final result from the id strings and stores it in the world's EndOfGameInfo.
 */
using System;
using Common.CommandBase;
using Common.Generic;
using Common.Helper;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandEndOfGame : TCommandAtomic
    {
        /// <summary>
        /// Set by the constructor when no end info exists. With EndedGamePeopleId 0 it clears the
        /// world's EndOfGameInfo.
        /// </summary>
        [ODX]
        public bool IsNull;
        /// <summary>
        /// A positive value selects the per-people branch. The TEndOfGameInfo constructor leaves it
        /// 0 and leaves Statistics null, so such commands take the id-string branch.
        /// </summary>
        [ODX]
        public int EndedGamePeopleId;
        [ODX]
        public bool IsAbandon;
        [ODX]
        public bool IsPeopleNotEvenStarted;
        [ODX]
        public string DrawPeopleIdListAsString;
        [ODX]
        public string WinnerPeopleIdListAsString;
        [ODX]
        public string LooserPeopleIdListAsString;
        [ODX]
        public string AbandonPeopleIdListAsString;
        [ODX]
        public double TotalGameTimeInSeconds;
        /// <summary>
        /// Sent to non-master worlds. A null value still gives them a fresh, empty TStatistics.
        /// </summary>
        [ODX]
        public TStatistics Statistics;

        public TCommandEndOfGame()
            : base()
        {
        }

        public TCommandEndOfGame(TEndOfGameInfo endOfGameInfo)
            : base()
        {
            if (endOfGameInfo != null)
            {
                this.IsNull = false;
                this.DrawPeopleIdListAsString = THelperUniqueIdList.GetIdListAsString<TPeople>(endOfGameInfo.DrawPeopleList);
                this.WinnerPeopleIdListAsString = THelperUniqueIdList.GetIdListAsString<TPeople>(endOfGameInfo.WinnerPeopleList);
                this.LooserPeopleIdListAsString = THelperUniqueIdList.GetIdListAsString<TPeople>(endOfGameInfo.LooserPeopleList);
                this.AbandonPeopleIdListAsString = THelperUniqueIdList.GetIdListAsString<TPeople>(endOfGameInfo.AbandonPeopleList);
                this.TotalGameTimeInSeconds = endOfGameInfo.TotalGameTimeInSeconds;
            }
            else
            {
                this.IsNull = true;
            }
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            if (contextGetter.World.IsMaster == false)
            {
                if (this.Statistics == null)
                {
                    contextGetter.World.Statistics = new TStatistics();
                }
                else
                {
                    contextGetter.World.Statistics = this.Statistics;
                }                
            }

            if (this.EndedGamePeopleId > 0)
            {
                // Candidates are started, non-abandoned players, other than the ending one, that
                // are not already in EndedGamePeopleList.
                TList<TPeople> propablyWinner_playerPeopleList = new TList<TPeople>();
                TEndOfGameInfo endOfGameInfo;

                endOfGameInfo = new TEndOfGameInfo(this.TotalGameTimeInSeconds);

                TPeople endedPeople = null;
                int playerPeopleCount = 0;
                foreach (TPeople people in contextGetter.World.PeopleList)
                {
                    if (people.IsPlayer)
                    {
                        playerPeopleCount++;
                        if (people.IsNotEvenStarted == false
                            && people.IsAbandon == false
                            && contextGetter.World.EndedGamePeopleList.Contains(people) == false
                            && people.Id != this.EndedGamePeopleId)
                        {
                            propablyWinner_playerPeopleList.Add(people);
                        }
                    }
                    // The ending people is matched whether or not it is a player.
                    if (people.Id == this.EndedGamePeopleId)
                    {
                        endedPeople = people;
                    }
                }

                if (endedPeople != null)
                {
                    // Its flags are updated first, so the loser/abandon split below already sees
                    // them.
                    endedPeople.IsNotEvenStarted = this.IsPeopleNotEvenStarted;
                    endedPeople.IsAbandon = this.IsAbandon;

                    // With no candidates left, the end info holds only the total time and no
                    // people lists.
                    if (propablyWinner_playerPeopleList.Count == 0)
                    {
                        contextGetter.World.EndOfGameInfo = endOfGameInfo;
                    }
                    else
                    {
                        bool hasWon = true;
                        // Each candidate is compared only with the first. Example: players A, B
                        // and C, where A and C are not teamed. B abandons, so the candidates are A
                        // and C, hasWon is false, and B is ended through EndPeopleGame. When C
                        // later ends, only A remains, the loop does not run, and A wins. C becomes
                        // a loser and B goes in the abandon list.
                        for (int i = 1; i < propablyWinner_playerPeopleList.Count; i++)
                        {
                            hasWon &= propablyWinner_playerPeopleList[0].IsTeamWith(propablyWinner_playerPeopleList[i]); 
                        }

                        if (hasWon)
                        {
                            TList<TPeople> draw_playerPeopleList = new TList<TPeople>();
                            TList<TPeople> winner_playerPeopleList = new TList<TPeople>();
                            TList<TPeople> looser_playerPeopleList = new TList<TPeople>();
                            TList<TPeople> abandon_playerPeopleList = new TList<TPeople>();
                            winner_playerPeopleList.AddRange(propablyWinner_playerPeopleList);
                            // Losers are all started, non-abandoned players not among the winners,
                            // including the ending people and those who ended earlier. The draw
                            // list stays empty on this path.
                            foreach (TPeople people in contextGetter.World.PeopleList)
                            {
                                if (people.IsNotEvenStarted == false
                                    && people.IsPlayer)
                                {
                                    if (people.IsAbandon)
                                    {
                                        abandon_playerPeopleList.Add(people);
                                    }
                                    else if (winner_playerPeopleList.Contains(people) == false)
                                    {
                                        looser_playerPeopleList.Add(people);
                                    }
                                }
                            }
                            endOfGameInfo = new TEndOfGameInfo(draw_playerPeopleList, winner_playerPeopleList, looser_playerPeopleList, abandon_playerPeopleList, this.TotalGameTimeInSeconds);
                            contextGetter.World.EndOfGameInfo = endOfGameInfo;
                        }
                        else
                        {
                            // Only this branch calls EndPeopleGame, and only once per people. When
                            // a winning team is found, the ending people is not passed to it.
                            if (contextGetter.World.EndedGamePeopleList.Contains(endedPeople) == false)
                            {
                                contextGetter.World.EndPeopleGame(endedPeople, this.IsPeopleNotEvenStarted, this.IsAbandon);
                            }
                        }
                    }
                }
            }
            else
            {
                if (this.IsNull)
                {
                    contextGetter.World.EndOfGameInfo = null;
                }
                else
                {
                    TList<TPeople> draw_playerPeopleList = new TList<TPeople>();
                    TList<TPeople> winner_playerPeopleList = new TList<TPeople>();
                    TList<TPeople> looser_playerPeopleList = new TList<TPeople>();
                    TList<TPeople> abandon_playerPeopleList = new TList<TPeople>();

                    // Ids are mapped with GetPeopleFromId, and whatever it returns for an unknown
                    // id goes into the list as is.
                    foreach (int peopleId in THelperIntList.ConvertToIntList(this.DrawPeopleIdListAsString))
                    {
                        draw_playerPeopleList.Add(contextGetter.World.GetPeopleFromId(peopleId));
                    }
                    foreach (int peopleId in THelperIntList.ConvertToIntList(this.WinnerPeopleIdListAsString))
                    {
                        winner_playerPeopleList.Add(contextGetter.World.GetPeopleFromId(peopleId));
                    }
                    foreach (int peopleId in THelperIntList.ConvertToIntList(this.LooserPeopleIdListAsString))
                    {
                        looser_playerPeopleList.Add(contextGetter.World.GetPeopleFromId(peopleId));
                    }
                    foreach (int peopleId in THelperIntList.ConvertToIntList(this.AbandonPeopleIdListAsString))
                    {
                        abandon_playerPeopleList.Add(contextGetter.World.GetPeopleFromId(peopleId));
                    }

                    TEndOfGameInfo endOfGameInfo = new TEndOfGameInfo(draw_playerPeopleList, winner_playerPeopleList, looser_playerPeopleList, abandon_playerPeopleList, this.TotalGameTimeInSeconds);
                    contextGetter.World.EndOfGameInfo = endOfGameInfo;
                }
            }
        }
    }
}
