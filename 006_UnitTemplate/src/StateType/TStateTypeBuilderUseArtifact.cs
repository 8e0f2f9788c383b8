/*
 * Sets up a state type in which a unit uses an artifact's first weapon against a target unit.
 * Build installs two callbacks on the state type. The enter callback takes the weapon's mana cost
 * from the unit. The waiting-command callback builds a timed sequence: an optional turn toward the
 * target, a pre-shoot wait, the forked weapon-use command, a post-shoot wait and, when needed, an
 * order kill. Both callbacks read the state parameter as a TStateParamUnitAndInt: its Unit is the
 * target and its IntValue is the artifact id.
 */
using System;
using System.Collections.Generic;
using Common.Unit;
using Common.CommandBase;
using Common.Geom;
using Common.Helper;
using Common.CommandProtocol;
using Common.Avatar;
using Common.Generic;
using Common;
using Message.Interface;

namespace UnitTemplate.StateType
{
    public class TStateTypeBuilderUseArtifact: TStateTypeBuilder
    {
        /// <summary>
        /// Supplies the per-unit delays placed before and after the use command.
        /// </summary>
        private IGetShootDuration m_GetShootDuration;
        /// <summary>
        /// When true, the sequence opens with a command that turns the unit toward the target.
        /// </summary>
        private bool m_SetUnitOrientation;
        private IRessourceLoader m_RessourceLoader;

        public TStateTypeBuilderUseArtifact(IGetShootDuration getShootDuration, bool setUnitOrientation, IRessourceLoader ressourceLoader)
        {
            m_GetShootDuration = getShootDuration;
            m_SetUnitOrientation = setUnitOrientation;
            m_RessourceLoader = ressourceLoader;
        }

        override public void Build(TStateType stateType)
        {
            stateType.OnEnterOnMasterOrSlaveOnly = Shoot_OnEnterOnMasterOrSlaveOnly;
            stateType.CreateWaitingCommandOnMasterOrSlaveOnly = Shoot_CreateWaitingCommandFunction;
        }

        private void Shoot_OnEnterOnMasterOrSlaveOnly(TUnit unit)
        {
            unit.PropagatePositionOrientation_IFN();

            // The cast throws if the state parameter is not a TStateParamUnitAndInt, so the state
            // must be entered with that parameter type.
            int artifactId = ((TStateParamUnitAndInt)unit.State.StateParam).IntValue;
            TArtifact artifact = m_RessourceLoader.GetArtifact(artifactId);
            TWeapon weapon = artifact.GetWeaponOrNull(0);
            // The cost is passed negated, so a cost of 5 calls AddOrRemoveMana(unit, -5). A zero
            // cost skips the call entirely.
            if (weapon.ManaCost > 0) // certaines armes ont zero coute de mana => pas encore cost mana
                THelperMana.AddOrRemoveMana(unit, -weapon.ManaCost);
        }

        /* Lors de Shoot : on cree une commande non interompue :
                 */
        private TCommand Shoot_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            TUnit targetUnit = ((TStateParamUnitAndInt)unit.State.StateParam).Unit;
            int artifactId = ((TStateParamUnitAndInt)unit.State.StateParam).IntValue;

            // orientation bullet
            TVector2D initialOrientation = targetUnit.Position2D.Remove(unit.Position2D);
            // The direction runs from shooter to target. For example, a shooter at (0,0) and a
            // target at (3,4) give (0.6,0.8). If both share a position, the vector is zero and
            // cannot be normalized, so (1,0) is used instead.
            if (initialOrientation.IsZero())
                initialOrientation = new TVector2D(1, 0);
            else
                initialOrientation = initialOrientation.Normalize();

            TCommand commandTurn = null;
            if (m_SetUnitOrientation)
                commandTurn = new TCommandSetMatrix()
                {
                    UnitId = unit.Id,
                    Orientation2D = initialOrientation,
                    SetOrientation2D = true
                };

            // The target position is read once, when the command is built, and is handed to the
            // use command as it stands at that moment.
            TVector2D targetPosition = targetUnit.Position2D;

            TCommandSequence created = new TCommandSequence();
            created.List = new TList<TCommand>();
            if (commandTurn != null) created.List.Add(commandTurn);

            double durationPreShoot = m_GetShootDuration.GetDurationPreShoot(unit);
            double durationPostShoot = m_GetShootDuration.GetDurationPostShoot(unit);
            // Sequence order: optional turn, pre-shoot wait, forked use, post-shoot wait, optional
            // kill.
            created.List.Add(new TCommandWait() { NbSeconds = durationPreShoot });

            TCommand commandWhile = CreateCommandWaitAndUse(
                unit, targetUnit, targetPosition, artifactId);
            // The use command is wrapped in a fork instead of being added to the sequence
            // directly.
            TCommandFork commandFork = new TCommandFork(commandWhile);
            commandFork.DoNotCreatePin = true; /// en mode server
            created.List.Add(commandFork);

            created.List.Add(new TCommandWait() { NbSeconds = durationPostShoot });

            /* Kill order if needed (we automaticaly change from a weapon to another) */
            if (unit.FirstOrder != null && unit.FirstOrder.OrderType == TAIConst.OrderUseArtifactOnUnit)
            {
                TCommandKillOrder commandKill = new TCommandKillOrder()
                {
                    UnitId = unit.Id,
                };
                created.List.Add(commandKill);
            }
            return created;
        }

        private TCommand CreateCommandWaitAndUse(TUnit unit, TUnit targetUnit, TVector2D targetPosition, int artifactId)
        {
            // The artifact is loaded again here and weapon 0 is taken, the same as in the enter
            // callback.
            TArtifact artifact = m_RessourceLoader.GetArtifact(artifactId);
            TWeapon weapon = artifact.GetWeaponOrNull(0);
            /* On ne doit plus passer par le charme,on prend en compte la derniere version du personnage */
            TWeapon modifiedWeapon = ((UnitTemplate.UnitType.TUnitTemplateAvatar)unit.UnitType).ModifyWeaponWithAvatarCarac(weapon, unit);
            // The unit's type must be a TUnitTemplateAvatar and the modified weapon a
            // TWeaponCommon, or the casts throw. The state's random value in 0..99 is passed on to
            // the command.
            return ((Common.TWeaponCommon)modifiedWeapon).CreateUseArtifactCommandOnServer(unit, targetUnit, targetPosition, artifact, unit.State.RandomIntBetweenZeroAnd99);
        }
    }
}
