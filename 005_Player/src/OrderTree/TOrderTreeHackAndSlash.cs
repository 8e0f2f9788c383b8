/*
 * Dispatches orders for the hack-and-slash control mode, through a private no-thinking-AI tree and
 * a left-hand tree. The cursor always comes from the no-thinking-AI tree. When the first unit is
 * an avatar, the formation is trapezoidal, and the click is on ground or on a unit whose type is
 * not usable, the order goes to the left-hand tree. Every other case goes to the no-thinking-AI
 * tree. TOrderTreeDefault asks this class for the cursor of a lone NoThinkingAI unit.
 */
#region Using


using ClientMisc = Client.Misc;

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
using Message.Ressource;
using static Message.Ressource.TImageConst;


#endregion

namespace Player.OrderTree
{
    public class TOrderTreeHackAndSlash : TOrderTreeLeef
    {
        private TOrderTreeAttack m_OrderTreeAttack;
        private TOrderTreeMove m_OrderTreeMove;
        private TOrderTreeHeal m_OrderTreeHeal;
        private TOrderTreeLeftHand m_OrderTreeLeftHand;
        private TOrderTreeNoThinkingAI m_OrderTreeNoThinkingAI;

        private TMouseCursorManagerDefault m_MouseCursorManagerDefault;

        public TOrderTreeHackAndSlash() : base(null, null)
        {
            m_OrderTreeAttack = new TOrderTreeAttack(null, null, false);
            m_OrderTreeMove = new TOrderTreeMove(null, null);
            m_OrderTreeHeal = new TOrderTreeHeal(null, null, false);
            m_OrderTreeLeftHand = new TOrderTreeLeftHand(null, null);
            m_OrderTreeNoThinkingAI = new TOrderTreeNoThinkingAI(null, null);
            
            m_MouseCursorManagerDefault = new TMouseCursorManagerDefault();
        }

        public override string Key => ClientMisc.TAbstractKeyboardManager.
            GetSingleton().Shortcuts.OrderAttack;

        /// <summary>
        /// Available to every unit, never executed directly, and shown with transparent images and
        /// no background.
        /// </summary>
        public override bool IsAvailableForUnit(CommonUnit.TUnit unit,
            MessageInterface.IRessourceLoader ressourceLoader)
        {
            return true;
        }
        public override bool IsDirectExecution(CommonUnit.TUnit unit,
            MessageInterface.IRessourceLoader ressourceLoader,
            out CommonUnit.TUnit target)
        {
            target = null;
            return false;
        }

        public override int GetMouseCursorIdVer(TKillableList<CommonUnit.TUnit> orderGroup,
            CommonUnit.TUnit targetUnit,
            CommonGeom.TVector2D targetPosition,
            MessageInterface.IRessourceLoader ressourceLoader,
            out int idFXVerOrZero)
        {
            // The cursor and the FX id come entirely from the no-thinking-AI tree, whatever the
            // group.
            return m_OrderTreeNoThinkingAI.GetMouseCursorIdVer(orderGroup, targetUnit, targetPosition, ressourceLoader,
                out idFXVerOrZero);
        }

        public override int IconIdImageVer(CommonGeneric.TList<CommonUnit.TUnit> unitList,
            MessageInterface.IRessourceLoader ressourceLoader,
            out int backgroundIcon,
            out int targetTypeIcon)
        {
            backgroundIcon = 0;
            targetTypeIcon = Transparent;

            return Transparent;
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
            // Needs a non-empty unitList, since the avatar check reads unitList[0]. Only the first
            // unit's type is tested, so a mixed selection whose first unit is an avatar counts as
            // an avatar group.
            bool IsAvatarTreated = false;

            // - Group un avatar - //
            if (unitList[0].UnitType.IsAvatar() &&
                (formationType == CommonHelper.EFormationType.Trapezoidal))
            {
                if ((targetUnit == null) || (!targetUnit.UnitType.IsUsable))
                {
                    IsAvatarTreated = m_OrderTreeLeftHand.SendOrder(sendAIRequest, orderGroup, unitList, targetUnit,
                        targetPosition, formationType, view, ressourceLoader, isFeedback);
                    // The avatar case counts as handled whatever the left-hand tree returned, so
                    // the no-thinking-AI tree is never also called for it.
                    IsAvatarTreated = true;
                }
            }

            // - Mercs, usage direct, etc - //
            if (!IsAvatarTreated)
            {
                // Its result is ignored; this method returns true in every case.
                m_OrderTreeNoThinkingAI.SendOrder(sendAIRequest, orderGroup, unitList, targetUnit, targetPosition,
                    formationType, view, ressourceLoader, isFeedback);
            }
            return true;
        }
    }
}
