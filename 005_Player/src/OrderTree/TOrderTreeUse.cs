/*
 * Gives the use/attack button of the order tree, offered only to avatars. With a target unit,
 * avatars get a use-unit order on that unit, with FX feedback. Shooters, kamikazes, healers,
 * movers and flyers get a move-and-attack formation order toward the clicked position. Units of
 * any other kind are dropped. With no target unit, all units get that formation order. A
 * per-instance field pair limits the avatar's own order FX so it repeats for the same unit at most
 * once every 30 seconds.
 */
using System;
using Client.Misc;
using Common;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Geom;
using Common.Helper;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.World;
using Client.View;
using Message.Interface;
using Message.Ressource;
using Message.Unit;
using UnitTemplate.UnitType;
using Common.Delaunay;

namespace Player.OrderTree
{
    public class TOrderTreeUse : TOrderTreeLeefMoveBase
    {
        #region Constructor
        public TOrderTreeUse(TInterfaceBuilder doc, TOrderTree parent)
            : base(doc, parent)
        { }
        #endregion

        #region basic Feature
        /// <summary>
        /// Reuses the attack shortcut, read on each call.
        /// </summary>
        public override string Key
        {
            get
            {
                return TAbstractKeyboardManager.GetSingleton().Shortcuts.OrderAttack;
            }
        }

        /// <summary>
        /// A hand over a unit to show a use target, an arrow over open ground. There is never an
        /// FX.
        /// </summary>
        public override int GetMouseCursorIdVer(TKillableList<TUnit> orderGroup, TUnit targetUnit, TVector2D targetPosition, IRessourceLoader ressourceLoader, out int idFXVerOrZero)
        {
            idFXVerOrZero = 0;
            if (targetUnit != null)
            {
                return TConst.GetSingleton().Image.Mouse.CursorHand;
            }
            else
                return TConst.GetSingleton().Image.Mouse.CursorArrow;
        }

        public override int IconIdImageVer(TList<TUnit> unitList, IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon)
        {
            backgroundIcon = 0;
            targetTypeIcon = TConst.GetSingleton().Image.OutGameGUI.SkillWithTarget;
            return TConst.GetSingleton().Image.InGameGUI.AttackIcon;
        }

        public override bool IsAvailableForUnit(TUnit unit, IRessourceLoader ressourceLoader)
        {
            // Only avatars whose current order can be interrupted get the button, though
            // VirtualSendOrder also routes other unit kinds.
            TUnitTemplateData data = UnitTemplateData(unit);
            return (data is TUnitTemplateDataAvatar)
                && unit.CurrentOrderCanBeInterrupted();
        }

        protected override bool VirtualSendOrder(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, EFormationType formationType, TView view, IRessourceLoader ressourceLoader, bool isFeedback)
        {
            // The world is read from the first unit, so unitList must not be empty.
            TWorld world = unitList[0].World;
            if (targetUnit != null)
            {
                TList<TUnit> avatarList = new TList<TUnit>();
                TList<TUnit> soldierList = new TList<TUnit>();
                // Template kinds are tested in order. An avatar goes to avatarList, the listed
                // mover and flyer kinds go to soldierList, and anything else is left out of both.
                foreach (TUnit unit in unitList)
                {
                    TUnitTemplateData data = UnitTemplateData(unit);
                    if (data is TUnitTemplateDataMoverShooter)
                    {
                        soldierList.Add(unit);
                    }
                    else if (data is TUnitTemplateDataMoverKamikaze)
                    {
                        soldierList.Add(unit);
                    }
                    else if (data is TUnitTemplateDataAvatar)
                    {
                        avatarList.Add(unit);
                    }
                    else if (data is TUnitTemplateDataMoverHealer)
                    {
                        soldierList.Add(unit);
                    }
                    else if (data is TUnitTemplateDataMover)
                    {
                        soldierList.Add(unit);
                    }
                    else if (data is TUnitTemplateDataFlyer)
                    {
                        soldierList.Add(unit);
                    }
                }

                bool sended = false;
                if (avatarList.Count > 0)
                {
                    TCommandWithLocalVariable command = new TCommandWithLocalVariable();
                    command.List = new TList<TCommandAtomic>();
                    foreach (TUnit unit in avatarList)
                    {

                        // Only units that already have an order get the kill and the position
                        // reset that stops their current movement.
                        if (unit.FirstOrder != null)
                        {
                            TCommandKillOrder killOrder = new TCommandKillOrder();
                            killOrder.UnitId = unit.Id;
                            command.List.Add(killOrder);

                            TCommandSetMatrix cancelMouvement = new TCommandSetMatrix();
                            cancelMouvement.UnitId = unit.Id;
                            cancelMouvement.Position2D = unit.Position2D;
                            cancelMouvement.SetMasterPosition2D = true;
                            command.List.Add(cancelMouvement);
                        }
                        // The local trajectory is cleared at once, before the server answers.
                        unit.Trajectory = null;
                        // A use-unit order on targetUnit, carrying the order group, game time and
                        // current position.
                        TCommandCreateOrder order = new TCommandCreateOrder(unit.Id);
                        order.OrderType = TAIConst.OrderUseUnit;
                        order.UnitRefId = targetUnit.Id;
                        order.SetOtherUnitInOrderGroupOrNull(orderGroup);
                        order.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                        order.CurrentPositionOrZero = unit.Position2D;
                        command.List.Add(order);

                        //Feedback Done
                        view.PlayFX_IFP(TConst.GetSingleton().FX.FeedbackUse, targetUnit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), null, world, false, out _);
                        // A unit-type FX of zero means none, so the throttle is skipped.
                        if (unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero() != 0)
                        {
                            // Throttle: the same unit ordered again within 30 seconds skips its
                            // FX. For example, unit 7 at t=0 plays, at t=10 skips, at t=40 plays.
                            // Ordering a different avatar in between resets the tracked unit, so
                            // the FX plays again. The continue only skips FX, because the order
                            // has already been added.
                            if (m_UnitIdLastFeedback == unit.Id)
                            {
                                if (m_DateLastFeedback >= DateTime.UtcNow.AddSeconds(-30))
                                {
                                    continue;
                                }
                            }
                            m_UnitIdLastFeedback = unit.Id;
                            m_DateLastFeedback = DateTime.UtcNow;

                            view.PlayFX_IFP(unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero(), targetUnit.Position2D, new TVector2D(1, 0), 1, new TVector2D(1, 1), null, world, false, out _);
                        }
                    }
                    // One batch for all avatars. sended records that something was sent.
                    sendAIRequest.SendAIRequest(command);
                    sended = true;
                }

                if (soldierList.Count > 0)
                {
                    // Soldiers move in formation to targetPosition rather than to the target
                    // unit's position. The OR keeps true if the avatars were already sent.
                    sended |= SendMoveOrderWithFormation_WithLock(sendAIRequest, orderGroup, soldierList, targetPosition, formationType, TAIConst.OrderMoveAndAttackWithDestination, TConst.GetSingleton().FX.FeedbackAttack, view);
                }
                return sended;
            }
            else
                return SendMoveOrderWithFormation_WithLock(sendAIRequest, orderGroup, unitList, targetPosition, formationType, TAIConst.OrderMoveAndAttackWithDestination, TConst.GetSingleton().FX.FeedbackAttack, view);
        }
        #endregion

        #region Field
        /// <summary>
        /// Time and unit id of the last unit-specific FX played by this node instance. They drive
        /// the 30-second throttle above.
        /// </summary>
        DateTime m_DateLastFeedback;
        int m_UnitIdLastFeedback;
        #endregion
    }
}
