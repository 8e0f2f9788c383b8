/*
 * Tracks players on the server: each user id maps to a TPeople, a last ping time and a latency.
 * AddPlayer seeds all three maps. RegisterPing refreshes the time and latency and returns every
 * player's latency by people id. MonitorPlayers, called repeatedly, ends the game of any player
 * silent for over ten seconds, at most once per second.
 */
using System;
using System.Linq;
using Common.Delaunay;
using Common.Generic;
using Common.Geom;
using Common.RealTime;
using Common.Server;
using Common.Unit;

namespace Common.World
{
    public class TWorldServerData : TSuper
    {
        private TWorld m_World = null;
        private TDictionary<int, TPeople> m_DicoUserToPeople = null;
        private TDictionary<int, DateTime> m_DicoUserToLastPing = null;
        private TDictionary<int, Double> m_DicoUserToLatencyInSeconds = null;
        private DateTime m_DateLastMonitorPlayers;

        public TWorldPersistentData WorldPersistentData;

        public TWorldServerData(TWorld world)
        {
            m_World = world;
            m_DicoUserToPeople = new TDictionary<int, TPeople>();
            m_DicoUserToLastPing = new TDictionary<int, DateTime>();
            m_DicoUserToLatencyInSeconds = new TDictionary<int, double>();
            // Delay player monitoring
            m_DateLastMonitorPlayers = DateTime.UtcNow.AddSeconds(5);
        }

        /// <summary>
        /// Overwrites any existing entries for the user, so a fresh last ping gives ten seconds
        /// before monitoring can end the game.
        /// </summary>
        public void AddPlayer(int userId, TPeople people)
        {
            m_DicoUserToPeople[userId] = people;
            m_DicoUserToLastPing[userId] = DateTime.UtcNow;
            m_DicoUserToLatencyInSeconds[userId] = 0;
        }

        public TList<TOtherPlayerLatency> RegisterPing(int userId, double latencyInSeconds)
        {
            m_DicoUserToLastPing[userId] = DateTime.UtcNow;
            // Stores the input times 1000, so 0.05 becomes 50; this is the value reported as
            // Latency.
            m_DicoUserToLatencyInSeconds[userId] = latencyInSeconds * 1000;

            TList<TOtherPlayerLatency> otherPlayerLatencyList = new TList<TOtherPlayerLatency>();
            // Only users added through AddPlayer are reported; a ping from an unknown user updates
            // the other two maps only.
            foreach (int userIdTest in m_DicoUserToPeople.Keys)
            {
                TOtherPlayerLatency otherPlayerLatency = new TOtherPlayerLatency();
                otherPlayerLatency.PeopleId = m_DicoUserToPeople[userIdTest].Id;
                otherPlayerLatency.Latency = m_DicoUserToLatencyInSeconds[userIdTest];
                otherPlayerLatencyList.Add(otherPlayerLatency);
            }
            return otherPlayerLatencyList;
        }

        public void MonitorPlayers()
        {
            // The constructor sets the last run five seconds ahead, so the first check passes
            // about six seconds after construction.
            if (m_DateLastMonitorPlayers.AddSeconds(1) < DateTime.UtcNow)
            {
                // Monitoring player => if no ping, then kill
                m_DateLastMonitorPlayers = DateTime.UtcNow;
                foreach (int userId in m_DicoUserToPeople.Keys)
                {
                    DateTime dateTimeOfLastPing;
                    TPeople peopleToRemove = null;
                    // A user with no ping record is treated as timed out.
                    if (m_DicoUserToLastPing.TryGetValue(userId, out dateTimeOfLastPing))
                    {
                        // A ping 10.5 seconds old triggers removal; one 9 seconds old does not.
                        if (dateTimeOfLastPing.AddSeconds(10) < DateTime.UtcNow)
                        {
                            peopleToRemove = m_DicoUserToPeople[userId];
                        }
                    }
                    else
                    {
                        peopleToRemove = m_DicoUserToPeople[userId];
                    }
                    // Entries are never removed from these maps, so a stale player is seen again
                    // every second; this check skips anyone already in EndedGamePeopleList.
                    if ((peopleToRemove != null) && (!peopleToRemove.World.EndedGamePeopleList.Contains(peopleToRemove)))
                    {
                        peopleToRemove.World.EndPeopleGame(peopleToRemove, false, true);
                    }
                }
            }
        }
    }
}
