/*
 * Gives the suicide button of the order tree, offered only to kamikaze movers whose current order
 * can be interrupted. It runs straight away with no target, and for each selected unit kills the
 * current order and sends an attack-position order aimed at the unit's own position.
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
    public class TOrderTreeSuicide : TOrderTreeLeef
    {
        #region Constructor
        public TOrderTreeSuicide(TInterfaceBuilder doc, TOrderTree parent)
            : base(doc, parent)
        { }
        #endregion

        #region basic Feature
        /// <summary>
        /// Read from the keyboard manager on each call, so rebinding the suicide shortcut takes
        /// effect at once.
        /// </summary>
        public override string Key
        {
            get
            {
                return TAbstractKeyboardManager.GetSingleton().Shortcuts.OrderSuicide;
            }
        }

        /// <summary>
        /// Always direct: no targeting step, and target stays null.
        /// </summary>
        public override bool IsDirectExecution(TUnit unit, IRessourceLoader ressourceLoader, out TUnit target)
        {
            target = null;
            return true;
        }

        /// <summary>
        /// No targeting happens, so the cursor is transparent and has no FX.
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
            return TConst.GetSingleton().Image.InGameGUI.SuicideIcon;
        }

        public override bool IsAvailableForUnit(TUnit unit, IRessourceLoader ressourceLoader)
        {
            TUnitTemplateData data = UnitTemplateData(unit);
            // Only kamikaze template data qualifies, and only if the current order can be
            // interrupted.
            return (data is UnitTemplate.UnitType.TUnitTemplateDataMoverKamikaze)
                && unit.CurrentOrderCanBeInterrupted();
        }

        protected override bool VirtualSendOrder(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, EFormationType formationType, TView view, IRessourceLoader ressourceLoader, bool isFeedback)
        {
            TCommandWithLocalVariable command = new TCommandWithLocalVariable();
            command.List = new TList<TCommandAtomic>();
            // No per-unit availability check is made here, so every unit in unitList gets the
            // orders.
            foreach (TUnit unit in unitList)
            {
                // The kill comes first so the new order replaces the current one.
                TCommandKillOrder killOrder = new TCommandKillOrder();
                killOrder.UnitId = unit.Id;
                command.List.Add(killOrder);

                TCommandCreateOrder order = new TCommandCreateOrder(unit.Id);
                // An attack-position order whose destination is the unit's own position, stamped
                // with the world's game time.
                order.OrderType = TAIConst.OrderAttackPosition;
                order.SetOtherUnitInOrderGroupOrNull(orderGroup);
                order.ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
                order.SetDestination(unit.Position2D);
                command.List.Add(order);
            }
            // Sent as one batch. The method always returns true.
            sendAIRequest.SendAIRequest(command);
            return true;
        }
        #endregion
    }
}
