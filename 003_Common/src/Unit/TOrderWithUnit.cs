/*
 * An order aimed at another unit, which is held through a reference that reports the target's
 * death back to this order. The target's position is kept so that it stays known after the target
 * dies. The order type decides whether the order ends with its target, and whether an unstarted
 * master target is killed together with the order.
 */
namespace Common.Unit
{
    public class TOrderWithUnit : TOrder, IOnKillableElementKilled
    {
        private TKillableRefWithEvent<TUnit> m_UnitRef;
        private Geom.TVector2D m_UnitPositionIfKilled;

        public Geom.TVector2D UnitPositionIfKilled
        {
            get { return m_UnitPositionIfKilled;  }
            set { m_UnitPositionIfKilled = value; }
        }

        internal TOrderWithUnit(TOrderType orderType) : base(orderType) 
        {
            // The reference is created with this order as its listener, so the target's death
            // calls OnKillableElementKilled.
            m_UnitRef = new TKillableRefWithEvent<TUnit>(this);
        }

        /// <summary>
        /// Valid only while the reference returns a target.
        /// </summary>
        public override bool IsValid()
        {
            return (m_UnitRef.Get() != null);
        }

        protected override void OnKilled()
        {
            base.OnKilled();

            // OrderType is cast to TOrderTypeWithUnit, so this order must be built with that kind
            // of type; only a target that has not started and is on the master is killed.
            if ((OrderType as TOrderTypeWithUnit).KillUnitOnKillIfNotStarted)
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
            // UnitValue must be set before SetUnit logs the order, because the target's id is read
            // here.
            commandCreateOrder.UnitRefId = UnitValue.Id;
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
                    // The position is copied when the target is set, so UnitPositionIfKilled holds
                    // a value even before any death.
                    m_UnitPositionIfKilled = value.Position2D;
                }
            }
        }

        internal override TSaveOrder Save()
        {
            TSaveOrderWithUnit saveOrderWithUnit = new TSaveOrderWithUnit();
            saveOrderWithUnit.Fill(this);
            return saveOrderWithUnit;
        }

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // The position is updated before the Killed check, so it is recorded even for an order
            // that is already killed.
            m_UnitPositionIfKilled = (killable as TUnit).Position2D;
            if (Killed == false)
            {
                if ((OrderType as TOrderTypeWithUnit).KillOrderIfTargetUnitKilled)
                {
                    Kill();
                }
            }
        }

        public override string GetDebugString()
        {
            if (UnitValue != null)
            {
                return UnitValue.Log();
            }
            else
            {
                return "NULL";
            }
        }

        internal override bool IsEqual(TOrder order)
        {
            // Targets are compared by reference, so orders on two different unit objects are not
            // equal.
            return base.IsEqual(order) &&
                (order is TOrderWithUnit) &&
                ((order as TOrderWithUnit).UnitValue == UnitValue);
        }
    }
}
