/*
 * Maps an order to the id of an in-game GUI icon read from the resource constants singleton. Move
 * orders map to the move icon. Attack-type orders, artifact use and skills map to the attack icon.
 * Heal maps to the heal icon, follow to the rally-point icon, and hold or guard to the stop icon.
 */
using Common;

namespace Player.Helper
{
    public class THelperOrder : TSuper
    {
        /// <summary>
        /// The order must not be null, because OrderType is read before any check. The checks run
        /// in a fixed order and the first match returns.
        /// </summary>
        public static int GetIcon(Common.Unit.TOrder order)
        {
            if (order.OrderType == TAIConst.OrderMoveWithDestination) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.MoveIcon; }
            if (order.OrderType == TAIConst.OrderMoveAndAttackWithDestination) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.AttackIcon; }
            if (order.OrderType == TAIConst.OrderMoveWithUnit) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.MoveIcon; }
            if (order.OrderType == TAIConst.OrderAttackUnit) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.AttackIcon; }
            if (order.OrderType == TAIConst.OrderAttackUnitOnce) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.AttackIcon; }
            if (order.OrderType == TAIConst.OrderHealUnit) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.HealIcon; }
            if (order.OrderType == TAIConst.OrderFollowUnit) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.RallyPointIcon; }
            if (order.OrderType == TAIConst.OrderHoldPosition) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.StopIcon; }
            if (order.OrderType == TAIConst.OrderGuardPosition) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.StopIcon; }
            if (order.OrderType == TAIConst.OrderAttackPosition) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.AttackIcon; }
            if (order.OrderType == TAIConst.OrderUseArtifactOnUnit) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.AttackIcon; }
            if (order.OrderType == TAIConst.OrderSkill) { return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.AttackIcon; }
            // Any order type not listed above falls back to the move icon, the same icon used for
            // the move orders.
            return Message.Ressource.TConst.GetSingleton().Image.InGameGUI.MoveIcon;
        }
    }
}
