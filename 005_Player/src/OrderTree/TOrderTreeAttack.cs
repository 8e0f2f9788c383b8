/*
 * Turns an attack command into AI requests for a selection of units. With a target unit, units are
 * sorted by template type. Shooters, kamikazes and avatars that may fire on the target get an
 * attack order, all in one batched command. Shooters that may not fire, and every other mover
 * type, fall back to a formation move-and-attack toward the clicked position. Without a target
 * unit, the whole selection gets that move-and-attack. Each instance remembers the last unit and
 * time it played a unit-specific FX for, so it can throttle repeats across calls.
 */
#region Using


using ClientMisc = Client.Misc;

using System;

using ClientView = Client.View;

using Common;

using CommonCommandBase = Common.CommandBase;

using CommonCommandProtocol = Common.CommandProtocol;

using CommonDelaunay = Common.Delaunay;

using CommonGeom = Common.Geom;

using CommonGeneric = Common.Generic;

using CommonHelper = Common.Helper;

using CommonInterface = Common.Interface;



using CommonUnit = Common.Unit;

using CommonWorld = Common.World;

using MessageInterface = Message.Interface;

using MessageMap = Message.Map;

using MessageRessource = Message.Ressource;

using MessageUnit = Message.Unit;


using Client.View;


#endregion

namespace Player.OrderTree
{
    /// <summary>
    /// TOrderTreeDefault and TOrderTreeHackAndSlash each build their own instance with
    /// canShootFriend false, so each keeps its own feedback throttle state.
    /// </summary>
    public class TOrderTreeAttack : TOrderTreeLeefMoveBase
    {
        /// <summary>
        /// When true, every shooter-class unit attacks the target whatever the relation between the
        /// peoples. When false, only units whose People.ShootAt returns true for the target's
        /// People attack it.
        /// </summary>
        private bool m_CanShootFriend;

        // Anti flood of attack FX_FeedBack
        private DateTime m_DateLastFeedback = new DateTime();
        /// <summary>
        /// Paired with m_DateLastFeedback, this holds the unit id and UTC wall-clock time of the
        /// last unit-specific FX. The DateTime default is MinValue, so the first FX passes the 30
        /// second check even for a unit with id 0.
        /// </summary>
        private int m_UnitIdLastFeedback = 0;

        public TOrderTreeAttack(CommonInterface.TInterfaceBuilder doc, TOrderTree parent, bool canShootFriend) : base(doc, parent)
        {
            m_CanShootFriend = canShootFriend;
        }

        public override string Key => ClientMisc.TAbstractKeyboardManager
            .GetSingleton().Shortcuts.OrderAttack;

        /// <summary>
        /// The cursor depends only on whether a unit is hovered: the attack cursor on a unit, the
        /// move-attack cursor on ground. No FX id is returned.
        /// </summary>
        public override int GetMouseCursorIdVer(TKillableList<CommonUnit.TUnit> orderGroup,
            CommonUnit.TUnit targetUnit,
            CommonGeom.TVector2D targetPosition,
            MessageInterface.IRessourceLoader ressourceLoader,
            out int idFXVerOrZero)
        {
            idFXVerOrZero = 0;

            if (targetUnit != null) return MessageRessource.TConst.GetSingleton().Image.Mouse.CursorAttack;

            return MessageRessource.TConst.GetSingleton().Image.Mouse.CursorMoveAttack;
        }

        /// <summary>
        /// Returns the attack icon and marks it through targetTypeIcon as needing a target. There
        /// is no background icon (0).
        /// </summary>
        public override int IconIdImageVer(CommonGeneric.TList<CommonUnit.TUnit> unitList,
            MessageInterface.IRessourceLoader ressourceLoader,
            out int backgroundIcon, out int targetTypeIcon)
        {
            backgroundIcon = 0;
            targetTypeIcon = MessageRessource.TConst.GetSingleton().Image.OutGameGUI.SkillWithTarget;

            return MessageRessource.TConst.GetSingleton().Image.InGameGUI.AttackIcon;
        }
        /// <summary>
        /// Offered only to units whose template is a mover base or an avatar and whose current
        /// order can be interrupted.
        /// </summary>
        public override bool IsAvailableForUnit(CommonUnit.TUnit unit,
            MessageInterface.IRessourceLoader ressourceLoader)
        {
            MessageUnit.TUnitTemplateData unitTemplateData = UnitTemplateData(unit);
            return (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverBase || unitTemplateData is
                UnitTemplate.UnitType.TUnitTemplateDataAvatar) && unit.CurrentOrderCanBeInterrupted();
        }

