/*
 * Resolves the default right-click order for a selection: the cursor, availability and the
 * commands sent all depend on each unit's template data and on whether a unit was clicked. With a
 * clicked target, units are split by template into attack, heal, use and move lists. Attack, heal
 * and use each become one batched command list sent through sendAIRequest, and the move list goes
 * through the shared formation move helper. Without a target, a lone nexus gets its rally point
 * set and any other selection moves, unless a unit is in a skill that cannot be interrupted. Two
 * fields remember the last unit that played its own order feedback effect, and all three batch
 * branches share them to throttle it.
 */
using System;
using System.Collections.Generic;
using Common.Geom;
using Common.Unit;
using Client.View;
using Common.CommandProtocol;
using Common.Unit;
using Common.Game;
using Common.Generic;
using Common.Helper;
using Common.World;
using Common.ODX;
using Common.CommandBase;
using UnitTemplate.UnitType;
using Common.Interface;
using Client.Misc;
using Message.Unit;
using Message.Interface;

namespace Player.OrderTree
{
    public class TOrderTreeNoThinkingAI : TOrderTreeLeefMoveBase
    {
        /// <summary>
        /// Time and unit id of the last per-unit order feedback effect played. Only one unit is
        /// remembered, so the 30-second throttle in VirtualSendOrder applies only to repeat orders
        /// for that same unit. The time starts at DateTime's default, which is older than 30
        /// seconds, so the first effect always plays.
        /// </summary>
        DateTime m_DateLastFeedback;
        int m_UnitIdLastFeedback;

        public TOrderTreeNoThinkingAI(TInterfaceBuilder doc, TOrderTree parent)
            : base(doc, null)
        {
        }

        /// <summary>
        /// Bound to the attack shortcut, the same key TOrderTreeNode returns.
        /// </summary>
        public override string Key
        {
            get
            {
                return TAbstractKeyboardManager.GetSingleton().Shortcuts.OrderAttack;
            }
        }

