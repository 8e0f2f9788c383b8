/*
 * An order carrying one integer value. The value is added to the logged creation command, saved
 * through its own save type, shown as the debug text and included in equality.
 */
namespace Common.Unit
{
    public class TOrderWithInt : TOrder
    {
        internal TOrderWithInt(TOrderType orderType)
            : base(orderType)
        {
        }

        private int m_IntValue;

        public int IntValue { get { return m_IntValue; } set { m_IntValue = value; } }

        protected override void FillCommandCreateOrder(Common.CommandProtocol.TCommandCreateOrder commandCreateOrder)
        {
            base.FillCommandCreateOrder(commandCreateOrder);
            commandCreateOrder.IntValue = IntValue;
        }

        internal override TSaveOrder Save()
        {
            TSaveOrderWithInt saveOrderWithInt = new TSaveOrderWithInt();
            saveOrderWithInt.Fill(this);
            return saveOrderWithInt;
        }

        public override string GetDebugString()
        {
            return m_IntValue.ToString();
        }

        /// <summary>
        /// Equal only when the type matches, the other order is also an integer order and both
        /// values are the same.
        /// </summary>
        internal override bool IsEqual(TOrder order)
        {
            return base.IsEqual(order) &&
                (order is TOrderWithInt) &&
                ((order as TOrderWithInt).IntValue == IntValue);
        }

    }
}
