/*
 * Two order kinds that carry extra payload. TOrderWithDestination adds a target point.
 * TOrderWithAll adds an int, a destination, a fallback position and a target unit held through a
 * killable reference that reports back when the unit dies. Both extend the base order's saving,
 * create-command filling and equality by calling the base first and then adding their own fields.
 * TOrderWithAll reacts to kills in both directions: its own death can kill a not-yet-started
 * master unit, and the unit's death can kill the order, depending on flags on TOrderTypeWithAll.
 */
using System.Runtime;
using Common.Geom;
using Common.Generic;
using Common.ODX;
using Common.Interface;
using Common.CommandProtocol;
using Common.Localization;

namespace Common.Unit
{
    public class TOrderWithDestination : TOrder
    {
        private TVector2D m_Destination;

        public TVector2D Destination
        {
            get
            {
                return m_Destination;
            }
            set
            {
                m_Destination = value;
            }
        }

        public TOrderWithDestination(TOrderType orderType)
            : base(orderType)
        {

        }

        // Save - Begin
        internal override TSaveOrder Save()
        {
            // Fill copies the order's state into a new save object, which is returned without the
            // order keeping it.
            TSaveOrderWithDestination saveOrderWithDestination = new TSaveOrderWithDestination();
            saveOrderWithDestination.Fill(this);
            return saveOrderWithDestination;
        }

        protected override void FillCommandCreateOrder(TCommandCreateOrder commandCreateOrder)
        {
            base.FillCommandCreateOrder(commandCreateOrder);
            commandCreateOrder.SetDestination(Destination);
        }
        // Save - End

        public override string GetDebugString()
        {
            return Destination.ToDisplayableString();
        }

        internal override bool IsEqual(TOrder order)
        {
            // Both the shared order fields and the destination must match. Any order that is not a
            // TOrderWithDestination, including a TOrderWithAll, compares unequal.
            if (base.IsEqual(order) && order is TOrderWithDestination)
            {
                return (order as TOrderWithDestination).Destination.IsEqual(Destination);
            }
            return false;
        }
    }

    public class TOrderWithAll : TOrder, IOnKillableElementKilled
    {
        /// <summary>
        /// Created lazily by the UnitValue setter on the first non-null unit, with this order as
        /// the listener. Null therefore means no unit was ever assigned.
        /// </summary>
        private TKillableRefWithEvent<TUnit> m_UnitRef;
        /// <summary>
        /// Last known position of the target unit, kept so that it remains usable after the unit is
        /// killed.
        /// </summary>
        private TVector2D m_UnitPositionIfKilled;
        private int m_Int;
        private TVector2D m_Destination;

        public TVector2D UnitPositionIfKilled
        {
            get
            {
                return m_UnitPositionIfKilled;
            }
            set
            {
                m_UnitPositionIfKilled = value;
            }
        }

        public TVector2D Destination
        {
            get
            {
                return m_Destination;
            }
            set
            {
                m_Destination = value;
            }
        }

        internal TOrderWithAll(TOrderType orderType)
            : base(orderType)
        {
            m_UnitRef = null;
            m_Int = 0;
            m_Destination = TVector2D.Zero;
        }

        public override bool IsValid()
        {
            // True when no unit was ever assigned. Once a reference exists, the order is valid
            // only while that reference still yields a unit.
            return m_UnitRef == null || m_UnitRef.Get() != null;
        }

        protected override void OnKilled()
        {
            base.OnKilled();
            // Precondition: OrderType is a TOrderTypeWithAll, because the cast result is
            // dereferenced directly.
            if ((OrderType as TOrderTypeWithAll).KillUnitOnKillIfNotStarted)
            {
                if (UnitValue != null)
                {
                    if (!UnitValue.Started)
                    {
                        // Only a master unit is killed, and only if it has not started.
                        if (UnitValue.IsMaster)
                        {
                            UnitValue.Kill();
                        }
                    }
                }
            }
        }

        protected override void FillCommandCreateOrder(TCommandCreateOrder commandCreateOrder)
        {
            base.FillCommandCreateOrder(commandCreateOrder);
            // With no unit, UnitRefId keeps whatever value the command already had.
            if (UnitValue != null)
            {
                commandCreateOrder.UnitRefId = UnitValue.Id;
            }
            commandCreateOrder.IntValue = IntValue;
            commandCreateOrder.SetAll(Destination);
        }

        public TUnit UnitValue
        {
            get
            {
                if (m_UnitRef != null)
                {
                    return m_UnitRef.Get();
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    if (m_UnitRef == null)
                    {
                        // Passing this registers the order to receive OnKillableElementKilled when
                        // the referenced unit is killed.
                        m_UnitRef = new TKillableRefWithEvent<TUnit>(this);
                    }
                    m_UnitRef.Set(value);
                    // Snapshot of the unit's position at assignment time. It is refreshed when the
                    // unit is killed.
                    m_UnitPositionIfKilled = value.Position2D;
                }
                else
                {
                    if (m_UnitRef != null)
                    {
                        // The reference object is kept, so IsValid now depends on what the
                        // reference yields rather than on the reference being null.
                        m_UnitRef.Set(null);
                    }
                }
            }
        }

        public int IntValue
        {
            get
            {
                return m_Int;
            }
            set
            {
                m_Int = value;
            }
        }

        // Save - Begin
        internal override TSaveOrder Save()
        {
            TSaveOrderWithAll saveOrderWithAll = new TSaveOrderWithAll();
            saveOrderWithAll.Fill(this);
            return saveOrderWithAll;
        }
        // Save - End

        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            // Stored even if the order is already killed, so the fallback position reflects where
            // the unit was when it died. Precondition: the killed element is a TUnit.
            m_UnitPositionIfKilled = (killable as TUnit).Position2D;
            // An order that is already killed is not killed again. Otherwise the type flag decides
            // whether the unit's death ends the order.
            if (!Killed)
            {
                if ((OrderType as TOrderTypeWithAll).KillOrderIfTargetUnitKilled)
                {
                    Kill();
                }
            }
        }

        public override string GetDebugString()
        {
            if (UnitValue != null)
            {
                return m_Int + " " + UnitValue.Log() + " " + m_Destination.ToDisplayableString();
            }
            return m_Int + " NULL " + m_Destination.ToDisplayableString();
        }

        internal override bool IsEqual(TOrder order)
        {
            if (base.IsEqual(order) && order is TOrderWithAll)
            {
                if ((order as TOrderWithAll).Destination.IsEqual(Destination))
                {
                    // Units are compared by reference, so two orders that both have no unit count
                    // as equal at this step.
                    if ((order as TOrderWithAll).UnitValue == UnitValue)
                    {
                        return (order as TOrderWithAll).IntValue == IntValue;
                    }
                }
            }
            return false;
        }
    }
}