        /// <summary>
        /// Only the unit at index 0 of the group decides the cursor, so a mixed group shows that
        /// unit's cursor. A target counts only when it is set and is not that unit itself; hovering
        /// the unit itself falls to the no-target branch.
        /// </summary>
        public override int GetMouseCursorIdVer(TKillableList<TUnit> orderGroup, TUnit targetUnit, TVector2D targetPosition, IRessourceLoader ressourceLoader, out int idFXVerOrZero)
        {
            TUnit unit = orderGroup[0];
            idFXVerOrZero = 0;
            global::Message.Unit.TUnitTemplateData template = this.UnitTemplateData(unit);
            // Template tests run top to bottom and the first match wins, so their order decides
            // the cursor for any template that would match more than one test.
            if (targetUnit != null && targetUnit != unit)
            {
                // A usable target overrides every attack, heal or move cursor: avatars get the
                // hand, any other template the arrow.
                if (targetUnit.UnitType.IsUsable)
                {
                    if (template is TUnitTemplateDataAvatar) 
                    {
                        return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorHand;
                    }
                    else
                    {
                        return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorArrow;
                    }
                }
                else if (template is TUnitTemplateDataMoverShooter)
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorAttackBig;
                }
                else if (template is TUnitTemplateDataMoverKamikaze)
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorAttackBig;
                }
                else if (template is TUnitTemplateDataAvatar)
                {
                    // For an avatar over a non-usable unit, the equipped weapon picks the cursor.
                    // For example, an avatar holding a healing weapon shows the heal cursor over
                    // an enemy as well as over a friend.
                    TWeapon weapon = (unit.UnitType as TUnitTemplateAvatar).GetWeapon(unit);
                    if (weapon.IsHealingWeapon)
                    {
                        return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorHealBig;
                    }
                    else
                    {
                        return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorAttackBig;
                    }
                }
                else if (template is TUnitTemplateDataMoverHealer)
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorHealBig;
                }
                else if (template is TUnitTemplateDataMover)
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorMoveBig;
                }
                else if (template is TUnitTemplateDataFlyer)
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorMoveBig;
                }
                else if (template is TUnitTemplateDataNexus)
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorRallyPoint;
                }
                else
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorArrow;
                }
            }
            else
            {
                // With no target, or only the unit itself, a nexus shows the rally-point cursor,
                // matching the ground click that sets its rally point in VirtualSendOrder. Every
                // other template shows the big move cursor.
                if (template is TUnitTemplateDataNexus)
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorRallyPoint;
                }
                else
                {
                    return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorMoveBig;
                }
            }
        }

        public override int IconIdImageVer(TList<TUnit> unitList, IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon)
        {
            // Every image id returned is transparent and the background is 0, whatever the
            // selection.
            backgroundIcon = 0;
            targetTypeIcon = Message.Ressource.TImageConst.Transparent;
            return Message.Ressource.TImageConst.Transparent;
        }

        /// <summary>
        /// Covers the four template data families this order can command; a unit whose template
        /// data is none of these kinds gets false.
        /// </summary>
        public override bool IsAvailableForUnit(TUnit unit, IRessourceLoader ressourceLoader)
        {
            var template = this.UnitTemplateData(unit);
            return template is global::UnitTemplate.UnitType.TUnitTemplateDataMoverBase 
                || template is global::UnitTemplate.UnitType.TUnitTemplateDataFlyer
                || template is global::UnitTemplate.UnitType.TUnitTemplateDataAvatar
                || template is global::UnitTemplate.UnitType.TUnitTemplateDataNexus;
        }

        /// <summary>
        /// Returns true when at least one command batch was sent or the move helper reported
        /// success. With a target, a selection that fills no list returns false. The world of the
        /// first unit is used only as the scene for the feedback effects.
        /// </summary>
        protected override bool VirtualSendOrder(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, EFormationType formationType, 
            TView view, IRessourceLoader ressourceLoader, bool isFeedback)
        {
            TWorld world = unitList[0].World;
            if (targetUnit != null)
            {
                {
                    TList<TUnit> listKill = new TList<TUnit>();
                    TList<TUnit> listRangeAttackMove = new TList<TUnit>();
                    TList<TUnit> listHeal = new TList<TUnit>();
                    TList<TUnit> listAvatar = new TList<TUnit>();
                    // A usable target puts avatars in listAvatar to use it, while every other
                    // known template only walks toward the click position. Templates matching none
                    // of the tests are left out of every list and receive no order.
                    if (targetUnit.UnitType.IsUsable)
                    {
                        foreach (TUnit unit in unitList)
                        {
                            var template = this.UnitTemplateData(unit);
                            if (template is global::UnitTemplate.UnitType.TUnitTemplateDataMoverShooter)
                            {
                                listRangeAttackMove.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataMoverKamikaze)
                            {
                                listRangeAttackMove.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataAvatar)
                            {
                                listAvatar.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataMoverHealer)
                            {
                                listRangeAttackMove.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataMover)
                            {
                                listRangeAttackMove.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataFlyer)
                            {
                                listRangeAttackMove.Add(unit);
                            }
                        }
                    }
                    else
                    {
                        // A non-usable target is attacked: shooters, kamikazes and avatars go to
                        // listKill, healers to listHeal, and plain movers and flyers only walk
                        // toward the click position.
                        foreach (TUnit unit in unitList)
                        {
                            var template = this.UnitTemplateData(unit);
                            if (template is global::UnitTemplate.UnitType.TUnitTemplateDataMoverShooter)
                            {
                                listKill.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataMoverKamikaze)
                            {
                                listKill.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataAvatar)
                            {
                                listKill.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataMoverHealer)
                            {
                                listHeal.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataMover)
                            {
                                listRangeAttackMove.Add(unit);
                            }
                            else if (template is global::UnitTemplate.UnitType.TUnitTemplateDataFlyer)
                            {
                                listRangeAttackMove.Add(unit);
                            }
                        }
                    }
                    bool result = false;
                    if (listKill.Count > 0)
                    {
                        // All units of the batch share one TCommandWithLocalVariable, sent once
                        // after the loop, so every unit's kill, snap and create commands arrive
                        // together in the order they were added.
                        global::Common.CommandBase.TCommandWithLocalVariable commandInsidePair = new global::Common.CommandBase.TCommandWithLocalVariable();
                        commandInsidePair.List = new TList<global::Common.CommandBase.TCommandAtomic>();
                        TMobile mobileFX = default(TMobile);
                        foreach (TUnit unit in listKill)
                        {
                            bool add = true;
                            // Kept: an attack or use on this same target, a skill that cannot
                            // be interrupted, a state that needs randomness. Any other current
                            // order, an interruptible skill included, is killed first.
                            if (unit.FirstOrder != null
                                && ((unit.FirstOrder.OrderType == global::Common.TAIConst.OrderAttackUnitOnce
                                && (unit.FirstOrder as global::Common.Unit.TOrderWithUnit).UnitValue == targetUnit)
                                || (unit.FirstOrder.OrderType == global::Common.TAIConst.OrderAttackUnit
                                && (unit.FirstOrder as global::Common.Unit.TOrderWithUnit).UnitValue == targetUnit)
                                || !unit.CurrentOrderCanBeInterrupted()
                                || (unit.FirstOrder.OrderType == global::Common.TAIConst.OrderUseArtifactOnUnit
                                && (unit.FirstOrder as global::Common.Unit.TOrderWithUnitAndInt).UnitValue == targetUnit))
                                || (unit.State != null && unit.State.StateType.RandomNeeded))
                            {
                                add = false;
                            }
                            if (add)
                            {
                                // A current order is killed before the new one is created. A
                                // set-matrix command pins the unit and its master position to
                                // where it stands now, so the new order starts from its present
                                // position. The trajectory is cleared locally even when no order
                                // existed.
                                if (unit.FirstOrder != null)
                                {
                                    TCommandKillOrder commandKillOrderUnit = new TCommandKillOrder();
                                    commandKillOrderUnit.UnitId = unit.Id;
                                    commandInsidePair.List.Add(commandKillOrderUnit);

                                    TCommandSetMatrix commandSetMatrix = new TCommandSetMatrix();
                                    commandSetMatrix.UnitId = unit.Id;
                                    commandSetMatrix.Position2D = unit.Position2D;
                                    commandSetMatrix.SetMasterPosition2D = true;
                                    commandInsidePair.List.Add(commandSetMatrix);
                                }
                                unit.Trajectory = null;
                            }
                            {
                                // The attack order is created for every unit in listKill,
                                // including those whose current order was kept above. Arcade mode
                                // uses OrderAttackUnit and every other mode OrderAttackUnitOnce.
                                var commandCreateOrderUnit = new TCommandCreateOrder(unit.Id);
                                if (TStorageSingleton.GetSingleton().IsArcadeMode)
                                {
                                    commandCreateOrderUnit.OrderType = global::Common.TAIConst.OrderAttackUnit;
                                }
                                else
                                {
                                    commandCreateOrderUnit.OrderType = global::Common.TAIConst.OrderAttackUnitOnce;
                                }
                                commandCreateOrderUnit.UnitRefId = targetUnit.Id;
                                commandCreateOrderUnit.SetOtherUnitInOrderGroupOrNull(orderGroup);
                                // ReceivedTime is game-scheduler time, unlike the wall-clock
                                // UtcNow used by the feedback throttle below.
                                commandCreateOrderUnit.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                                commandCreateOrderUnit.CurrentPositionOrZero = unit.Position2D;
                                commandInsidePair.List.Add(commandCreateOrderUnit);

                                // The attack feedback effect plays at the target once per unit in
                                // the loop, so a batch of five attackers plays it five times at
                                // the same spot, whatever isFeedback says.
                                view.PlayFX_IFP(Message.Ressource.TConst.GetSingleton().FX.FeedbackAttack, targetUnit.Position2D,
                                    new TVector2D(1.0, 0.0), 1, new TVector2D(1.0, 1.0), null, world, false, out mobileFX);                                
                                if (unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero() != 0)
                                {
                                    // The unit's own feedback is skipped when it is the remembered
                                    // unit and its last play was under 30 seconds ago. For
                                    // example, ordering unit 12 at 0 s plays it, again at 20 s is
                                    // silent, and at 31 s plays and restarts the window. Ordering
                                    // unit 13 in between plays and makes 13 the remembered unit.
                                    if (m_UnitIdLastFeedback == unit.Id && !(m_DateLastFeedback < DateTime.UtcNow.AddSeconds(-30)))
                                    {
                                    }
                                    else
                                    {
                                        
                                        m_UnitIdLastFeedback = unit.Id;
                                        m_DateLastFeedback = DateTime.UtcNow;
                                        view.PlayFX_IFP(unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero(), targetUnit.Position2D,
                                        new TVector2D(1.0, 0.0), 1, new TVector2D(1.0, 1.0), null, world, false, out mobileFX);
                                    }
                                }
                            }
                        }
                        sendAIRequest.SendAIRequest(commandInsidePair);
                        result = true;
                    }
                    // The move uses only the units in listRangeAttackMove toward targetPosition.
                    // The results are OR-ed so any successful branch yields true.
                    if (listRangeAttackMove.Count > 0)
                    {
                        // Only the move feedback is dropped, with 0, when isFeedback is false; the
                        // attack, heal and use effects in the other branches play regardless.
                        int idFX = Message.Ressource.TConst.GetSingleton().FX.FeedbackMove;
                        if (isFeedback == false)
                        {
                            idFX = 0;
                        }
                        result |= SendMoveOrderWithFormation_WithLock(sendAIRequest, orderGroup, listRangeAttackMove, targetPosition, formationType, Common.TAIConst.OrderMoveWithDestination, idFX, view);
                    }
                    // Healers facing a non-usable target get the same kill, snap and create
                    // sequence as attackers, but unconditionally: no keep test applies, their
                    // current order is always replaced, and the order type is OrderAttackUnitOnce
                    // in every mode.
                    if (listHeal.Count > 0)
                    {
                        global::Common.CommandBase.TCommandWithLocalVariable commandInsidePair = new global::Common.CommandBase.TCommandWithLocalVariable();
                        commandInsidePair.List = new TList<global::Common.CommandBase.TCommandAtomic>();
                        TMobile mobileFX = default(TMobile);
                        foreach (TUnit unit in listHeal)
                        {
                            if (unit.FirstOrder != null)
                            {
                                TCommandKillOrder commandKillOrderUnit = new TCommandKillOrder();
                                commandKillOrderUnit.UnitId = unit.Id;
                                commandInsidePair.List.Add(commandKillOrderUnit);

                                TCommandSetMatrix commandSetMatrix = new TCommandSetMatrix();
                                commandSetMatrix.UnitId = unit.Id;
                                commandSetMatrix.Position2D = unit.Position2D;
                                commandSetMatrix.SetMasterPosition2D = true;
                                commandInsidePair.List.Add(commandSetMatrix);
                            }
                            unit.Trajectory = null;
                            {
                                var commandCreateOrderUnit = new TCommandCreateOrder(unit.Id);
                                commandCreateOrderUnit.OrderType = global::Common.TAIConst.OrderAttackUnitOnce;
                                commandCreateOrderUnit.UnitRefId = targetUnit.Id;
                                commandCreateOrderUnit.SetOtherUnitInOrderGroupOrNull(orderGroup);
                                commandCreateOrderUnit.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                                commandCreateOrderUnit.CurrentPositionOrZero = unit.Position2D;
                                commandInsidePair.List.Add(commandCreateOrderUnit);

                                view.PlayFX_IFP(Message.Ressource.TConst.GetSingleton().FX.FeedbackAttack, targetUnit.Position2D,
                                    new TVector2D(1.0, 0.0), 1, new TVector2D(1.0, 1.0), null, world, false, out mobileFX);
                                if (unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero() != 0)
                                {
                                    if (m_UnitIdLastFeedback == unit.Id && !(m_DateLastFeedback < DateTime.UtcNow.AddSeconds(-30)))
                                    {
                                    }
                                    else
                                    {
                                        m_UnitIdLastFeedback = unit.Id;
                                        m_DateLastFeedback = DateTime.UtcNow;
                                        view.PlayFX_IFP(unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero(), targetUnit.Position2D,
                                        new TVector2D(1.0, 0.0), 1, new TVector2D(1.0, 1.0), null, world, false, out mobileFX);
                                    }
                                }
                            }
                        }
                        sendAIRequest.SendAIRequest(commandInsidePair);
                        result = true;
                    }
                    // Avatars facing a usable target get an OrderUseUnit order on it with the use
                    // feedback effect, and any current order they have is always replaced first.
                    if (listAvatar.Count > 0)
                    {
                        global::Common.CommandBase.TCommandWithLocalVariable commandInsidePair = new global::Common.CommandBase.TCommandWithLocalVariable();
                        commandInsidePair.List = new TList<global::Common.CommandBase.TCommandAtomic>();
                        TMobile mobileFX = default(TMobile);
                        foreach (TUnit unit in listAvatar)
                        {
                            if (unit.FirstOrder != null)
                            {
                                TCommandKillOrder commandKillOrderUnit = new TCommandKillOrder();
                                commandKillOrderUnit.UnitId = unit.Id;
                                commandInsidePair.List.Add(commandKillOrderUnit);

                                TCommandSetMatrix commandSetMatrix = new TCommandSetMatrix();
                                commandSetMatrix.UnitId = unit.Id;
                                commandSetMatrix.Position2D = unit.Position2D;
                                commandSetMatrix.SetMasterPosition2D = true;
                                commandInsidePair.List.Add(commandSetMatrix);
                            }

                            unit.Trajectory = null;
                            {
                                var commandCreateOrderUnit = new TCommandCreateOrder(unit.Id);
                                commandCreateOrderUnit.OrderType = global::Common.TAIConst.OrderUseUnit;
                                commandCreateOrderUnit.UnitRefId = targetUnit.Id;
                                commandCreateOrderUnit.SetOtherUnitInOrderGroupOrNull(orderGroup);
                                commandCreateOrderUnit.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                                commandCreateOrderUnit.CurrentPositionOrZero = unit.Position2D;
                                commandInsidePair.List.Add(commandCreateOrderUnit);

                                view.PlayFX_IFP(Message.Ressource.TConst.GetSingleton().FX.FeedbackUse, targetUnit.Position2D,
                                    new TVector2D(1.0, 0.0), 1, new TVector2D(1.0, 1.0), null, world, false, out mobileFX);
                                if (unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero() != 0)
                                {
                                    if (m_UnitIdLastFeedback == unit.Id && !(m_DateLastFeedback < DateTime.UtcNow.AddSeconds(-30)))
                                    {
                                    }
                                    else
                                    {
                                        m_UnitIdLastFeedback = unit.Id;
                                        m_DateLastFeedback = DateTime.UtcNow;
                                        view.PlayFX_IFP(unit.UnitType.RetrieveOnNewOrderFXFeedbackCommand_OrZero(), targetUnit.Position2D,
                                        new TVector2D(1.0, 0.0), 1, new TVector2D(1.0, 1.0), null, world, false, out mobileFX);
                                    }
                                }
                            }
                        }
                        sendAIRequest.SendAIRequest(commandInsidePair);
                        result = true;
                    }
                    return result;
                }
            }
            else
            {
                // Without a target, a selection of exactly one nexus sets that nexus's rally point
                // to the click position through a property command instead of moving. A nexus in a
                // larger selection takes the move branch like any other unit.
                if (unitList.Count == 1 && unitList[0].UnitType is global::UnitTemplate.UnitType.TUnitTemplateNexus)
                {
                    foreach (TUnit unit in unitList)
                    {
                        global::Common.CommandProtocol.TCommandSetPropertyVector2D command = new global::Common.CommandProtocol.TCommandSetPropertyVector2D();
                        command.UnitId = unit.Id;
                        command.TargetVector2D = targetPosition;
                        // The property slot is looked up per unit by THelperBuild rather than
                        // fixed here.
                        command.PropertyIndice = THelperBuild.GetRallyPointPropertyIndice(unit);
                        sendAIRequest.SendAIRequest(command);
                    }
                    return true;
                }
                else
                {
                    // noSkill turns false when any unit is running an OrderSkill order that cannot
                    // be interrupted. For example, with three units where one is casting such a
                    // skill, none of them moves. Units in other order types do not affect it.
                    bool noSkill = true;
                    foreach (TUnit unit in unitList)
                    {
                        if (unit.FirstOrder != null && unit.FirstOrder.OrderType == global::Common.TAIConst.OrderSkill)
                        {
                            noSkill &= unit.CurrentOrderCanBeInterrupted();
                        }
                    }
                    if (noSkill)
                    {
                        // As in the move order, the move feedback effect is passed only when
                        // isFeedback is set, else 0.
                        int idFX = Message.Ressource.TConst.GetSingleton().FX.FeedbackMove;
                        if (isFeedback == false)
                        {
                            idFX = 0;
                        }
                        return SendMoveOrderWithFormation_WithLock(sendAIRequest, orderGroup, unitList, targetPosition, formationType, Common.TAIConst.OrderMoveWithDestination, idFX, view);
                    }
                    else
                    {
                        // The order still counts as handled and returns true, although nothing was
                        // sent.
                        return true;
                    }
                }
            }
        }
    }
}
