/*
 * Implements the plain move order: every selected unit is sent toward a destination in formation
 * through the shared base helper, with the move-with-destination order type. The cursor and icon
 * are fixed images that do not depend on the selection or the target.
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
    public class TOrderTreeMove : TOrderTreeLeefMoveBase
    {
        public TOrderTreeMove(TInterfaceBuilder doc, TOrderTree parent)
            : base(doc, parent)
        {
        }

        public override string Key
        {
            get
            {
                return Client.Misc.TAbstractKeyboardManager.GetSingleton().Shortcuts.OrderMove;
            }
        }

        /// <summary>
        /// Returns the move cursor whatever the group or target, with no effect id.
        /// </summary>
        public override int GetMouseCursorIdVer(TKillableList<TUnit> orderGroup, TUnit targetUnit, TVector2D targetPosition, IRessourceLoader ressourceLoader, out int idFXVerOrZero)
        {
            idFXVerOrZero = 0;
            return Message.Ressource.TConst.GetSingleton().Image.Mouse.CursorMove;
        }

        public override int IconIdImageVer(TList<TUnit> unitList, Message.Interface.IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon)
        {
            backgroundIcon = 0;
            targetTypeIcon = Message.Ressource.TConst.GetSingleton().Image.OutGameGUI.SkillWithTarget;
            return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.MoveIcon;
        }

        /// <summary>
        /// The feedback effect is FeedbackMove only when isFeedback is set, otherwise 0. A clicked
        /// unit is not followed: its position at the moment of the click becomes the destination.
        /// Clicking a unit that is walking away therefore moves the group to where it stood.
        /// </summary>
        protected override bool VirtualSendOrder(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, EFormationType formationType,
            TView view, Message.Interface.IRessourceLoader ressourceLoader, bool isFeedback)
        {
            int idFX = Message.Ressource.TConst.GetSingleton().FX.FeedbackMove;
            if (isFeedback == false)
            {
                idFX = 0;
            }
            if (targetUnit != null)
            {
                return SendMoveOrderWithFormation_WithLock(sendAIRequest, orderGroup, unitList, targetUnit.Position2D, formationType, Common.TAIConst.OrderMoveWithDestination, idFX, view);
            }
            else
            {
                return SendMoveOrderWithFormation_WithLock(sendAIRequest, orderGroup, unitList, targetPosition, formationType, Common.TAIConst.OrderMoveWithDestination, idFX, view);
            }
        }
    }
}
