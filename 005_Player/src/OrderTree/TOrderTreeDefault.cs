/*
 * Routes a default order to private attack, heal, move and use order trees, according to each
 * unit's template type and the target. With a unit target, the split depends on whether the
 * target's type is usable. For a usable target, movers are sent to it and avatars use it. For any
 * other target, attackers attack, same-team healers heal and plain movers move. Without a target,
 * moving unit types go to the move tree. A lone NoThinkingAI unit takes its cursor from the
 * hack-and-slash tree passed to the constructor.
 */
#region Using


using ClientMisc = Client.Misc;

using ClientView = Client.View;

using Common;

using CommonGeom = Common.Geom;

using CommonGeneric = Common.Generic;

using CommonHelper = Common.Helper;

using CommonInterface = Common.Interface;


using CommonUnit = Common.Unit;

using CommonWorld = Common.World;

using MessageInterface = Message.Interface;

using MessageRessource = Message.Ressource;

using MessageUnit = Message.Unit;

using Client.View;
using Common.World;


#endregion

namespace Player.OrderTree
{
    public class TOrderTreeDefault: TOrderTreeLeef
    {
        /// <summary>
        /// Used only for the cursor of a single NoThinkingAI unit, so it must be set whenever such
        /// a group can be hovered.
        /// </summary>
        private readonly TOrderTreeHackAndSlash OrderTreeHackAndSlash;

        private TOrderTreeAttack m_OrderTreeAttack;
        private TOrderTreeUse m_OrderTreeUse;
        private TOrderTreeMove m_OrderTreeMove;
        private TOrderTreeHeal m_OrderTreeHeal;

        private TMouseCursorManagerDefault m_MouseCursorManagerDefault;

        /// <summary>
        /// The sub-trees have no interface builder or parent. Attack is built with canShootFriend
        /// false and heal with canHealEnemy false, so both keep their own people checks.
        /// </summary>
        public TOrderTreeDefault(TOrderTreeHackAndSlash orderTreeHackAndSlash) : base(null, null)
        {
            OrderTreeHackAndSlash = orderTreeHackAndSlash;
            m_OrderTreeAttack = new TOrderTreeAttack(null, null, false);
            m_OrderTreeUse = new TOrderTreeUse(null, null);
            m_OrderTreeMove = new TOrderTreeMove(null, null);
            m_OrderTreeHeal = new TOrderTreeHeal(null, null, false);
            m_MouseCursorManagerDefault = new TMouseCursorManagerDefault();
        }

        public override string Key => ClientMisc.TAbstractKeyboardManager.
            GetSingleton().Shortcuts.OrderAttack;

        /// <summary>
        /// Every unit is accepted here; the split by type happens in VirtualSendOrder, where
        /// unlisted types get no order.
        /// </summary>
        public override bool IsAvailableForUnit(CommonUnit.TUnit unit,
            MessageInterface.IRessourceLoader ressourceLoader)
        {
            return true;
        }
        /// <summary>
        /// The default order never runs immediately: it returns false with no target.
        /// </summary>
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
            // Only a group of exactly one NoThinkingAI unit takes the hack-and-slash cursor and FX
            // id. Any other group uses the default cursor manager with no FX id. The Count check
            // also guards the orderGroup[0] read.
            if ((orderGroup.Count == 1) && orderGroup[0].NoThinkingAI)
                return OrderTreeHackAndSlash.GetMouseCursorIdVer(orderGroup, targetUnit, targetPosition,
                    ressourceLoader, out idFXVerOrZero);

            idFXVerOrZero = 0;
            return m_MouseCursorManagerDefault.GetImageIdVer(orderGroup, targetUnit);
        }

        /// <summary>
        /// The default order shows no icon: both images are transparent and there is no background.
        /// </summary>
        public override int IconIdImageVer(CommonGeneric.TList<CommonUnit.TUnit> unitList,
            MessageInterface.IRessourceLoader ressourceLoader,
            out int backgroundIcon, out int targetTypeIcon)
        {
            backgroundIcon = 0;
            targetTypeIcon = MessageRessource.TImageConst.Transparent;

            return MessageRessource.TImageConst.Transparent;
        }

