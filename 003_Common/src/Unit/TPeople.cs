/*
 * Represents one side in a world: its id, colour, team, login, player and abandon flags, unit
 * lists, two timed location markers, pending camera move and message groups. Passing an id of 0
 * makes the world allocate one. Id 1 is treated as the neutral side by Category and by the
 * targeting checks. With logging on, changes to the camera move are written to the world's action
 * log, while Load restores state straight into fields without logging. ShootAt and IsTeamWith
 * derive hostility from id and team alone.
 */
using System;
using Common.Geom;
using Common.Generic;
using Common.Helper;
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.Interface;
using Common.CommandProtocol;
using Common.Avatar;

namespace Common.Unit
{
    public class TPeople : TSuper, IUniqueId
    {
        public readonly TWorld World;
        private int m_Id;
        public byte ColorR;
        public byte ColorG;
        public byte ColorB;
        private bool m_IsPlayer;
        private bool m_IsNotEvenStarted;
        private bool m_IsAbandon;
        private int m_Team;
        private string m_Login;
        /// <summary>
        /// Both lists are created in the constructor and exposed through getter-only properties.
        /// RetrieveNbActiveUnits counts the active list.
        /// </summary>
        private TKillableList<TUnit> m_UnitList;
        private TKillableList<TUnit> m_ActiveUnitList;
        public readonly TGISLocationMarkerWithLimitTime DangerZoneGIS;
        public readonly TGISLocationMarkerWithLimitTime AlarmPointGIS;
        private TMoveCamera m_MoveCamera; // null indicate that there is no camera movement
        public readonly TDictionary<int, TMsgGroup> DicoGroups;
        private TAchievementUserData m_AchievementUserData;
        
        public int Id
        {
            get
            {
                return m_Id;
            }
        }

        public TColor Color
        {
            get
            {
                // Builds a new TColor on each read from the three public bytes, with 255 as the
                // first argument.
                return new TColor(255, ColorR, ColorG, ColorB);
            }
        }

        public bool IsPlayer
        {
            get
            {
                return m_IsPlayer;
            }
            set
            {
                m_IsPlayer = value;
            }
        }

        public bool IsNotEvenStarted
        {
            get
            {
                return m_IsNotEvenStarted;
            }
            set
            {
                m_IsNotEvenStarted = value;
            }
        }

        public bool IsAbandon
        {
            get
            {
                return m_IsAbandon;
            }
            set
            {
                m_IsAbandon = value;
            }
        }
        
        public int Team
        {
            get
            {
                return m_Team;
            }
            set
            {
                m_Team = value;
            }
        }

        public string Login
        {
            get
            {
                return m_Login;
            }
            set
            {
                m_Login = value;
            }
        }

        public TKillableList<TUnit> UnitList
        {
            get
            {
                return m_UnitList;
            }
        }

        public TKillableList<TUnit> ActiveUnitList
        {
            get
            {
                return m_ActiveUnitList;
            }
        }
		
		public TMoveCamera MoveCamera
		{
			get{
			    return m_MoveCamera;
			}
			set
			{
				m_MoveCamera = value;
                // The logged command pairs the new value with this side's Id.
                if (World.PrepareLog)
                {
                    TCommandSetPeopleMoveCamera command = new TCommandSetPeopleMoveCamera();
                    command.MoveCamera = MoveCamera;
                    command.PeopleId = Id;
                    World.ActionLog.AddCommand(command);
                }
			}
		}

        public TAchievementUserData AchievementUserData
        {
            get
            {
                return m_AchievementUserData;
            }
        }

        public void InitAchievementUserData(TAchievementUserData achievementUserData)
        {
            m_AchievementUserData = achievementUserData;
        }

        internal TPeople(int id, byte R, byte G, byte B, TWorld world, bool isPlayer)
        {
            // World is assigned first because both the id allocation below and the MoveCamera
            // setter read it.
            World = world;
            // An id of 0 asks the world for a fresh id. Any other value is used as given, with no
            // duplicate check here.
            if (id == 0)
            {
                m_Id = World.GetNewPeopleId();
            }
            else
            {
                m_Id = id;
            }
            ColorR = R;
            ColorG = G;
            ColorB = B;
            m_IsPlayer = isPlayer;
            m_UnitList = new TKillableList<TUnit>();
            m_ActiveUnitList = new TKillableList<TUnit>();
            DangerZoneGIS = new TGISLocationMarkerWithLimitTime();
            AlarmPointGIS = new TGISLocationMarkerWithLimitTime();
            // This goes through the setter, so with logging on, construction itself logs a null
            // camera move for this id.
            MoveCamera = null;
            DicoGroups = new TDictionary<int, TMsgGroup>();
        }

        // Save - Begin
        internal TSavePeople Save()
        {
            TSavePeople savePeople = new TSavePeople();
            savePeople.Fill(this);
            return savePeople;
        }
        // Save - End

        public int RetrieveNbActiveUnits()
        {
            return m_ActiveUnitList.Count;
        }

        public string Category()
        {
            // Id 1 takes precedence over the player flag, so a player with id 1 is still reported
            // as Neutral.
            if (Id == 1)
            {
                return "Neutral";
            }
            if (m_IsPlayer)
            {
                return "Player";
            }
            return "Computer";
        }

        internal void CorrectBeforeSaveInEditor()
        {
           
        }

        // Load - Begin
        internal void Load(TSavePeople savePeople)
        {
            // Markers and groups are emptied before restoring; the unit lists are left as they
            // are.
            DangerZoneGIS.Clear();
            AlarmPointGIS.Clear();
            DicoGroups.Clear();
            m_IsNotEvenStarted = savePeople.IsNotEvenStarted;
            m_IsAbandon = savePeople.IsAbandon;
            m_Id = savePeople.Id;
            ColorR = Convert.ToByte(savePeople.ColorR);
            ColorG = Convert.ToByte(savePeople.ColorG);
            ColorB = Convert.ToByte(savePeople.ColorB);
            m_IsPlayer = savePeople.IsPlayer;
            m_Team = savePeople.Team;
            m_Login = savePeople.Login;
            // Written straight to the field, bypassing the setter, so loading does not add a
            // camera command to the log.
            m_MoveCamera = savePeople.MoveCamera;
            TList<int> undiscoveredUnitIdList = new TList<int>();
            TList<int> unknownDetectedUnitIdList = new TList<int>();
            if (savePeople.GUIGroupsOrNull != null)
            {
                foreach (TMsgGroup msgGroup in savePeople.GUIGroupsOrNull)
                {
                    // Groups are keyed by GroupId, and a later group with the same id replaces an
                    // earlier one.
                    DicoGroups[msgGroup.GroupId] = msgGroup;
                }
            }
        }
        // Load - End

        public bool ShootAt(TPeople people)
        {
            // Hostile only when the two sides differ, neither is neutral, and they are not allied.
            // For example, ids 2 and 3 on teams 1 and 2 can shoot each other; if both are on team
            // 1 they cannot.
            return this != people && !people.IsNeutral() && !IsNeutral() && !IsTeamWith(people);
        }
        public bool IsTeamWith(TPeople people)
        {
            // Team 0 means no team. Ids 2 and 3 both on team 0 are not allied, while a side is
            // always allied with itself.
            return Id == people.Id || (Team != 0 && Team == people.Team);
        }
        public bool IsNeutral()
        {
            return Id == 1;
        }
    }
}
