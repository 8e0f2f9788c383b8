/*
 * Represents a player in a TWorld and makes every change to it observable. The constructor
 * registers the user in the game manager's lookup tables. Each settable property acts only when
 * the new value differs from the stored one; it then writes a level-2 log line and, while
 * World.PrepareLog is true, appends a full-state TCommandSetUser to World.ActionLog. Creation and
 * killing queue their own create and kill commands in the same way. Save produces a TSaveUser
 * snapshot, and TSaveUser.Load turns that snapshot back into a user.
 */
#region Head
namespace Common.Game
{
    using Common;
    using Common.Geom;
    using Common.Generic;
    using Common.CommandProtocol;
    using Common.World;
    using Common.ODX;
    using Common.Interface;
    using Common.Helper;

    #endregion

    public class TUser:TKillable,IUniqueId
    {
        /// <summary>
        /// Set once, by the constructor. Every setter, Log and the constructor reach the world, its
        /// ActionLog and its game manager through this field.
        /// </summary>
        private TWorld m_World;
        private int m_Id;
        private string m_Login;
        private TColor m_Color;
        private int m_PeopleColorIndice;
        private int m_Team;
        private TMsgStructLadder m_MsgStructLadder;
        private bool m_HasValidatedGame;

        public TWorld World
        {
            get
            {
                return m_World;
            }
        }
        public int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string Login
        {
            get
            {
                return m_Login;
            }
        }
        public TColor Color
        {
            get
            {
                return m_Color;
            }

            set
            {
                // Colors are compared with IsEqual rather than by reference, so assigning an equal
                // color emits nothing.
                if(!value.IsEqual(m_Color))
                {
                    m_Color=value;
                    // The message is passed as a lambda, so Log() and the string concatenation run
                    // only when World.Log invokes it.
                    m_World.Log(2,() => Log()+" has new color "+m_Color.ToString());
                    if(World.PrepareLog)
                    {
                        // The command carries the whole user state, not just the color, so each
                        // queued command holds every field as it stands after this change.
                        TCommandSetUser commandSetUser=CreateCommandSetUser();
                        World.ActionLog.AddCommand(commandSetUser);
                    }
                }
            }
        }

        public int PeopleColorIndice
        {
            get
            {
                return m_PeopleColorIndice;
            }

            set
            {
                if(value!=m_PeopleColorIndice)
                {
                    m_PeopleColorIndice=value;
                    m_World.Log(2,() => Log()+" has new PeopleColorIndice "+m_PeopleColorIndice.ToString());
                    if(World.PrepareLog)
                    {
                        TCommandSetUser commandSetUser=CreateCommandSetUser();
                        World.ActionLog.AddCommand(commandSetUser);
                    }
                }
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
                if(value!=m_Team)
                {
                    m_Team=value;
                    m_World.Log(2,() => Log()+" has new Team "+m_Team.ToString());
                    if(World.PrepareLog)
                    {
                        TCommandSetUser commandSetUser=CreateCommandSetUser();
                        World.ActionLog.AddCommand(commandSetUser);
                    }
                }
            }
        }

        public TMsgStructLadder MsgStructLadder
        {
            get
            {
                return m_MsgStructLadder;
            }

            set
            {
                // Ladder values are compared with AreClones, so a value with equal content is
                // ignored even when it is a different object. The new reference is stored as
                // given, while CreateCommandSetUser puts a clone into the command.
                if(!TODX.GetSingleton().AreClones(value,m_MsgStructLadder))
                {
                    m_MsgStructLadder=value;
                    m_World.Log(2,() => Log()+" has new MsgStructLadder "+m_MsgStructLadder.ToString());
                    if(World.PrepareLog)
                    {
                        TCommandSetUser commandSetUser=CreateCommandSetUser();
                        World.ActionLog.AddCommand(commandSetUser);
                    }
                }
            }
        }

