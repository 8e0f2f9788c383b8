/*
 * Sets up a wait state whose waiting command is built once, in the constructor, and returned as
 * the same object for every unit that enters the state. The command is a plain timed wait, or a
 * concurrent group that adds a wait for an enemy on the scanner and/or an extra command, such as a
 * periodic think every 0.5 s. Build installs the command factory and the given exit callback.
 */
using System;
using System.Collections.Generic;
using Common.Unit;
using Common.CommandBase;
using Common.CommandIA;
using Common.Generic;

namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderWait : TStateTypeBuilder
    {
        private bool m_ThinkOnEnemyDetected;
        private double m_WaitingTime;
        private System.Action<TUnit> m_OnExitOnMasterOrSlaveOnly;

        /// <summary>
        /// This one instance is shared by every unit using the state, and it is not rebuilt per
        /// entry.
        /// </summary>
        private TCommand m_Command;
        public TStateTypeBuilderWait(bool thinkOnEnemyDetected, bool periodicThink, double waitingTime, System.Action<TUnit> onExitOnMasterOrSlaveOnly)
        {
            m_ThinkOnEnemyDetected = thinkOnEnemyDetected;
            m_WaitingTime = waitingTime;
            m_OnExitOnMasterOrSlaveOnly = onExitOnMasterOrSlaveOnly;
            // periodicThink true adds a TCommandPeriodicThink(0.5, 0.5) as the extra command.
            // false adds none.
            if (periodicThink)
                InitCommand(new TCommandPeriodicThink(0.5d, 0.5d));
            else
                InitCommand(null);
        }

        /// <summary>
        /// Reads m_ThinkOnEnemyDetected and m_WaitingTime, so both constructors assign those fields
        /// before they call this method.
        /// </summary>
        private void InitCommand(TCommand waitingCommandOrNull)
        {
            if (m_ThinkOnEnemyDetected)
            {
                // Groups the scanner wait, the timed wait and the optional extra command so they
                // run concurrently.
                TCommandConcurrent com = new TCommandConcurrent();
                com.List = new TList<TCommand>();
                com.List.Add(new TCommandWaitEnemyDetectedOnScanner());
                com.List.Add(new TCommandWait(m_WaitingTime));
                if (waitingCommandOrNull != null)
                    com.List.Add(waitingCommandOrNull);
                m_Command = com;
            }
            else
            {
                // Without enemy detection, a concurrent group is built only when there is an extra
                // command. Otherwise the state is just a TCommandWait.
                if (waitingCommandOrNull != null)
                {
                    TCommandConcurrent com = new TCommandConcurrent();
                    com.List = new TList<TCommand>();
                    com.List.Add(waitingCommandOrNull);
                    com.List.Add(new TCommandWait(m_WaitingTime));
                    m_Command = com;
                }
                else
                    m_Command = new TCommandWait(m_WaitingTime);
            }
        }

        public TStateTypeBuilderWait(bool thinkOnEnemyDetected, TCommand waitingCommandOrNull, double waitingTime, System.Action<TUnit> onExitOnMasterOrSlaveOnly)
        {
            m_ThinkOnEnemyDetected = thinkOnEnemyDetected;
            m_WaitingTime = waitingTime;
            m_OnExitOnMasterOrSlaveOnly = onExitOnMasterOrSlaveOnly;
            InitCommand(waitingCommandOrNull);
        }

        override public void Build(TStateType stateType)
        {
            stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Wait_CreateWaitingCommandFunction;
            stateType.OnExitOnMasterOrSlaveOnly = m_OnExitOnMasterOrSlaveOnly;
        }

        /// <summary>
        /// Ignores the unit and the elapsed time, and returns the shared command.
        /// </summary>
        private TCommand Wait_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            return m_Command;
        }
    }
}
