/*
 * Puppet state: on slave entry a TCommandPuppet is launched. The master-or-slave-only waiting
 * command is a wait lasting the rest of unit.PuppetTrajectory at the current game time, and
 * leaving on either side clears PuppetTrajectory.
 */
using Common;
using Common.Geom;
using Common.Unit;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Helper;
using Common.World;
using Common.CommandIAClient;
using Common.Delaunay;
namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderPuppet : TStateTypeBuilder
    {
        #region copy and constructor
        public TStateTypeBuilderPuppet()
        {

        }

        public override void Build(TStateType stateType)
        {
            stateType.OnEnterOnMasterOrSlaveOnly = Puppet_OnEnterOnMaster;
            stateType.OnExitOnMasterOrSlaveOnly = Puppet_OnExitOnMaster;
            stateType.OnEnterOnSlave = Puppet_OnEnterOnSlave;
            stateType.OnExitOnSlave = Puppet_OnExitOnSlave;
            stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Puppet_CreateWaitingCommandFunction;
        }
        #endregion

        #region puppet
        private void Puppet_OnEnterOnMaster(TUnit unit)
        {
        }

        private void Puppet_OnExitOnMaster(TUnit unit)
        {
            // Both exit callbacks, master and slave, clear the puppet trajectory.
            unit.PuppetTrajectory = null;
        }

        private void Puppet_OnEnterOnSlave(TUnit unit)
        {
            TCommandPuppet puppet = new TCommandPuppet();
            unit.UnitClientData.CommandManagerState.LaunchCommand(puppet, unit);
        }

        private void Puppet_OnExitOnSlave(TUnit unit)
        {
            unit.PuppetTrajectory = null;
        }

        private TCommand Puppet_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            // Requires PuppetTrajectory to be set when this runs; the wait length is computed
            // once, from the scheduler's game time at creation.
            return new TCommandWait(unit.PuppetTrajectory.RemainingTime(unit.World.Scheduler.GameTimeInSeconds));
        }
        #endregion


    }
}
