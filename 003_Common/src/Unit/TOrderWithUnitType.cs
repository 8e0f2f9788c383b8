/*
 * An order carrying a unit type. The type is added to the creation command, saved through its own
 * save type, named in the debug text by ODXName and compared by reference in IsEqual.
 */
namespace Common.Unit
{
    public class TOrderWithUnitType : TOrder
    {
        internal TOrderWithUnitType(TOrderType orderType) : base(orderType)
        {
        }

        public TUnitType UnitType { get; set; }

        protected override void FillCommandCreateOrder(Common.CommandProtocol.TCommandCreateOrder commandCreateOrder)
        {
            base.FillCommandCreateOrder(commandCreateOrder);
            commandCreateOrder.UnitType = UnitType;
        }

        internal override TSaveOrder Save()
        {
            TSaveOrderWithUnitType saveOrder=new TSaveOrderWithUnitType();
            saveOrder.Fill(this);
            return saveOrder;
        }

        public override string GetDebugString()
        {
            // The debug text falls back to "NULL" when no unit type was set.
            if (UnitType != null)
            {
                return UnitType.ODXName();
            }
            return "NULL";
        }

        internal override bool IsEqual(TOrder order)
        {
            return base.IsEqual(order) && 
                (order is TOrderWithUnitType) &&
                ((order as TOrderWithUnitType).UnitType == UnitType);
        }
    }
}
