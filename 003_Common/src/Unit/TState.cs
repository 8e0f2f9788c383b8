/*
 * Holds a unit's current state: the unit, its state type, its parameter, the game time the state
 * was entered and a value from 0 to 99 fixed when the state is made.
 * LaunchOrRelaunchWaitingCommand asks the state type for a waiting command and runs it on the
 * unit. That command is held in a killable reference built with this state as its listener, and
 * OnKillableElementKilled handles the command's death: it runs the exit callback, kills and clears
 * the unit's state, then starts a think task. Killing the state kills its command and may mark an
 * alarm point; Save and Load go through TSaveState.
 */
using System.Collections.Generic;
using Common.Geom;
using Common.CommandBase;
using Common.Generic;
using Common.RealTime;
using Common.CommandIA;
using Common.Helper;
using Common.Unit;

namespace Common.Unit
{
    public class TState : TKillable, IOnKillableElementKilled
    {
        private TUnit m_Unit;
        private TStateType m_StateType;
        private TStateParam m_StateParam;
        /// <summary>
        /// Built lazily on the first waiting command, so it stays null for state types that give no
        /// waiting command.
        /// </summary>
        protected TKillableRefWithEvent<TRuntimeCmd> m_CommandRef;
        private double m_GameTimeEnterState;
        public TUnit Unit { get { return m_Unit; } }
        public TStateType StateType { get { return m_StateType; } }
        public TStateParam StateParam { get { return m_StateParam; } }
        public double GameTimeEnterState { get { return m_GameTimeEnterState; } }

        //Si un comportement doit forcer ou créer un état sans raisonner, on passe ce booléen à true
        private bool m_IsDuringStateChange_DoNotThink;
        public bool IsDuringStateChange_DoNotThink { get { return m_IsDuringStateChange_DoNotThink; } }
        private int m_RandomIntBetweenZeroAnd99;
        public int RandomIntBetweenZeroAnd99 { get { return m_RandomIntBetweenZeroAnd99; } }

        public TState(TUnit unit, TStateType stateType, TStateParam stateParam, int randomIntBetweenZeroAnd99)
        {
            m_Unit = unit;
            m_StateParam = stateParam;
            m_StateType = stateType;
            // Uses the scheduler's time at construction; Load overwrites it with the saved time,
            // so elapsed time carries across a save.
            m_GameTimeEnterState = unit.World.Scheduler.GameTimeInSeconds;
            m_RandomIntBetweenZeroAnd99 = randomIntBetweenZeroAnd99;
        }

        /// <summary>
        /// Runs the base kill first, then kills the waiting command if the reference still holds
        /// one.
        /// </summary>
        protected override void OnKilled()
        {
            base.OnKilled();
            if (m_CommandRef != null)
            {
                TRuntimeCmd command = m_CommandRef.Get();
                if (command != null)
                {
                    command.Kill();
                }
            }

            if (this.StateParam is TStateParamUnit)
            {
                TUnit unitToDefend = ((TStateParamUnit)m_StateParam).Unit;
                // Marks only when this unit is alive, the world is master, the target exists, this
                // unit is not a player's, and the target is neither neutral nor on this unit's
                // team.
                if (!m_Unit.Killed && m_Unit.World.IsMaster
                    && unitToDefend != null && !m_Unit.People.IsPlayer && !unitToDefend.People.IsNeutral() && !unitToDefend.People.IsTeamWith(this.Unit.People))
                {
                    // Turns the two positions into a unit-length direction, or a default one when
                    // they coincide.
                    TVector2D home = unitToDefend.Position2D.Remove(m_Unit.Position2D).NormalizeOrSetToDefault();
                    // The center is the target's position moved three direction-lengths along that
                    // direction.
                    TVector2D center = unitToDefend.Position2D.Add(home.Multiply(3));
                    m_Unit.People.AlarmPointGIS.Mark(new TBoundingBox2D(center, 12), center, unitToDefend.World.Scheduler.GameTimeInSeconds, 10, m_Unit);
                }
            }
        }

        internal TSaveState Save()
        {
            TSaveState result = new TSaveState();
            result.Fill(this);
            return result;
        }

        /// <summary>
        /// The state type is not restored here. The parameter is replaced only when one was saved,
        /// with its unit ids resolved through unitDico.
        /// </summary>
        internal void Load(TSaveState saveState, TDictionary<int, TUnit> unitDico)
        {
            if (saveState.StateParam != null)
            {
                m_StateParam = saveState.StateParam.Load(unitDico);
            }
            m_GameTimeEnterState = saveState.GameTimeEnterState;
            m_RandomIntBetweenZeroAnd99 = saveState.RandomIntBetweenZeroAnd99;
        }

        internal void LaunchOrRelaunchWaitingCommand()
        {
            // Does nothing when the state type supplies no waiting-command factory.
            if (this.m_StateType.CreateWaitingCommandOnMasterOrSlaveOnly != null)
            {
                // Passes the seconds already spent in the state, so a relaunch resumes. For
                // example, entered at 100 and relaunched at 104 passes 4.
                TCommand commandDesc = m_StateType.CreateWaitingCommandOnMasterOrSlaveOnly(Unit, Unit.World.Scheduler.GameTimeInSeconds - m_GameTimeEnterState);
                TRuntimeCmd actionWait = commandDesc.CreateRuntimeCmd();

                if (m_CommandRef == null)
                {
                    m_CommandRef = new TKillableRefWithEvent<TRuntimeCmd>(this);
                }
                var otherCmd = m_CommandRef.Get();
                // The reference is switched to the new command before the old one is killed. The
                // old command therefore dies while the reference already holds its replacement.
                m_CommandRef.Set(actionWait);
                if (otherCmd != null)
                {
                    otherCmd.Kill();
                }
                actionWait.Run(Unit);
            }
        }
        /// <summary>
        /// Callback for the watched command's death. It works on Unit.State, the unit's current
        /// state, which the exit callback may already have replaced.
        /// </summary>
        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            if (!Unit.Killed)
            {
                if (Unit.State.StateType.OnExitOnMasterOrSlaveOnly != null)
                {
                    m_IsDuringStateChange_DoNotThink = true;//si l'état est tué puis re-créé pédant le exit, la tâche unit re-créée doit partir, donc on passe ce param à true
                    Unit.State.StateType.OnExitOnMasterOrSlaveOnly(Unit);
                }
                // Re-checks both flags because the exit callback can kill this state or the unit.
                if (!Killed && !Unit.Killed)
                {
                    Unit.State.Kill();
                    Unit.State = null;
                }
                // The unit is tested again because the steps above may have killed it.
                if (!Unit.Killed)
                {
                    TTaskThink taskThink = new TTaskThink(Unit.World, Unit, true);
                    taskThink.Run(Unit.World.Scheduler.GameTimeInSeconds);
                }
            }
        }
    }
}
