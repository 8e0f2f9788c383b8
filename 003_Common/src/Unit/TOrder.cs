/*
 * Base order given to a unit: it holds the order type, the unit, an id, the time the order was
 * received and the other units that got the same order. SetUnit binds the order to its unit, fixes
 * the id and time, and logs a creation command. Killing the order logs a kill command while the
 * unit lives. Subclasses add a value, extend the logged command through FillCommandCreateOrder,
 * return their own save object from Save and refine IsEqual.
 */
namespace Common.Unit
{
    public class TOrder : TKillable
    {
        public int Id { get { return m_Id; } }
        public TOrderType OrderType { get { return m_OrderType; } }
        public TUnit Unit { get { return m_Unit; } }
        public TKillableList<TUnit> OtherUnitInOrderGroupOrNull { get { return m_OtherUnitInOrderGroupOrNull; } }
        public double ReceivedTime { get { return m_ReceivedTime; } }

        private int m_Id;
        private Unit.TOrderType m_OrderType;
        private Unit.TUnit m_Unit;
        private TKillableList<TUnit> m_OtherUnitInOrderGroupOrNull; // the other ordered units that should execute the same order
        private double m_ReceivedTime;

        /// <summary>
        /// A new order has no unit, id or received time until SetUnit runs.
        /// </summary>
        internal TOrder(TOrderType orderType)
        {
            m_OrderType = orderType;
        }

        public virtual bool IsValid() { return true; }

        internal virtual TSaveOrder Save()
        {
            TSaveOrder saveOrder = new TSaveOrder();
            saveOrder.Fill(this);
            return saveOrder;
        }

        internal void SetUnit(TUnit unit, int orderId, TKillableList<TUnit> orderGroupOrNull, double receivedTimeOrLessThanZero)
        {
            m_Unit = unit;
            // A negative time means now, so the scheduler's current game time is stored; a time of
            // 0 or more is kept as given.
            if (receivedTimeOrLessThanZero < 0)
            {
                m_ReceivedTime = unit.World.Scheduler.GameTimeInSeconds;
            }
            else
            {
                m_ReceivedTime = receivedTimeOrLessThanZero;
            }
            // Id 0 asks the world for a fresh id; any other id is reused and passed to
            // IncreaseOrderId_IFN.
            if (orderId == 0)
            {
                m_Id = unit.World.GetNewOrderId();
            }
            else
            {
                m_Id = orderId;
                unit.World.IncreaseOrderId_IFN(m_Id);
            }

            // The group is copied into a separate list and this unit is removed from it, so the
            // order lists only the other units; a null or empty group leaves the field null.
            if (orderGroupOrNull != null && orderGroupOrNull.Count > 0)
            {
                m_OtherUnitInOrderGroupOrNull = new TKillableList<TUnit>();
                m_OtherUnitInOrderGroupOrNull.AddRange(orderGroupOrNull);
                m_OtherUnitInOrderGroupOrNull.Remove(m_Unit);
            }


            // The creation command is logged last, after the id, time and group are set, because
            // FillCommandCreateOrder reads them.
            if (m_Unit.World.PrepareLog)
            {
                Common.CommandProtocol.TCommandCreateOrder commandCreateOrder = new Common.CommandProtocol.TCommandCreateOrder();
                this.FillCommandCreateOrder(commandCreateOrder);
                m_Unit.World.ActionLog.AddCommand(commandCreateOrder);
            }
        }

        protected virtual void FillCommandCreateOrder(Common.CommandProtocol.TCommandCreateOrder commandCreateOrder)
        {
            commandCreateOrder.UnitId = m_Unit.Id;
            commandCreateOrder.OrderId = m_Id;
            commandCreateOrder.OrderType = m_OrderType;
            commandCreateOrder.SetOtherUnitInOrderGroupOrNull(OtherUnitInOrderGroupOrNull);
            commandCreateOrder.ReceivedTime = m_ReceivedTime;
        }

        protected override void OnKilled()
        {
            base.OnKilled();

            // m_Unit is null if the order is killed before SetUnit; no kill is logged then, nor
            // when the unit is already dead.
            if (m_Unit != null &&
                m_Unit.Killed == false && 
                m_Unit.World.PrepareLog)
            {
                Common.CommandProtocol.TCommandKillOrder commandKillOrder = new Common.CommandProtocol.TCommandKillOrder();
                commandKillOrder.UnitId = m_Unit.Id;
                commandKillOrder.OrderId = m_Id;
                m_Unit.World.ActionLog.AddCommand(commandKillOrder);
            }

        }

        public virtual string GetDebugString()
        {
            return "";
        }
        
        /// <summary>
        /// Priority comes entirely from the order type.
        /// </summary>
        internal bool IsPrioritary()
        {
            return m_OrderType.IsPrioritary();
        }

        /// <summary>
        /// Comparison is by order type alone, so orders of one type on different units compare
        /// equal; subclasses call this and add their own value checks.
        /// </summary>
        internal virtual bool IsEqual(TOrder order)
        {
            // no m_Id, no m_Unit
            return order.OrderType == OrderType;
            // no m_OtherUnitInOrderGroupOrNull, no m_ReceivedTime
        }
    }
}
