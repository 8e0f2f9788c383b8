/*
 * Gives the hold-position button of the order tree. It runs straight away with no target, is
 * offered to movers, flyers and avatars whose current order can be interrupted, and for each
 * selected unit sends an order kill followed by a new hold-position order at the unit's current
 * position.
 */
using Client.Misc;
using Common;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Geom;
using Common.Generic;
using Common.Helper;
using Common.Interface;
using Common.Unit;
using Client.View;
using Message.Interface;
using Message.Ressource;
using Message.Unit;

namespace Player.OrderTree
{
    public class TOrderTreeStop : TOrderTreeLeef
    {
        #region Constructor
        public TOrderTreeStop(TInterfaceBuilder doc, TOrderTree parent)
            : base(doc, parent)
        { }
        #endregion

        #region basic Feature
        /// <summary>
        /// The key is read from the keyboard manager on each call, so a rebound shortcut shows up
        /// at once.
        /// </summary>
        public override string Key
        {
            get
            {
                return TAbstractKeyboardManager.GetSingleton().Shortcuts.OrderHoldPosition;
            }
        }

        /// <summary>
        /// Always direct: no target unit or position is picked, so target stays null.
        /// </summary>
        public override bool IsDirectExecution(TUnit unit, IRessourceLoader ressourceLoader, out TUnit target)
        {
            target = null;
            return true;
        }

        /// <summary>
        /// A transparent cursor with no FX, since no targeting step follows.
        /// </summary>
        public override int GetMouseCursorIdVer(TKillableList<TUnit> orderGroup, TUnit targetUnit, TVector2D targetPosition, IRessourceLoader ressourceLoader, out int idFXVerOrZero)
        {
            idFXVerOrZero = 0;
            return TImageConst.Transparent;
        }

        public override int IconIdImageVer(TList<TUnit> unitList, IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon)
        {
            backgroundIcon = 0;
            targetTypeIcon = TConst.GetSingleton().Image.OutGameGUI.SkillInstant;
            return TConst.GetSingleton().Image.InGameGUI.StopIcon;
        }

        public override bool IsAvailableForUnit(TUnit unit, IRessourceLoader ressourceLoader)
        {
            TUnitTemplateData data = UnitTemplateData(unit);
            // Only these three template data kinds qualify, and also only while the current order
            // can be interrupted.
            return (data is UnitTemplate.UnitType.TUnitTemplateDataMoverBase
                    || data is UnitTemplate.UnitType.TUnitTemplateDataFlyer
                    || data is UnitTemplate.UnitType.TUnitTemplateDataAvatar)
                && unit.CurrentOrderCanBeInterrupted();
        }

        protected override bool VirtualSendOrder(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, EFormationType formationType, TView view, IRessourceLoader ressourceLoader, bool isFeedback)
        {
            TCommandWithLocalVariable command = new TCommandWithLocalVariable();
            command.List = new TList<TCommandAtomic>();
            // Every unit in unitList gets the orders with no availability check here, so the
            // caller must pass only units that qualify.
            foreach (TUnit unit in unitList)
            {
                // The current order is killed before the new one is added, so hold position
                // replaces the order instead of queuing behind it.
                TCommandKillOrder killOrder = new TCommandKillOrder();
                killOrder.UnitId = unit.Id;
                command.List.Add(killOrder);

                TCommandCreateOrder order = new TCommandCreateOrder(unit.Id);
                order.OrderType = TAIConst.OrderHoldPosition;
                order.SetOtherUnitInOrderGroupOrNull(orderGroup);
                // The order is stamped with the unit's world game time and points at its own
                // position, so it holds where it stands.
                order.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                order.SetDestination(unit.Position2D);
                command.List.Add(order);
            }
            // One batched command for the whole selection. The method returns true even if
            // unitList was empty.
            sendAIRequest.SendAIRequest(command);
            return true;
        }
        #endregion
    }
}
