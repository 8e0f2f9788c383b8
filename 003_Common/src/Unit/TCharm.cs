/*
 * Represents one active charm on a unit: its type, id, start time, optional shooter, and the
 * runtime commands and effect that live as long as it does. The constructor records the start time
 * from the world scheduler and logs a creation command when the world prepares a log. On master or
 * slave-only units it then launches a sleep or a timed wait command and runs the type's unit
 * action; on units that are not master it plays the type's FX. Killing the charm kills linked
 * charms, its tracked commands and the FX, and logs the removal while the unit is still alive.
 */
namespace Common.Unit
{
    public class TCharm : TKillable, IOnKillableElementKilled, Common.World.IContextGetter
    {
        /// <summary>
        /// GameTimeStart is what TCharmType.IsRunning subtracts from the current game time to find
        /// the time left.
        /// </summary>
        public TCharm(TCharmType charmType, int id, TUnit unit, bool isFromCaracteristics, TUnit shooterUnitOrNull)
        {
            CharmType = charmType;
            m_Id=id;
            m_Unit=unit;
            IsFromCaracteristics = isFromCaracteristics;
            GameTimeStart = unit.World.Scheduler.GameTimeInSeconds;

            // The shooter is held through a killable reference rather than directly, so
            // ShooterUnit reads it through that reference and returns null when no shooter was
            // given.
            if (shooterUnitOrNull != null)
            {
                m_ShooterUnitRef = new TKillableRef<Unit.TUnit>();
                m_ShooterUnitRef.Set(shooterUnitOrNull);
            }

            // The creation command is added to the action log before any runtime command is
            // launched or the type action runs.
            if (Unit.World.PrepareLog)
            {
                Common.CommandProtocol.TCommandCreateCharm commandCreateCharm = new Common.CommandProtocol.TCommandCreateCharm();
                commandCreateCharm.UnitId = Unit.Id;
                commandCreateCharm.CharmType = charmType;
                commandCreateCharm.CharmId = id;
                commandCreateCharm.IsFromCaracteristics = isFromCaracteristics;
                if (shooterUnitOrNull != null)
                {
                    commandCreateCharm.ShooterId = shooterUnitOrNull.Id;
                }

                Unit.World.ActionLog.AddCommand(commandCreateCharm);
            }

            if (unit.IsMaster)
            {
                if (m_RuntimeCmdList == null)
                {
                    m_RuntimeCmdList = new TKillableListWithEvent<CommandBase.TRuntimeCmd>(this);
                }

                // A duration of 0 means infinite, so a sleep command is launched instead of a
                // timed wait; DurationInSeconds 8 instead launches an 8-second wait.
                if (CharmType.DurationInSeconds == 0f)
                {
                    m_RuntimeCmdList.Add(unit.LaunchCommand(new CommandBase.TCommandSleep()));
                }
                else
                {
                    CommandBase.TCommandWait commandWait = new CommandBase.TCommandWait(CharmType.DurationInSeconds);
                    m_RuntimeCmdList.Add(unit.LaunchCommand(commandWait));
                }

                // The type-specific action runs after the lifetime command is already in
                // m_RuntimeCmdList.
                CharmType.ActionOnUnitOnMasterOrSlaveOnly(this, Unit);
            }
            else if (unit.IsSlaveOnly)
            {
                if (m_RuntimeCmdList == null)
                {
                    m_RuntimeCmdList = new TKillableListWithEvent<CommandBase.TRuntimeCmd>(this);
                }

                if (CharmType.DurationInSeconds == 0f)
                {
                    m_RuntimeCmdList.Add(unit.LaunchCommand(new CommandBase.TCommandSleep()));
                }
                else
                {
                    CommandBase.TCommandWait commandWait = new CommandBase.TCommandWait(CharmType.DurationInSeconds);
                    m_RuntimeCmdList.Add(unit.LaunchCommand(commandWait));
                }
                CharmType.ActionOnUnitOnMasterOrSlaveOnly(this, Unit);

                // Slave-only units both run the charm logic and show the FX; master units only run
                // the logic, and all other units only show the FX.
                m_RuntimeCmdFX = unit.UnitClientData.PlayFXOnUnit_IFP(CharmType.FX);
            }
            else
            {
                m_RuntimeCmdFX = unit.UnitClientData.PlayFXOnUnit_IFP(CharmType.FX);
            }
        }

