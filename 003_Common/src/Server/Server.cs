/*
 * Implements the server-side command pipeline and the message types carried with it. A
 * TRuntimeCmdServer wraps a server command in a zero-delay scheduler task, which is either queued
 * between ticks or run at once, and executes the command on the world when that task is killed.
 * Request commands such as ping and world state run between ticks in the server phase. They then
 * build a second prepare-answer command that runs at once in the answer phase and sends a
 * TCommandAnswer subclass, carrying the request's Cookie, back through ReceiveAnswer. Answer
 * classes apply the result on the receiving world in ExecuteAtomic, and the query, response and
 * packet classes hold ODX-marked fields for transport.
 */
using System;
using System.Collections.Generic;

using Common.CommandBase;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.Protocol;
using Common.RealTime;
using Common.World;


namespace Common.Server
{


    /// <summary>
    /// Runs a server command through the scheduler. The command is executed only after its wait
    /// task has been killed, and at most once, because the callback checks Killed before executing
    /// and then kills this runtime command.
    /// </summary>
    public class TRuntimeCmdServer : TRuntimeCmd, IOnKillableElementKilled
    {
        #region attributes

        /// <summary>
        /// The reference is built with this object as its listener, so when the referenced wait
        /// task is killed, OnKillableElementKilled is called.
        /// </summary>
        TKillableRefWithEvent<TTaskWait> m_TaskRef;
        /// <summary>
        /// The world is captured in Run and handed to Execute later, because the kill callback
        /// receives no context.
        /// </summary>
        TWorld m_World;

        #endregion attributes


        #region constructor

        public TRuntimeCmdServer(TCommand command)
            : base(command)
        {
            m_TaskRef = new TKillableRefWithEvent<TTaskWait>(this);
        }

        #endregion constructor


        #region methods


        /// <summary>
        /// The world is stored and the task is registered in m_TaskRef before the task starts. The
        /// inline branch can kill the task at once, which triggers OnKillableElementKilled, and
        /// that callback reads m_World.
        /// </summary>
        public override void Run(IContextGetter contextGetter)
        {
            // The wait is zero seconds, in the phase the command chooses: PhaseServer for the
            // request commands here and PhaseAnswer for the prepare-answer commands.
            TTaskWait task = new TTaskWait(Command.SchedulerPhase(contextGetter), 0);
            m_World = contextGetter.World;
            m_TaskRef.Set(task);
            // The request commands here return true and are queued between ticks. The
            // prepare-answer commands return false, so their task runs immediately at the current
            // game time.
            if ((Command as TCommandServer).MustBeRunBetweenTicks)
            {
                contextGetter.World.Scheduler.RunTaskBetweenTick(task);
            }
            else
            {
                task.Run(contextGetter.World.Scheduler.GameTimeInSeconds);
            }
        }

        #endregion methods


        #region IOnKillableElementKilled implementation

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // Prevents a second execution if the callback arrives after this runtime command has
            // already been killed.
            if (!Killed)
            {
                (Command as TCommandServer).Execute(m_World);
                Kill();
            }
        }

