/*
 * Replaces the orders of a set of units with one new order built from a configured descriptor, all
 * in a single atomic step. Subclasses choose the target units through GetUnitList, which is called
 * once per execution, while validation here checks only the descriptor. A log sink can be attached
 * beforehand with SetLogScript and gets one message per unit that receives or is refused the
 * order.
 */
using System;
using System.Linq;
using Common.CommandBase;
using Common.ODX;
using Common.World;
using Common.CommandScript;
using Common.Unit;
using Common.Interface;
using UnitTemplate.Common;

namespace UnitTemplate.CommandScript
{
    public abstract class TAbstractCommandGiveOrderToUnit : TCommandAtomic, IScriptCommand
    {
        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Order to send to units.")]
        public TOrderDescriptor Order;

        /// <summary>
        /// Null until SetLogScript supplies a log; every logging call below checks it first.
        /// </summary>
        private ILog m_LogScriptOrNull;

        protected abstract TKillableList<TUnit> GetUnitList(IContextGetter contextGetter);

        public TAbstractCommandGiveOrderToUnit()
            : base()
        {
        }

        public void SetLogScript(ILog logScriptOrNull)
        {
            m_LogScriptOrNull = logScriptOrNull;
        }

        public virtual bool IsValid(TWorld world, out string error)
        {
            error = null;

            if (Order != null)
                return Order.IsValid(world, out error);

            error = "Order must be defined."; 
            return false;
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            base.ExecuteAtomic(contextGetter);

            TKillableList<TUnit> unitList = GetUnitList(contextGetter);
            foreach (TUnit unit in unitList)
            {
                // The order is built for this particular unit before that unit's current orders
                // are cleared.
                TOrder newOrder = Order.CreateOrder(unit);

                // Current orders are killed whatever happens next, so a unit whose new order is
                // null or of a type it does not allow ends up with no orders at all.
                if (unit.OrderListOrNull != null)
                    unit.OrderListOrNull.KillAllElements();

                if (newOrder != null)
                {
                    // Only order types listed by the unit's type are added; any other type is just
                    // logged as a warning.
                    if (unit.UnitType.AllowedOrderTypeList().Contains(newOrder.OrderType))
                    {
                        if (newOrder != null)
                            unit.AddOrder(newOrder, 0, unitList, -1);

                        if (m_LogScriptOrNull != null)
                            m_LogScriptOrNull.Log(1, delegate() { return "Order " + newOrder.OrderType.ODXName() + " " + newOrder.GetDebugString() + " sent to " + unit.Log(); });
                    }
                    else
                    {
                        if (m_LogScriptOrNull != null)
                            m_LogScriptOrNull.Log(1, delegate() { return "WARNING: Order " + newOrder.OrderType.ODXName() + " " + newOrder.GetDebugString() + " not sent to " + unit.Log(); });
                    }
                }
            }
        }
    }
}
