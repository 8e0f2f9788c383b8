/*
 * An order that combines a target unit with an integer value, following the same rules as the
 * unit-only order. The target is watched through a reference that reports its death, and its last
 * position is kept. The order type decides whether the order dies with its target, and whether an
 * unstarted master target is killed with the order. The integer is logged, saved, shown in the
 * debug text and compared together with the target.
 */
namespace Common.Unit
{
    public class TOrderWithUnitAndInt : TOrder, IOnKillableElementKilled
    {
        private TKillableRefWithEvent<TUnit> m_UnitRef;
        private Geom.TVector2D m_UnitPositionIfKilled;
        private int m_Int;

        public Geom.TVector2D UnitPositionIfKilled
        {
            get { return m_UnitPositionIfKilled;  }
            set { m_UnitPositionIfKilled = value; }
        }

        internal TOrderWithUnitAndInt(TOrderType orderType) : base(orderType) 
        {
            m_UnitRef = new TKillableRefWithEvent<TUnit>(this);
            // The integer starts at 0 until IntValue is set.
            m_Int = 0;
        }

        public override bool IsValid()
        {
            return (m_UnitRef.Get() != null);
        }

        protected override void OnKilled()
        {
            base.OnKilled();

            // OrderType is cast to TOrderTypeWithUnitAndInt; only a target that has not started
            // and is on the master is killed.
            if ((OrderType as TOrderTypeWithUnitAndInt).KillUnitOnKillIfNotStarted)
            {
                if (UnitValue != null && 
                    UnitValue.Started == false && 
                    UnitValue.IsMaster)
                {
                    UnitValue.Kill();
                }
            }
        }

        protected override void FillCommandCreateOrder(Common.CommandProtocol.TCommandCreateOrder commandCreateOrder)
        {
            base.FillCommandCreateOrder(commandCreateOrder);
            // Both the target id and the integer go into the creation command, so the target must
            // be set before SetUnit.
            commandCreateOrder.UnitRefId = UnitValue.Id;
            commandCreateOrder.IntValue = IntValue;
        }

        public TUnit UnitValue
        {
            get
            {
                return m_UnitRef.Get();
            }
            set
            {
                m_UnitRef.Set(value);
                if (value != null)
                {
                    // Copying the position on assignment gives UnitPositionIfKilled a value before
                    // the target dies.
                    m_UnitPositionIfKilled = value.Position2D;
                }
            }
        }

        public int IntValue { get { return m_Int; } set { m_Int = value; } }

        internal override TSaveOrder Save()
        {
            TSaveOrderWithUnitAndInt saveOrderWithUnitAndInt = new TSaveOrderWithUnitAndInt();
            saveOrderWithUnitAndInt.Fill(this);
            return saveOrderWithUnitAndInt;
        }

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // Only the target reference reports to this order, so the killed element is the
            // target; its final position is stored before deciding whether the order ends.
            m_UnitPositionIfKilled = (killable as TUnit).Position2D;
            if (Killed == false)
            {
                if ((OrderType as TOrderTypeWithUnitAndInt).KillOrderIfTargetUnitKilled)
                {
                    Kill();
                }
            }
        }

        public override string GetDebugString()
        {
            if (UnitValue != null)
            {
                // The integer comes first: value 4 with a target prints "4 " followed by the
                // unit's log text, and without a target prints "4 NULL".
                return m_Int + " " + UnitValue.Log();
            }
            else
            {
                return m_Int + " NULL";
            }
        }
        internal override bool IsEqual(TOrder order)
        {
            // All three must match: the order type, the same target object and the same integer.
            return base.IsEqual(order) &&
                (order is TOrderWithUnitAndInt) &&
                ((order as TOrderWithUnitAndInt).UnitValue == UnitValue) &&
                ((order as TOrderWithUnitAndInt).IntValue == IntValue);
        }

    }
}
