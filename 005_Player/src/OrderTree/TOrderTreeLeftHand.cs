/*
 * Provides the order that activates the artifact an avatar holds in its left hand. Each query
 * finds the unit's left-hand artifact through its equipment, and units whose template is not
 * avatar data get none. The artifact's IsActivable result then decides availability, direct
 * execution and the cursor shown. Sending the order builds no AI commands here: it passes the
 * clicked unit and position to the first avatar's artifact, which runs its own client-side
 * activation.
 */
using Common.Geom;
using Common.Unit;
using Common.Avatar;
using Client.View;
using Common.CommandProtocol;
using Common.Unit;
using Common.Game;
using Common.Generic;
using Common.Helper;
using Common.World;
using Common.ODX;
using Common.Interface;
using Client.Misc;
using Message.Interface;

namespace Player.OrderTree
{
    public class TOrderTreeLeftHand : TOrderTreeLeef
    {
        public TOrderTreeLeftHand(TInterfaceBuilder doc, TOrderTree parent)
            : base(doc, parent)
        {
        }

        public override string Key
        {
            get
            {
                return TAbstractKeyboardManager.GetSingleton().Shortcuts.OrderLeftHand;
            }
        }

        /// <summary>
        /// Returns null for any unit whose template is not avatar data. Otherwise it returns
        /// whatever the equipment reports as the current left-hand artifact, which may itself be
        /// null when the hand is empty.
        /// </summary>
        TArtifact GetArtifactInLeftHand(TUnit unit, IRessourceLoader ressourceLoader)
        {
            Message.Unit.TUnitTemplateData template = this.UnitTemplateData(unit);
            if (template is global::UnitTemplate.UnitType.TUnitTemplateDataAvatar)
            {                
                TEquipment equipment = Common.Helper.THelperAvatar.GetEquipment(unit);
                TArtifact artifact = equipment.CurrentLeftHand(ressourceLoader);
                return artifact;
            }
            return null;
        }

        /// <summary>
        /// Direct execution is the artifact's own flag, read only when IsActivable returns true. An
        /// empty hand, a non-avatar or a non-activable artifact all give false. No target is
        /// chosen, so target is null on every path.
        /// </summary>
        public override bool IsDirectExecution(TUnit unit, IRessourceLoader ressourceLoader, out TUnit target)
        {
            TArtifact artifact = this.GetArtifactInLeftHand(unit, ressourceLoader);
            target = null;
            if (artifact != null)
            {
                bool isDirectExecution;
                bool isActivable;
                if (artifact.IsActivable(out isDirectExecution, out isActivable))
                {
                    return isDirectExecution;
                }
                else
                {
                    return false;
                }                    
            }
            return false;
        }

        /// <summary>
        /// Walks the group in order and returns the on-ground image of the first unit whose
        /// left-hand artifact is activable. For example, in a group of a soldier then two avatars,
        /// the soldier is skipped and the first avatar with an activable artifact decides. If no
        /// unit qualifies, the cursor is transparent and the effect id stays 0.
        /// </summary>
        public override int GetMouseCursorIdVer(TKillableList<TUnit> orderGroup, TUnit targetUnit, TVector2D targetPosition, IRessourceLoader ressourceLoader, out int idFXVerOrZero)
        {
            idFXVerOrZero = 0;
            foreach (var unit in orderGroup)
            {
                TArtifact artifact = this.GetArtifactInLeftHand(unit, ressourceLoader);
                if (artifact != null)
                {
                    bool isDirectExecution;
                    bool isActivable;
                    if (artifact.IsActivable(out isDirectExecution, out isActivable))
                    {
                        return artifact.IdImageVerOnGround;
                    }
                }
            }
            return Message.Ressource.TImageConst.Transparent;
        }

        public override bool IsSkillOrIsArtifact { get { return true; } }

        /// <summary>
        /// Repeats the lookup of GetArtifactInLeftHand inline. It is available only when the unit
        /// is an avatar, its left hand holds an artifact, that artifact is activable and the unit's
        /// current order can be interrupted. An avatar busy with an uninterruptible order therefore
        /// gets false.
        /// </summary>
        public override bool IsAvailableForUnit(TUnit unit, IRessourceLoader ressourceLoader)
        {
            Message.Unit.TUnitTemplateData template = this.UnitTemplateData(unit);
            if (template is global::UnitTemplate.UnitType.TUnitTemplateDataAvatar)
            {                
                TEquipment equipment = Common.Helper.THelperAvatar.GetEquipment(unit);
                TArtifact artifact = equipment.CurrentLeftHand(ressourceLoader);
                if (artifact != null)
                {
                    bool isDirectExecution;
                    bool isActivable;
                    if (artifact.IsActivable(out isDirectExecution, out isActivable))
                    {
                        return unit.CurrentOrderCanBeInterrupted();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the left-hand artifact of the first avatar in the list, skipping any non-avatar
        /// before it. The background is 0 and the target-type icon transparent in both branches,
        /// and a list without avatars yields a transparent icon.
        /// </summary>
        public override int IconIdImageVer(TList<TUnit> unitList, Message.Interface.IRessourceLoader ressourceLoader, out int backgroundIcon, out int targetTypeIcon)
        {
            TUnit unit = null;
            foreach (TUnit currentUnit in unitList)
            {
                if (currentUnit.UnitType.IsAvatar())
                {
                    unit = currentUnit;
                    break;
                }
            }
            if (unit != null)
            {
                TEquipment equipment = THelperAvatar.GetEquipment(unit);
                TArtifact artifact = equipment.CurrentLeftHand(ressourceLoader);
                backgroundIcon = 0;
                targetTypeIcon = Message.Ressource.TImageConst.Transparent;
                return artifact.IdImageVer;
            }
            else
            {
                backgroundIcon = 0;
                targetTypeIcon = Message.Ressource.TImageConst.Transparent;
                return Message.Ressource.TImageConst.Transparent;
            }
        }

        /// <summary>
        /// Only the first avatar in unitList acts, even when several are selected. The AI request
        /// sender, order group and formation are not used. The return value is whatever the
        /// artifact's client-side activation reports for the clicked unit and position.
        /// </summary>
        protected override bool VirtualSendOrder(ISendAIRequest sendAIRequest, TKillableList<TUnit> orderGroup, TList<TUnit> unitList, TUnit targetUnit, TVector2D targetPosition, EFormationType formationType, TView view, Message.Interface.IRessourceLoader ressourceLoader, bool isFeedback)
        {
            TUnit firstAvatarControllable = null;
            foreach (TUnit unit in unitList)
            {
                if (unit.UnitType.IsAvatar())
                {
                    firstAvatarControllable = unit;
                    break;
                }
            }
            {
                TEquipment equipment = THelperAvatar.GetEquipment(firstAvatarControllable);
                TArtifact artifact = equipment.CurrentLeftHand(ressourceLoader);
                return artifact.OnActivateOnClient(firstAvatarControllable, ressourceLoader, targetUnit, targetPosition);
            }
        }
    }
}
