/*
 * Represents an inner node of the order tree: it holds child order trees in the order they are
 * added and issues no order itself. Its availability is unconditional, its icons are transparent,
 * and the cursor over a target comes from a default cursor manager that each node owns.
 */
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
using Common.Interface;
using Message.Interface;

namespace Player.OrderTree
{
    public class TOrderTreeNode : TOrderTreeCommon
    {
        /// <summary>
        /// Child trees in insertion order. AddSubTree appends without checking for duplicates, and
        /// SubTreeList returns this same list object.
        /// </summary>
        TList<TOrderTree> m_SubTreeList;
        private TMouseCursorManagerDefault m_MouseCursorManagerDefault;
        public TOrderTreeNode(TInterfaceBuilder doc, TOrderTree parent)
            : base(doc, parent)
        {
            m_SubTreeList = new TList<TOrderTree>();
            m_MouseCursorManagerDefault = new TMouseCursorManagerDefault();
        }

        public override bool IsLeef
        {
            get
            {
                return false;
            }
        }

        public override string Key 
        {
            get
            {
                return Client.Misc.TAbstractKeyboardManager.GetSingleton().Shortcuts.OrderAttack;
            }
        }

        /// <summary>
        /// A node is never executed directly and names no target.
        /// </summary>
        public override bool IsDirectExecution(TUnit unit, IRessourceLoader ressourceLoader, out TUnit target)
        {
            target = null;
            return false;
        }

        /// <summary>
        /// Delegates the cursor to the default manager with the group and hovered unit; the target
        /// position is ignored and the effect id is 0.
        /// </summary>
        public override int GetMouseCursorIdVer(TKillableList<TUnit> orderGroup, TUnit targetUnit, TVector2D targetPosition, IRessourceLoader ressourceLoader, out int idFXVerOrZero)
        {
            idFXVerOrZero = 0;
            return m_MouseCursorManagerDefault.GetImageIdVer(orderGroup, targetUnit);
        }

        public override int IconIdImageVer(TList<TUnit> unitList, IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon)
        {
            backgroundIcon = 0;
            targetTypeIcon = Message.Ressource.TImageConst.Transparent;
            return Message.Ressource.TImageConst.Transparent;
        }

        public void AddSubTree(TOrderTree orderTree)
        {
            m_SubTreeList.Add(orderTree);
        }

        public override TList<TOrderTree> SubTreeList
        {
            get
            {
                return m_SubTreeList;
            }
        }

        public override bool IsAvailableForUnit(TUnit unit, IRessourceLoader ressourceLoader)
        {
            return true;
        }

        /// <summary>
        /// Returns false without sending anything, so an order sent through a node reports nothing
        /// sent; the leaf classes override this to send commands.
        /// </summary>
        protected override bool VirtualSendOrder(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, EFormationType formationType,
            TView view, Message.Interface.IRessourceLoader ressourceLoader, bool isFeedback)
        {
            return false;
        }
    }
}
