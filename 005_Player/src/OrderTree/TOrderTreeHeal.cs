/*
 * Turns a heal command into AI requests. With a target unit, healers on the target's team, or all
 * healers when enemy healing is allowed, get a heal order. For each of them, any current order is
 * killed, the position is reset and a heal order is created, all in one batched command. The
 * remaining healers move in formation toward the clicked position. Without a target unit, the
 * whole selection moves there. As in the attack tree, each instance remembers the last unit and
 * time it played a unit-type FX for, to throttle repeats.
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

using Common.Generic;

using Common.Unit;

using Common.World;

using Message.Interface;

using Message.Ressource;

using UnitTemplate.UnitType;


#endregion

namespace Player.OrderTree
{
    public class TOrderTreeHeal : TOrderTreeLeefMoveBase
    {
        /// <summary>
        /// When false, as TOrderTreeDefault and TOrderTreeHackAndSlash build it, only healers whose
        /// People is on the target's team get a heal order.
        /// </summary>
        private bool m_CanHealEnemy;

        // Anti flood of heal FX_FeedBack
        private DateTime m_DateLastFeedback = new DateTime();
        /// <summary>
        /// Same scheme as in the attack tree: the last unit id and its UTC time. The MinValue
        /// default lets the first FX play.
        /// </summary>
        private int m_UnitIdLastFeedback = 0;

        public TOrderTreeHeal(CommonInterface.TInterfaceBuilder doc, TOrderTree parent, bool canHealEnemy) : base(doc,
            parent)
        {
            m_CanHealEnemy = canHealEnemy;
        }

        public override string Key => ClientMisc.TAbstractKeyboardManager.
            GetSingleton().Shortcuts.OrderHeal;

        public override int GetMouseCursorIdVer(TKillableList<CommonUnit.TUnit> orderGroup,
            CommonUnit.TUnit targetUnit,
            CommonGeom.TVector2D targetPosition,
            MessageInterface.IRessourceLoader ressourceLoader,
            out int idFXVerOrZero)
        {
            idFXVerOrZero = 0;
            // Always the heal cursor, whether or not a unit is hovered, with no FX id.
            return TConst.GetSingleton().Image.Mouse.CursorHeal;
        }

        public override int IconIdImageVer(CommonGeneric.TList<CommonUnit.TUnit> unitList,
            MessageInterface.IRessourceLoader ressourceLoader,
            out int backgroundIcon,
            out int targetTypeIcon)
        {
            backgroundIcon = 0;
            targetTypeIcon = TConst.GetSingleton().Image.OutGameGUI.SkillWithTarget;

            // Returns the heal icon and marks it as needing a target. There is no background icon.
            return TConst.GetSingleton().Image.InGameGUI.HealIcon;
        }

        public override bool IsAvailableForUnit(CommonUnit.TUnit unit,
            MessageInterface.IRessourceLoader ressourceLoader)
        {
            MessageUnit.TUnitTemplateData unitTemplateData = UnitTemplateData(unit);
            // Offered only to healer templates whose current order can be interrupted.
            return unitTemplateData is TUnitTemplateDataMoverHealer && unit.CurrentOrderCanBeInterrupted();
        }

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


            // Needs a non-empty unitList, since the world is read from unitList[0].
            TWorld world = unitList[0].World;

            if (targetUnit != null)
            {
                bool result = false;
                CommonCommandBase.TCommandWithLocalVariable command = new CommonCommandBase.TCommandWithLocalVariable();
                command.List = new CommonGeneric.TList<CommonCommandBase.TCommandAtomic>();

                // Calcul de unitListHealer et unitListHealerRestore
                CommonGeneric.TList<TUnit> unitListHealer = new CommonGeneric.TList<TUnit>();
                CommonGeneric.TList<TUnit> unitListHealerRestore = new CommonGeneric.TList<TUnit>();

                foreach (TUnit unit in unitList)
                {
                    // Healers outside the target's team are not left idle: they go to the
                    // formation move fallback below.
                    if (m_CanHealEnemy || unit.People.IsTeamWith(targetUnit.People))
                    {
                        unitListHealer.Add(unit);
                    }
                    else
                    {
                        unitListHealerRestore.Add(unit);
                    }
                }

                // Création des ordres de soin

                foreach (TUnit unit in unitListHealer)
                {
                    // Unlike the attack tree, no existing order is kept. Every healer that has an
                    // order gets it killed and its master position reset to where it stands,
                    // queued ahead of its create command, even when it is already healing this
                    // target.
                    if (unit.FirstOrder != null)
                    {
                        // Reset l'order
                        Common.CommandProtocol.TCommandKillOrder commandKillOrder = new Common.CommandProtocol.TCommandKillOrder();
                        commandKillOrder.UnitId = unit.Id;
                        command.List.Add(commandKillOrder);

                        // Reset la destination
                        Common.CommandProtocol.TCommandSetMatrix commandSetMatrix = new Common.CommandProtocol.TCommandSetMatrix();
                        commandSetMatrix.UnitId = unit.Id;
                        commandSetMatrix.Position2D = unit.Position2D;
                        commandSetMatrix.SetMasterPosition2D = true;
                        command.List.Add(commandSetMatrix);
                    }

                    // Reset Path
                    unit.Trajectory = null;

                    // Create new order
                    Common.CommandProtocol.TCommandCreateOrder commandCreateOrder = new Common.CommandProtocol.TCommandCreateOrder(unit.Id);
                    // Always OrderHealUnit, with no NoThinkingAI variant. It carries the target
                    // id, the rest of the order group, the scheduler's game-time stamp and the
                    // unit's current position.
                    commandCreateOrder.OrderType = Common.TAIConst.OrderHealUnit;
                    commandCreateOrder.UnitRefId = targetUnit.Id;
                    commandCreateOrder.SetOtherUnitInOrderGroupOrNull(orderGroup);
                    commandCreateOrder.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                    commandCreateOrder.CurrentPositionOrZero = unit.Position2D;
                    command.List.Add(commandCreateOrder);

                    // This FX plays at the target once for every healer, with no throttle. Only
                    // the unit-type FX below is rate-limited.
                    view.PlayFX_IFP(TConst.GetSingleton().FX.FeedbackAttack
                        , targetUnit.Position2D
                        , new CommonGeom.TVector2D(1, 0)
                        , 1.0D
                        , new CommonGeom.TVector2D(1, 1)
                        , null
                        , world, false, out _);

                    if (unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero() != 0)
                    {
                        // Anti flood of heal FX_FeedBack (replace by new if same unit)
                        // On ne joue pas la FX si c'est la même unité et pas au moins 30s depuis la dernière FX
                        if ((m_UnitIdLastFeedback != unit.Id) || ((m_UnitIdLastFeedback == unit.Id) && (m_DateLastFeedback < System.DateTime.UtcNow.AddSeconds(-30))))
                        {
                            // Example: healer 5 ordered at t = 0 s plays its FX, at t = 20 s does
                            // not, and at t = 31 s does. The window is measured on the UTC wall
                            // clock, not the scheduler's game time.
                            m_UnitIdLastFeedback = unit.Id;
                            m_DateLastFeedback = System.DateTime.UtcNow;
                            view.PlayFX_IFP(unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero()
                                , targetUnit.Position2D
                                , new CommonGeom.TVector2D(1, 0)
                                , 1.0D
                                , new CommonGeom.TVector2D(1, 1)
                                , null
                                , world, false, out _);
                        }
                    }
                }
                // Envoi de la commande pour tous les healers
                sendAIRequest.SendAIRequest(command);

                // The result is true when no healer was off-team; otherwise it is the result of
                // the formation move-and-attack call for those healers.
                if (unitListHealerRestore.Count > 0)
                {
                    // Envoi des ordres de déplacement pour les healers friend
                    result |= SendMoveOrderWithFormation_WithLock(sendAIRequest
                        , orderGroup
                        , unitListHealerRestore
                        , targetPosition
                        , formationType,
                        Common.TAIConst.OrderMoveAndAttackWithDestination
                        , TConst.GetSingleton().FX.FeedbackAttack, view);
                }
                else result = true;

                return result;
            }

            // Envoi des ordres de déplacement pour tout le monde
            return SendMoveOrderWithFormation_WithLock(sendAIRequest
                                , orderGroup, unitList, targetPosition, formationType,
                                  Common.TAIConst.OrderMoveAndAttackWithDestination
                                  , TConst.GetSingleton().FX.FeedbackAttack, view);
        }
    }
}