        public readonly Unit.TCharmType CharmType;
        public readonly double GameTimeStart;
        
        private int m_Id;
        private Unit.TUnit m_Unit;
        private TKillableList<TCharm> m_CharmListToKillOnKill;
        private TKillableListWithEvent<CommandBase.TRuntimeCmd> m_RuntimeCmdList;
        /// <summary>
        /// Set only in the constructor, and only for units that are not master; it stays null on
        /// master units.
        /// </summary>
        private readonly CommandBase.TRuntimeCmd m_RuntimeCmdFX;
        private TKillableRef<TUnit> m_ShooterUnitRef;
        public readonly bool IsFromCaracteristics;

        public int Id { get { return m_Id; } }
        public Unit.TUnit Unit { get { return m_Unit; } }
        public Common.World.TWorld World { get { return Unit.World; } }
        /// <summary>
        /// As a context getter the charm offers its unit, its world and itself, but no mobile and
        /// no local variables.
        /// </summary>
        public Geom.TMobile Mobile { get { return null; } }
        public CommandBase.TLocalVariable LocalVariable { get { return null; } }
        public TCharm Charm { get { return this; } }
        public Unit.TUnit ShooterUnit { get { return m_ShooterUnitRef != null ? m_ShooterUnitRef.Get() : null; } }

        /// <summary>
        /// Charms added here are killed together with this charm; the list is created on first use.
        /// </summary>
        public void AddCharmToKillOnKill(TCharm charm)
        {
            if (m_CharmListToKillOnKill == null)
            {
                m_CharmListToKillOnKill = new TKillableList<TCharm>();
            }
            m_CharmListToKillOnKill.Add(charm);
        }

        /// <summary>
        /// Runtime commands added here join the same list as the lifetime command and are killed
        /// with the charm.
        /// </summary>
        public void AddRuntimeCmd(CommandBase.TRuntimeCmd runtimeCmd)
        {
            if (m_RuntimeCmdList == null)
            {
                m_RuntimeCmdList = new TKillableListWithEvent<CommandBase.TRuntimeCmd>(this);
            }
            m_RuntimeCmdList.Add(runtimeCmd);
        }

        protected override void OnKilled()
        {
            base.OnKilled();

            // Each owned object is killed only if it was created; the FX is also skipped when it
            // is already killed.
            if (m_CharmListToKillOnKill != null)
            {
                m_CharmListToKillOnKill.KillAllElements();
            }
            if (m_RuntimeCmdList != null)
            {
                m_RuntimeCmdList.KillAllElements();
            }
            if (m_RuntimeCmdFX != null && m_RuntimeCmdFX.Killed==false)
            {
                m_RuntimeCmdFX.Kill();
            }

            // No kill command is logged when the unit itself is already dead.
            if (Unit.Killed == false &&
                Unit.World.PrepareLog)
            {
                Common.CommandProtocol.TCommandKillCharm commandKillCharm = new Common.CommandProtocol.TCommandKillCharm();
                commandKillCharm.UnitId = Unit.Id;
                commandKillCharm.CharmId = this.Id;
                Unit.World.ActionLog.AddCommand(commandKillCharm);
            }
        }

        //----------------- void IOnKillableElementKilled-------
        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // The runtime command list is created with this charm as its event target, so a killed
            // element reported here ends the charm; the Killed check prevents a second kill.
            if (Killed == false)
            {
                Kill();
            }
        }
    }
}