        /// <summary>
        /// Needs a non-empty unitList, since the world is read from unitList[0]. With a target, the
        /// result is true when shooters needed no fallback or when any fallback move call returned
        /// true; without a target, it is the move call's own result.
        /// </summary>
        protected override bool VirtualSendOrder(CommonUnit.ISendAIRequest sendAIRequest
            , TKillableList<CommonUnit.TUnit> orderGroup
            , CommonGeneric.TList<CommonUnit.TUnit> unitList
            , CommonUnit.TUnit targetUnit
            , CommonGeom.TVector2D targetPosition
            , CommonHelper.EFormationType formationType
            , ClientView.TView view
            , MessageInterface.IRessourceLoader ressourceLoader
            , bool isFeedback)
        {
            CommonWorld.TWorld world = unitList[0].World;

            if (targetUnit != null)
            {
                CommonGeneric.TList<CommonUnit.TUnit> unitListShooter = new CommonGeneric.TList<CommonUnit.TUnit>();
                CommonGeneric.TList<CommonUnit.TUnit> unitListOther = new CommonGeneric.TList<CommonUnit.TUnit>();

                // Construction des listes d'unité
                foreach (CommonUnit.TUnit unit in unitList)
                {
                    MessageUnit.TUnitTemplateData unitTemplateData = UnitTemplateData(unit);

                    // The checks run in order and the first match wins. A unit whose template
                    // matches none of the six types is left out and gets no order.
                    if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverShooter) unitListShooter.Add(unit);
                    else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverKamikaze) unitListShooter.Add(unit);
                    else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataAvatar) unitListShooter.Add(unit);