        public bool HasValidatedGame
        {
            get
            {
                return m_HasValidatedGame;
            }

            set
            {
                if(value!=m_HasValidatedGame)
                {
                    m_HasValidatedGame=value;
                    if(m_HasValidatedGame)
                    {
                        m_World.Log(2,() => Log()+" validates game");
                    }
                    else
                    {
                        m_World.Log(2,() => Log()+" unvalidates game");
                    }
                    if(World.PrepareLog)
                    {
                        TCommandSetUser commandSetUser=CreateCommandSetUser();
                        World.ActionLog.AddCommand(commandSetUser);
                    }
                }
            }
        }

        /// <summary>
        /// Read from the world, so every user of one world reports the same value.
        /// </summary>
        public bool IsMaster
        {
            get
            {
                return m_World.IsMaster;
            }
        }

        /// <summary>
        /// Builds the prefix for log lines. It starts with "M:" on the master world and "S:"
        /// otherwise, then adds the current action log item id when an ActionLog exists. For
        /// example, a master user with login p1, Id 3 and current item 7 gives "M:7: , User p1
        /// Id=3".
        /// </summary>
        public string Log()
        {
            string txt="S:";
            if(IsMaster)
            {
                txt="M:";
            }
            if(World.ActionLog!=null)
            {
                txt+=World.ActionLog.CurrentActionLogItem.Id+": ";
            }
            return txt+", User "+Login+" Id="+Id;
        }

        private TCommandSetUser CreateCommandSetUser()
        {
            // Every Set flag is true, so the command describes the complete user.
            // SlotIndicePlusOne is always sent as -1.
            return new TCommandSetUser()
            {
                UserId=m_Id,
                HasValidatedGame=m_HasValidatedGame,
                SetHasValidatedGame=true,
                Color=m_Color,
                SetColor=true,
                PeopleColorIndice=m_PeopleColorIndice,
                SetPeopleColorIndice=true,
                Team=m_Team,
                SetTeam=true,
                SlotIndicePlusOne=-1,
                SetSlotIndicePlusOne=true,
                MsgStructLadder=TODX.GetSingleton().Clone(MsgStructLadder),
                SetMsgStructLadder=true
            };
        }

        public TUser(TWorld world,int id,string login):
            base()
        {
            m_World=world;
            m_Id=id;
            m_Login=login;
            // Registration happens in this order: the user is stored by id in UserDico, where an
            // existing entry with the same id is replaced; it is appended to UserList; it is
            // paired with a fresh TKillableRef<TGame> in DicoUserToGame; and then its stats are
            // initialised.
            m_World.GameManager.UserDico[m_Id]=this;
            m_World.GameManager.UserList.Add(this);
            m_World.GameManager.DicoUserToGame[this]=new TKillableRef<TGame>();
            m_World.GameManager.InitUserStats(this);
            // Logging and the create command come after the fields are set, so Log() already sees
            // the id and login.
            m_World.Log(2,() => Log()+" created");
            if(World.PrepareLog)
            {
                TCommandCreateUser commandCreateUser=new TCommandCreateUser();
                commandCreateUser.UserId=m_Id;
                commandCreateUser.Login=m_Login;
                World.ActionLog.AddCommand(commandCreateUser);
            }
        }

        /// <summary>
        /// The kill command is queued before base.OnKilled runs.
        /// </summary>
        protected override void OnKilled()
        {
            m_World.Log(2,() => Log()+" killed");
            if(World.PrepareLog)
            {
                TCommandKillUser commandKillUser=new TCommandKillUser();
                commandKillUser.UserId=m_Id;
                m_World.ActionLog.AddCommand(commandKillUser);
            }
            base.OnKilled();
        }

        /// <summary>
        /// Copies the current values into a new TSaveUser through Fill.
        /// </summary>
        public TSaveUser Save()
        {
            TSaveUser result=new TSaveUser();
            result.Fill(this);
            return result;
        }
    }
}
