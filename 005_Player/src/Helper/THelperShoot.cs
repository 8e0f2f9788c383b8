/*
 * Builds the client command that plays a shot. A parallel command runs the shoot effect next to a
 * wait command. That wait command holds two commands: a timeout sequence and the weapon's own
 * client effect. The timeout sequence waits a pre-shoot time, then reveals the shooter in fog of
 * war to the relevant side, then waits for an AI phase.
 */
using Common;
using Common.CommandBase;
using Common.CommandIA;
using Common.Helper;
using Common.Unit;
using Common.Interface;
using Common.ODX;
using Common.World;
using UnitTemplate.Common;

namespace Player.Helper
{
    public class THelperShoot
    {
        public static TCommand CreateShootCommand(Message.Interface.IRessourceLoader ressourceLoader, TWeaponCommon weapon, TShootFX shootFX)
        {
            TCommandParallel parallel = new TCommandParallel();
            parallel.List = new Common.Generic.TList<TCommand>();

            TCommand commandShootFX = shootFX.GetShootFX(ressourceLoader);

            TCommandSequence sequenceAttaquant = new TCommandSequence();
            sequenceAttaquant.List = new Common.Generic.TList<TCommand>();
            // The wait receives both the effect's pre-shoot duration and
            // GetDurationPreShootFromUnit, which gives a per-unit value when the command runs.
            sequenceAttaquant.List.Add(new TCommandWait(shootFX.DurationPreShoot(ressourceLoader), GetDurationPreShootFromUnit));
            sequenceAttaquant.List.Add(new TCommandCallFunctionWithUnit(ShowUnitInFOWToTarget));
            sequenceAttaquant.List.Add(new TCommandWaitPhaseAI());

            TCommandWaitTimeOutOrKilled commandWait = new TCommandWaitTimeOutOrKilled();
            commandWait.CommandTimeOut = sequenceAttaquant;
            commandWait.CommandToLaunch = weapon.CreateFXCommandOnClient(ressourceLoader);

            parallel.List.Add(commandWait);

            parallel.List.Add(commandShootFX);

            return parallel;
        }

        private static void ShowUnitInFOWToTarget(TUnit unit)
        {
            // Nothing is revealed unless the unit has a state, a state parameter and a target
            // unit.
            if (unit.State != null && unit.State.StateParam != null && unit.State.StateParam.TargetUnitOrNull() != null)
            {
                TUnit targetUnit = unit.State.StateParam.TargetUnitOrNull();
                // When the target is on the shooter's own team, the shooter is revealed to each
                // people that ShootAt the shooter's people. Otherwise it is revealed only to the
                // target's people.
                if (unit.People.IsTeamWith(targetUnit.People))
                {
                    foreach (TPeople peopleFrom in unit.World.PeopleList)
                    {
                        if (peopleFrom.ShootAt(unit.People))
                        {
                            THelperFOW.CreateFOWUnitOnClient(unit.World, peopleFrom, unit.Position2D, 5, 2);
                        }
                    }
                }
                else
                {
                    THelperFOW.CreateFOWUnitOnClient(unit.World, targetUnit.People, unit.Position2D, 5, 2);
                }
            }
        }

        /// <summary>
        /// Returns 0.8 when the unit's first order is a single attack on a unit, and 1 in every
        /// other case, including when the unit has no order.
        /// </summary>
        private static double GetDurationPreShootFromUnit(TUnit unit)
        {
            if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderAttackUnitOnce)
            {
                return 0.8;
            }
            return 1;
        }
    }
}