                    else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverHealer) unitListOther.Add(unit);
                    else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMover) unitListOther.Add(unit);
                    else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataFlyer) unitListOther.Add(unit);
                }

                // Envoi des ordres
                bool result = false;

                if (unitListShooter.Count > 0)
                {
                    CommonCommandBase.TCommandWithLocalVariable command = new CommonCommandBase.TCommandWithLocalVariable();
                    command.List = new CommonGeneric.TList<CommonCommandBase.TCommandAtomic>();

                    // Calcul de unitListShooter et unitListShooterRestore
                    CommonGeneric.TList<CommonUnit.TUnit> unitListShooterKill = new CommonGeneric.TList<CommonUnit.TUnit>();
                    CommonGeneric.TList<CommonUnit.TUnit> unitListShooterRestore = new CommonGeneric.TList<CommonUnit.TUnit>();

                    foreach (CommonUnit.TUnit unit in unitListShooter)
                    {
                        // A unit that may not shoot this target is not left idle: it joins the
                        // list that gets a formation move-and-attack toward targetPosition below.
                        if (m_CanShootFriend || unit.People.ShootAt(targetUnit.People))
                        {
                            unitListShooterKill.Add(unit);
                        }
                        else
                        {
                            unitListShooterRestore.Add(unit);
                        }
                    }

                    // Création des ordres d'attaque AIAttack

                    foreach (CommonUnit.TUnit unit in unitListShooterKill)
                    {
                        // Sauve l'ordre d'attaque permanent
                        bool resetOrder = true;
                        // The current order is kept, with no kill or reposition, when it is
                        // already a one-shot or permanent attack on this same target, when it is
                        // a skill that cannot be interrupted, or when the unit's state needs
                        // randomness. Any other order, an interruptible skill included (AddOrder
                        // would drop the attack behind it), leads to a reset.
                        if (((unit.FirstOrder != null) &&
                            (((unit.FirstOrder.OrderType == Common.TAIConst.OrderAttackUnitOnce)
                                && ((unit.FirstOrder as CommonUnit.TOrderWithUnit).UnitValue == targetUnit)
                            ) ||
                                (!unit.CurrentOrderCanBeInterrupted()) ||
                                ((unit.FirstOrder.OrderType == Common.TAIConst.OrderAttackUnit)
                                    && ((unit.FirstOrder as CommonUnit.TOrderWithUnit).UnitValue == targetUnit)
                                )
                            )) ||
                            ((unit.State != null) && unit.State.StateType.RandomNeeded))
                        {
                            resetOrder = false;
                        }

                        if (resetOrder)
                        {
                            // The kill and the position reset are queued only when the unit has an
                            // order, and they go into the list ahead of this unit's create
                            // command. SetMatrix sets the master position to where the unit stands
                            // now.
                            if (unit.FirstOrder != null)
                            {
                                // Reset l'order
                                CommonCommandProtocol.TCommandKillOrder commandKillOrder = new CommonCommandProtocol.TCommandKillOrder();
                                commandKillOrder.UnitId = unit.Id;
                                command.List.Add(commandKillOrder);

                                // Reset la destination
                                CommonCommandProtocol.TCommandSetMatrix commandSetMatrix = new CommonCommandProtocol.TCommandSetMatrix();
                                commandSetMatrix.UnitId = unit.Id;
                                commandSetMatrix.Position2D = unit.Position2D;
                                commandSetMatrix.SetMasterPosition2D = true;
                                command.List.Add(commandSetMatrix);
                            }

                            // Reset Path
                            unit.Trajectory = null;
                        }

                        // Create new order
                        CommonCommandProtocol.TCommandCreateOrder commandCreateOrder = new CommonCommandProtocol.TCommandCreateOrder(unit.Id);
                        // NoThinkingAI units get the one-shot OrderAttackUnitOnce; other units get
                        // the standing OrderAttackUnit. The keep check above accepts both types on
                        // the same target, so clicking that target again leaves such an order in
                        // place.
                        if (unit.NoThinkingAI) commandCreateOrder.OrderType = Common.TAIConst.OrderAttackUnitOnce;
                        else commandCreateOrder.OrderType = Common.TAIConst.OrderAttackUnit;
                        commandCreateOrder.UnitRefId = targetUnit.Id;
                        commandCreateOrder.SetOtherUnitInOrderGroupOrNull(orderGroup);
                        commandCreateOrder.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                        commandCreateOrder.CurrentPositionOrZero = unit.Position2D;
                        command.List.Add(commandCreateOrder);

                        // The generic attack feedback plays at the target once for every attacking
                        // unit, with no throttle. Only the unit-type FX below is rate-limited.
                        view.PlayFX_IFP(MessageRessource.TConst.GetSingleton().FX.FeedbackAttack
                            , targetUnit.Position2D
                            , new CommonGeom.TVector2D(1, 0)
                            , 1.0D
                            , new CommonGeom.TVector2D(1, 1)
                            , null
                            , world,false,out _);

                        // A value of 0 means the unit type has no order FX.
                        if (unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero() != 0)
                        {
                            // Anti flood of attack FX_FeedBack (replace by new if same unit)
                            // On ne joue pas la FX si c'est la même unité et pas au moins 30s depuis la dernière FX
                            if ((m_UnitIdLastFeedback != unit.Id) || ((m_UnitIdLastFeedback == unit.Id) && (m_DateLastFeedback < DateTime.UtcNow.AddSeconds(-30))))
                            {
                                // Example: ordering unit 7 at t = 0 s plays its FX, at t = 10 s
                                // does not, and at t = 45 s does. Only the last unit is
                                // remembered, so ordering units 7, 8, 7 in turn plays the FX every
                                // time.
                                m_UnitIdLastFeedback = unit.Id;
                                m_DateLastFeedback = DateTime.UtcNow;
                                view.PlayFX_IFP(unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero()
                                    , targetUnit.Position2D, new CommonGeom.TVector2D(1, 0)
                                    , 1.0D
                                    , new CommonGeom.TVector2D(1, 1)
                                    , null
                                    , world, false, out _);
                            }
                        }
                    }
                    
                    // Every shooter's kill, reset and create commands reach the AI in this single
                    // request, after the FX have already played locally.
                    sendAIRequest.SendAIRequest(command);

                    // Envoi des ordres d'attaque ou de déplacement non CommandWithReturnValue pour les shooter friend
                    if (unitListShooterRestore.Count > 0)
                    {
                        // When no shooter was barred from firing, the shooter branch counts as a
                        // success.
                        result |= SendMoveOrderWithFormation_WithLock(sendAIRequest
                            , orderGroup, unitListShooterRestore, targetPosition , formationType,
                              Common.TAIConst.OrderMoveAndAttackWithDestination,
                              MessageRessource.TConst.GetSingleton().FX.FeedbackAttack, view);
                    }
                    else result = true;
                }

                // Envoi des ordres de déplacement non CommandWithReturnValue
                if (unitListOther.Count > 0)
                {
                    // Healers, plain movers and flyers never get a direct attack order on a unit.
                    // They join the same move-and-attack toward targetPosition, and any success of
                    // that call makes the whole result true.
                    result |= SendMoveOrderWithFormation_WithLock(sendAIRequest
                        , orderGroup, unitListOther, targetPosition, formationType,
                          Common.TAIConst.OrderMoveAndAttackWithDestination,
                          MessageRessource.TConst.GetSingleton().FX.FeedbackAttack, view);
                }

                return result;
            }

            // With no target unit, the whole selection moves in formation to the clicked position
            // with a move-and-attack order, whatever the template types.
            return SendMoveOrderWithFormation_WithLock(sendAIRequest
                                , orderGroup, unitList, targetPosition, formationType,
                                  Common.TAIConst.OrderMoveAndAttackWithDestination,
                                  MessageRessource.TConst.GetSingleton().FX.FeedbackAttack, view);
        }
    }
}