        /// <summary>
        /// Always returns true; the results of the sub-trees' SendOrder calls are not used.
        /// </summary>
        protected override bool VirtualSendOrder(CommonUnit.ISendAIRequest sendAIRequest
            , TKillableList<CommonUnit.TUnit> orderGroup
            , CommonGeneric.TList<CommonUnit.TUnit> unitList
            , CommonUnit.TUnit targetUnit
            , CommonGeom.TVector2D targetPosition, CommonHelper.EFormationType formationType
            , ClientView.TView view
            , MessageInterface.IRessourceLoader ressourceLoader
            , bool isFeedback)
        {
            if (targetUnit != null)
            {
                CommonGeneric.TList<CommonUnit.TUnit> unitListHealer = new CommonGeneric.TList<CommonUnit.TUnit>();
                CommonGeneric.TList<CommonUnit.TUnit> unitListAttacker = new CommonGeneric.TList<CommonUnit.TUnit>();
                CommonGeneric.TList<CommonUnit.TUnit> unitListOtherMove = new CommonGeneric.TList<CommonUnit.TUnit>();
                CommonGeneric.TList<CommonUnit.TUnit> unitListAvatar = new CommonGeneric.TList<CommonUnit.TUnit>();
                // For a usable target, nobody attacks it. Healers, shooters, kamikazes, plain
                // movers and flyers go to the move tree together with the target unit, avatars go
                // to the use tree, and turrets and totems get nothing.
                if (targetUnit.UnitType.IsUsable)
                {
                    // Construction des listes d'unité
                    foreach (CommonUnit.TUnit unit in unitList)
                    {
                        MessageUnit.TUnitTemplateData unitTemplateData = UnitTemplateData(unit);

                        if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverHealer) unitListOtherMove.Add(unit);
                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverShooter) unitListOtherMove.Add(unit);
                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverKamikaze) unitListOtherMove.Add(unit);

                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataAvatar) unitListAvatar.Add(unit);

                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMover) unitListOtherMove.Add(unit);
                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataFlyer) unitListOtherMove.Add(unit);

                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataBuildingTurret) { }
                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataTotem) { }
                    }
                }
                else
                {
                    // Construction des listes d'unité
                    foreach (CommonUnit.TUnit unit in unitList)
                    {
                        MessageUnit.TUnitTemplateData unitTemplateData = UnitTemplateData(unit);

                        // For a target that is not usable, a healer joins the heal list only if
                        // its People is on the target's team; otherwise it gets no order at all,
                        // not even a move. Shooters, kamikazes, avatars and turrets attack, plain
                        // movers and flyers move, and totems get nothing.
                        if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverHealer) { if (unit.People.IsTeamWith(targetUnit.People)) unitListHealer.Add(unit); }
                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverShooter) unitListAttacker.Add(unit);
                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverKamikaze) unitListAttacker.Add(unit);

                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataAvatar) unitListAttacker.Add(unit);

                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMover) unitListOtherMove.Add(unit);
                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataFlyer) unitListOtherMove.Add(unit);

                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataBuildingTurret) unitListAttacker.Add(unit);
                        else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataTotem) { }
                    }
                }

                // Envoi des ordres
                if (unitListHealer.Count > 0) m_OrderTreeHeal.SendOrder(sendAIRequest, orderGroup, unitListHealer, targetUnit, targetPosition, formationType, view, ressourceLoader, isFeedback);
                // The sub-trees are called in the fixed order heal, attack, move, use, each only
                // when its list is non-empty. Example: an off-team healer, two shooters and a
                // flyer clicking a non-usable unit yield one attack call for the two shooters and
                // one move call for the flyer.
                if (unitListAttacker.Count > 0) m_OrderTreeAttack.SendOrder(sendAIRequest, orderGroup, unitListAttacker, targetUnit, targetPosition, formationType, view, ressourceLoader, isFeedback);
                if (unitListOtherMove.Count > 0) m_OrderTreeMove.SendOrder(sendAIRequest, orderGroup, unitListOtherMove, targetUnit, targetPosition, formationType, view, ressourceLoader, isFeedback);
                if (unitListAvatar.Count > 0) m_OrderTreeUse.SendOrder(sendAIRequest, orderGroup, unitListAvatar, targetUnit, targetPosition, formationType, view, ressourceLoader, isFeedback);
            }
            else
            {
                // With no target, avatars, mover-base units and flyers are gathered for one
                // formation move to targetPosition, passing no target unit.
                CommonGeneric.TList<CommonUnit.TUnit> unitListOtherMove = new CommonGeneric.TList<CommonUnit.TUnit>();
                CommonGeneric.TList<CommonUnit.TUnit> unitListNexus = new CommonGeneric.TList<CommonUnit.TUnit>();

                // Construction des listes d'unité
                foreach (CommonUnit.TUnit unit in unitList)
                {
                    MessageUnit.TUnitTemplateData unitTemplateData = UnitTemplateData(unit);

                    if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataAvatar) { unitListOtherMove.Add(unit); }
                    else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataMoverBase) unitListOtherMove.Add(unit);
                    else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataFlyer) unitListOtherMove.Add(unit);

                    else if (unitTemplateData is UnitTemplate.UnitType.TUnitTemplateDataNexus) { unitListNexus.Add(unit); }
                }

                // Envoi des ordres
                m_OrderTreeMove.SendOrder(sendAIRequest, orderGroup, unitListOtherMove, null, targetPosition , formationType, view, ressourceLoader, isFeedback);
            }

            return true;
        }
    }
}