        #endregion IOnKillableElementKilled implementation
    }

    /// <summary>
    /// Acknowledges a request with an empty answer that only echoes the Cookie. It runs between
    /// ticks in the server phase.
    /// </summary>
    public class TCommandServerNoAnswer : TCommandServer
    {

        #region constructor

        public TCommandServerNoAnswer() { }

        #endregion constructor


        #region properties

        public override bool MustBeRunBetweenTicks
        {
            get
            {
                return true;
            }
        }

        #endregion properties


        #region methods

        public override void Execute(TWorld world)
        {
            TCommandAnswerNoAnswser answer = new TCommandAnswerNoAnswser();
            answer.Cookie = Cookie;
            ReceiveAnswer.ReceiveAnswer(answer);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseServer;
        }

        #endregion methods
    }

    /// <summary>
    /// Applies the carried atomic command to the server world, then sends the empty
    /// acknowledgement. The acknowledgement therefore goes out only after ExecuteAtomic has
    /// returned.
    /// </summary>
    public class TCommandServerAIRequest : TCommandServerNoAnswer
    {
        #region attributes

        /// <summary>
        /// Serialized atomic command; Execute calls it without a null check, so it must be set
        /// before execution.
        /// </summary>
        [ODX]
        public TCommandAtomic CommandAtomic;
        #endregion attributes


        #region constructor

        public TCommandServerAIRequest() { }

        #endregion constructor


        #region methods

        public override void Execute(TWorld world)
        {
            CommandAtomic.ExecuteAtomic(world);
            base.Execute(world);
        }

        #endregion methods
    }

    /// <summary>
    /// Empty answer; applying it on the receiving side changes nothing.
    /// </summary>
    public class TCommandAnswerNoAnswser : TCommandAnswer
    {
        #region constructor

        public TCommandAnswerNoAnswser() { }

        #endregion constructor


        #region methods

        public override void ExecuteAtomic(IContextGetter contextGetter)
        { }

        #endregion methods
    }



    /// <summary>
    /// Ping request. The client's own send time is echoed back so the client can measure the round
    /// trip on its own clock, while UserId and CurrentLatencyInSeconds let the server record this
    /// user's latency.
    /// </summary>
    public class TCommandServerPing : TCommandServer
    {


        #region attributes

        [ODX]
        public DateTime ClientUtcDateTime;

        /// <summary>
        /// For statistic
        /// </summary>
        [ODX]
        public int UserId;

        /// <summary>
        /// For statistic
        /// </summary>
        [ODX]
        public double CurrentLatencyInSeconds;

        /// <summary>
        /// Holds the runtime command created in Execute.
        /// </summary>
        TRuntimeCmd m_RuntimeCmd;
        #endregion attributes


        #region constructor

        public TCommandServerPing() { }
        #endregion constructor


        #region properties

        public override bool MustBeRunBetweenTicks
        {
            get
            {
                return true;
            }
        }

        #endregion properties


        #region methods

        /// <summary>
        /// Copies the answer receiver, the cookie and every ping field onto a prepare-answer
        /// command and runs it, so the reply is built in PhaseAnswer rather than in the
        /// between-tick server phase.
        /// </summary>
        public override void Execute(TWorld world)
        {
            TCommandServerPrepareAnswerPing prepareAnwserPing = new TCommandServerPrepareAnswerPing();
            prepareAnwserPing.SetReceiver(ReceiveAnswer);
            prepareAnwserPing.Cookie = Cookie;
            prepareAnwserPing.ClientUtcDateTime = ClientUtcDateTime;
            prepareAnwserPing.UserId = UserId;
            prepareAnwserPing.CurrentLatencyInSeconds = CurrentLatencyInSeconds;

            m_RuntimeCmd = prepareAnwserPing.CreateRuntimeCmd();
            m_RuntimeCmd.Run(world);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseServer;
        }

        #endregion methods
    }

    /// <summary>
    /// Second stage of a ping. Its fields carry no ODX attribute; TCommandServerPing.Execute fills
    /// them before running it.
    /// </summary>
    public class TCommandServerPrepareAnswerPing : TCommandServer
    {


        #region attributes

        /// <summary>
        /// For statistic
        /// </summary>
        public DateTime ClientUtcDateTime;

        /// <summary>
        /// For statistic
        /// </summary>
        public int UserId;

        /// <summary>
        /// For statistic
        /// </summary>
        public double CurrentLatencyInSeconds;


        #endregion attributes


        #region constructor

        public TCommandServerPrepareAnswerPing() { }
        #endregion constructor


        #region properties

        /// <summary>
        /// False makes TRuntimeCmdServer.Run start the task immediately instead of queuing it
        /// between ticks.
        /// </summary>
        public override bool MustBeRunBetweenTicks
        {
            get
            {
                return false;
            }
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAnswer;
        }

        #endregion properties


        #region methods

        public override void Execute(TWorld world)
        {
            // Records this user's latency in the server data and receives the other players'
            // latencies, which the answer forwards to the client.
            TList<TOtherPlayerLatency> otherPlayerLatencyList = world.WorldServerData.RegisterPing(UserId, CurrentLatencyInSeconds);
            TCommandAnswerPing answer = new TCommandAnswerPing();
            answer.WorldId = world.Id;
            answer.ClientUtcDateTime = ClientUtcDateTime;
            answer.Cookie = Cookie;
            answer.OtherPlayerLatencyList = otherPlayerLatencyList;
            ReceiveAnswer.ReceiveAnswer(answer);
        }

        #endregion methods
    }

    /// <summary>
    /// One player's latency entry, sent to clients inside TCommandAnswerPing.
    /// </summary>
    public class TOtherPlayerLatency : TSuper
    {

        #region attributes

        [ODX]
        public int PeopleId;

        [ODX]
        public double Latency;

        #endregion attributes


        #region constructor





        public TOtherPlayerLatency() { }

        #endregion constructor
    }

    public class TCommandAnswerPing : TCommandAnswer
    {


        #region attributes

        /// <summary>
        /// needed to find half ping on the client side
        /// </summary>
        [ODX]
        public DateTime ClientUtcDateTime;

        [ODX]
        public TList<TOtherPlayerLatency> OtherPlayerLatencyList;
        #endregion attributes


        #region constructor

        public TCommandAnswerPing() { }
        #endregion constructor


        #region methods




        /// <summary>
        /// Runs on the client and does nothing when the world has no client data. The echoed time
        /// comes from the client's own clock, so UtcNow minus it is the round trip with no clock
        /// matching needed. Half of it, in milliseconds, is added as a ping sample; for example, a
        /// 120 ms round trip adds 60.
        /// </summary>
        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            if (contextGetter.World.WorldClientData != null)
            {
                var timeSpan = DateTime.UtcNow - ClientUtcDateTime;
                contextGetter.World.WorldClientData.AddPing(0.5 * timeSpan.TotalMilliseconds, true);
                contextGetter.World.WorldClientData.OtherPlayerLatencyList(OtherPlayerLatencyList);
            }
        }

        #endregion methods
    }

    /// <summary>
    /// World state request. It replies through a prepare-answer command with game time, speed and
    /// pause state, plus the full serialized world when SendWorldState is true.
    /// </summary>
    public class TCommandServerWorldState : TCommandServer
    {
        #region attribute

        [ODX]
        public bool IsStartMap;


        /// <summary>
        /// Holds the runtime command created in Execute.
        /// </summary>
        TRuntimeCmd m_RuntimeCmd;
        #endregion attribute


        #region properties

        /// <summary>
        /// Subclasses return false to reply with timing data only, skipping the save and
        /// serialization of the world.
        /// </summary>
        protected virtual bool SendWorldState
        {
            get
            {
                return true;
            }
        }

        #endregion properties


        #region constructor

        public TCommandServerWorldState() { }
        #endregion constructor


        #region properties

        public override bool MustBeRunBetweenTicks
        {
            get
            {
                return true;
            }
        }

        #endregion properties


        #region methods

        public override void Execute(TWorld world)
        {
            TCommandServerPrepareAnswerWorldState prepareAnwserWorldState = new TCommandServerPrepareAnswerWorldState();

            prepareAnwserWorldState.SetReceiver(ReceiveAnswer);
            prepareAnwserWorldState.Cookie = Cookie;
            prepareAnwserWorldState.IsStartMap = IsStartMap;
            prepareAnwserWorldState.SendWorldState = SendWorldState;

            m_RuntimeCmd = prepareAnwserWorldState.CreateRuntimeCmd();
            m_RuntimeCmd.Run(world);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseServer;
        }

        #endregion methods
    }

    /// <summary>
    /// Changes game speed or pause state, then reuses the world state reply without a serialized
    /// world so clients resync time and speed. Only one change is applied per command, checked in
    /// the order Inc, Dec, SetGameSpeed, SetIsPaused.
    /// </summary>
    public class TCommandServerSetGameSpeed : TCommandServerWorldState
    {

        #region attributes

        /// <summary>
        /// Absolute speed, used only when SetGameSpeed is true.
        /// </summary>
        [ODX]
        public double GameSpeed;

        [ODX]
        public bool SetGameSpeed;

        /// <summary>
        /// For finding last client using keyboard controling the speed
        /// </summary>
        [ODX]
        public bool IsPaused;

        [ODX]
        public bool SetIsPaused;

        /// <summary>
        /// Inc and Dec double or halve the current scheduler speed and take precedence over both
        /// Set flags. With no flag set, nothing changes but the state reply is still sent.
        /// </summary>
        [ODX]
        public bool Inc;

        [ODX]
        public bool Dec;
        #endregion attributes


        #region properties

        protected override bool SendWorldState
        {
            get
            {
                return false;
            }
        }

        #endregion properties


        #region constructor

        public TCommandServerSetGameSpeed() { }
        /// <summary>
        /// Builds an absolute speed change.
        /// </summary>
        public TCommandServerSetGameSpeed(double gameSpeed)
            : this()
        {
            GameSpeed = gameSpeed;
            SetGameSpeed = true;
        }

        /// <summary>
        /// Builds a pause or resume change.
        /// </summary>
        public TCommandServerSetGameSpeed(bool isPaused)
            : this()
        {
            IsPaused = isPaused;
            SetIsPaused = true;
        }

        #endregion constructor


        #region methods

        public override void Execute(TWorld world)
        {
            double gameSpeed = world.Scheduler.GameSpeed;
            if (Inc)
            {
                // Doubling is allowed while the speed is below 33, so starting from 1 the steps
                // are 2, 4, 8, 16, 32, 64, and 64 then stays.
                if (gameSpeed < 33)
                {
                    gameSpeed *= 2;
                }
                world.Scheduler.SetGameSpeed(gameSpeed);
            }
            else if (Dec)
            {
                // Halving is allowed while the speed is above 0.2, so starting from 1 the steps
                // are 0.5, 0.25, 0.125, and 0.125 then stays. SetGameSpeed is called even when the
                // value did not change.
                if (gameSpeed > 0.2)
                {
                    gameSpeed /= 2;
                }
                world.Scheduler.SetGameSpeed(gameSpeed);
            }
            else if (SetGameSpeed)
            {
                // The absolute value is applied without the bounds that Inc and Dec use.
                gameSpeed = GameSpeed;
                world.Scheduler.SetGameSpeed(gameSpeed);

            }
            else if (SetIsPaused)
            {
                world.Scheduler.SetIsPaused(IsPaused);
            }

            // Called after the change, so the reply built later reads the updated speed and pause
            // state from the scheduler.
            base.Execute(world);
        }

        #endregion methods
    }

    /// <summary>
    /// Builds the world state answer in PhaseAnswer; its task is started at once rather than queued
    /// between ticks.
    /// </summary>
    public class TCommandServerPrepareAnswerWorldState : TCommandServer
    {
        #region attributes

        public bool IsStartMap;

        public bool SendWorldState;

        #endregion attributes

        #region constructor

        public TCommandServerPrepareAnswerWorldState() { }

        #endregion constructor


        #region properties

        public override bool MustBeRunBetweenTicks
        {
            get
            {
                return false;
            }
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAnswer;
        }

        #endregion properties


        #region methods

        public override void Execute(TWorld world)
        {
            TCommandAnswerWorldState commandAnswerWorldState = new TCommandAnswerWorldState();

            commandAnswerWorldState.IsStartMap = IsStartMap;

            commandAnswerWorldState.WorldId = world.Id;
            commandAnswerWorldState.Cookie = Cookie;

            // Speed is sent with 1 subtracted and the receiver adds 1 back; for example, speed 4
            // travels as 3.
            commandAnswerWorldState.GameSpeedMinusOne = world.Scheduler.GameSpeed - 1;
            commandAnswerWorldState.GameIsPaused = world.Scheduler.IsPaused;
            commandAnswerWorldState.GameTimeInSeconds = world.Scheduler.GameTimeInSeconds;

            if (SendWorldState)
            {
                // Full snapshot: the world is saved, then serialized by the shared ODX singleton
                // into bytes that the receiver reads back with DeserializeFastBinary.
                TSaveWorld saveWorld = world.Save();
                TODX odx = Common.ODX.TODX.GetSingleton();
                Byte[] saveWorldAsBinary = odx.SerializeFastBinary(saveWorld);
                commandAnswerWorldState.SaveWorldAsBinary = saveWorldAsBinary;
            }


            if (MONITORING)
            {
                // The lambda defers building the log text until the logger uses it.
                world.Log(2, () => (commandAnswerWorldState.Comment));
            }
            ReceiveAnswer.ReceiveAnswer(commandAnswerWorldState);
        }

        #endregion methods

    }


    /// <summary>
    /// Applied on the receiver. It reloads the world when a snapshot is present and resyncs the
    /// scheduler clock in every case.
    /// </summary>
    public class TCommandAnswerWorldState : TCommandAnswer
    {
        #region attributes


        [ODX]
        public double GameSpeedMinusOne;

        [ODX]
        public bool GameIsPaused;

        [ODX]
        public double GameTimeInSeconds;

        [ODX]
        public Byte[] SaveWorldAsBinary;

        [ODX]
        public bool IsStartMap;

        #endregion attributes


        #region constructor

        public TCommandAnswerWorldState() { }

        #endregion constructor


        #region methods

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            // Null when the request had SendWorldState false, as speed changes do; only pause,
            // time and speed are then applied.
            if (SaveWorldAsBinary != null)
            {
                TList<TSuper> list = Common.ODX.TODX.GetSingleton().DeserializeFastBinary(SaveWorldAsBinary);
                contextGetter.World.Log(-1, () => ("World Full Load, IsStartMap " + IsStartMap));
                // The snapshot is taken as the first deserialized object, matching the single
                // TSaveWorld the sender serialized.
                contextGetter.World.LoadSavedWorld(list[0] as TSaveWorld);
                // After loading, every unit is reported as updated, then every user and game when
                // a GameManager exists. OnMapStarted follows only for a start map.
                foreach (var unit in contextGetter.World.UnitList)
                {
                    contextGetter.World.OnUnitUpdated(unit);
                }


                if (contextGetter.World.GameManager != null)
                {
                    foreach (var user in contextGetter.World.GameManager.UserList)
                    {
                        contextGetter.World.OnUserUpdated(user);
                    }

                    foreach (var game in contextGetter.World.GameManager.GameList)
                    {
                        contextGetter.World.OnGameUpdated(game);
                    }

                }
                if (IsStartMap)
                {
                    contextGetter.World.OnMapStarted();
                }
            }

            // Clears the accumulated half-ping samples, when a calculator exists, before the clock
            // is adjusted.
            if (contextGetter.World.WorldClientData.MeanTimeCalculatorHalfPingOrNull != null)
            {
                contextGetter.World.WorldClientData.MeanTimeCalculatorHalfPingOrNull.Clear();
            }
            contextGetter.World.Scheduler.SetIsPaused(GameIsPaused);
            // Speed is restored by adding 1, and MinHalfPing is scaled from milliseconds to
            // seconds; for example, 40 becomes 0.04.
            contextGetter.World.Scheduler.AdjustClientGameTimeAndSpeed(GameTimeInSeconds, GameSpeedMinusOne + 1, 0.001 * contextGetter.World.WorldClientData.MinHalfPing);
        }

        #endregion methods
    }


    #region others

    /// <summary>
    /// Alert message with type, id, text, time, fatal flag and display values.
    /// </summary>
    public class TMsgStructAlert : TSuper
    {
        #region attributes

        [ODX]
        public int AlertTypeId;

        [ODX]
        public int AlertId;

        [ODX]
        public string Message;

        [ODX]
        public DateTime UtcDateTimeInMessage;

        [ODX]
        public bool IsFatal;

        [ODX]
        public int Height;

        [ODX]
        public int Icon;
        #endregion attributes


        #region constructor

        public TMsgStructAlert() { }
        #endregion constructor


        #region methods
        /// <summary>
        /// Joins type, id, message, time and fatal flag with spaces. Height and Icon are left out,
        /// so alerts that differ only in those share a key. The DateTime part uses the default
        /// ToString, which follows the current culture.
        /// </summary>
        public string GetUniqueKey()
        {
            return AlertTypeId + " " + AlertId + " " + Message + " " + UtcDateTimeInMessage + " " + IsFatal;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a user id with authentication data; the two-argument constructor sets both.
    /// </summary>
    public class TMsgStructUserAuth : TSuper
    {

        #region attributes
        [ODX]
        public int UserId;

        [ODX]
        public string AuthenticateData;

        #endregion attributes


        #region constructor

        public TMsgStructUserAuth() { }

        public TMsgStructUserAuth(int userId, string authenticateData)
        {
            UserId = userId;
            AuthenticateData = authenticateData;
        }

        #endregion constructor
    }

    /// <summary>
    /// Batch of queries sent together, tagged with a packet cookie and an elapsed time in seconds.
    /// </summary>
    public class TPaquetQueryList : TSuper
    {
        #region attributes

        /// <summary>
        /// Other users query send after this paquet but recieved before have a greater ellapsedSecondsSinceLaunchDateUtc and can be trash.
        /// </summary>
        [ODX]
        public int PaquetCookie;

        [ODX]
        public double EllapsedSecondsSinceLaunchDateUtc;

        /// <summary>
        /// There is one query per game in this list.
        /// </summary>
        [ODX]
        public TList<TQuery> List;

        /// <summary>
        /// To identify an anonymous logued user,
        /// for example in a HTTP connexion
        /// </summary>
        [ODX]
        public TMsgStructUserAuth UserAuth;
        #endregion attributes

        #region constructor

        public TPaquetQueryList() { }
        #endregion constructor
    }

    /// <summary>
    /// Batch of responses tagged with its own packet cookie.
    /// </summary>
    public class TPaquetResponseList : TSuper
    {
        #region attributes

        [ODX]
        public int PaquetCookie;

        [ODX]
        public TList<TResponse> List;
        #endregion attributes


        #region constructor

        public TPaquetResponseList() { }
        #endregion constructor
    }

    /// <summary>
    /// Base of every query; its Cookie has a counterpart field in TResponse.
    /// </summary>
    public abstract class TQuery : TSuper
    {
        #region attributes

        [ODX]
        public int Cookie;
        #endregion attributes

        #region constructor

        public TQuery() { }
        #endregion constructor
    }

    /// <summary>
    /// Game action addressed to one world, carried as an opaque byte array.
    /// </summary>
    public class TQueryGameAction : TQuery
    {
        #region attributes
        [ODX]
        public int WorldId;

        /// <summary>
        /// If using an aggregated server (gameServer+HTTPServer)
        /// the user is not logued on the gameServer
        /// </summary>
        [ODX]
        public string UserUniqueKey;

        [ODX]
        public bool NeedAPersonalAnswer;

        [ODX]
        public Byte[] Action; 
        #endregion attributes

        #region constructor

        public TQueryGameAction() { }
        #endregion constructor
    }

    /// <summary>
    /// Used by :
    /// - Client -> HTTPServer
    /// - Client -> GameSever
    /// - GameServer -> Client
    /// - GameClient -> Client
    /// If the destination is a Client, it can spy a response.
    /// </summary>
    public class TQueryMessage : TQuery
    {
        #region attributes
        /// <summary>
        /// If null, no anwser were expected. Cookie = 0 means spy the answer.
        /// </summary>
        [ODX]
        public TMessage Message;
        #endregion attributes


        #region constructor

        public TQueryMessage() { }
        #endregion constructor
    }

    /// <summary>
    /// Used by :
    /// - Client -> GameSever
    /// - GameClient -> GameServer
    /// If the destination is a Client, it can spy a response
    /// </summary>
    public class TQueryMessageToGameServer : TQuery
    {
        #region attributes
        /// <summary>
        /// If null, no anwser were expected.
        /// </summary>
        [ODX]
        public TMessage Message;
        #endregion attributes


        #region constructor

        public TQueryMessageToGameServer() { }
        #endregion constructor
    }

    /// <summary>
    /// Used by :
    /// - Client -> HTTPServer
    /// If the destination is a Client, it can spy a response
    /// </summary>
    public class TQueryMessageToHTTPServer : TQuery
    {
        #region attributes
        /// <summary>
        /// If null, no anwser were expected.
        /// </summary>
        [ODX]
        public TMessage Message;
        #endregion attributes

        #region constructor

        public TQueryMessageToHTTPServer() { }
        #endregion constructor
    }



    /// <summary>
    /// Response entry holding a cookie, a message and an alert.
    /// </summary>
    public class TResponse : TSuper
    {
        #region attributes
        [ODX]
        public int Cookie;

        [ODX]
        public TMessage Message;

        [ODX]
        public TMsgStructAlert Alert;
        #endregion attributes


        #region constructor

        public TResponse() { }
        #endregion constructor
    }



    #endregion others


}
