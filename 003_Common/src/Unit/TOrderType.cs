/*
 * Order types that act as factories for orders. The base type's CreateOrder builds a plain TOrder
 * bound to the type, and every other Create method returns null. Each subclass overrides one
 * parameterised Create method to build its matching order kind, and overrides CreateOrder to
 * return null. A caller must therefore use the Create method that matches the concrete type, or it
 * gets null. The priority flag is fixed at construction and read through IsPrioritary.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.Unit;
using Common.Helper;
using Common.Localization;
using Common.Geom;

namespace Common.Unit
{
    public class TOrderType : TSuper
    {
        [ODX]
        public TLocalizedString Name;
        /// <summary>
        /// Set only by the bool constructor. The parameterless constructor leaves it false, and
        /// nothing shown changes it afterwards.
        /// </summary>
        private bool m_IsPrioritary;

        public TOrderType()
            :base()
        {
            
        }

        public TOrderType(bool isPrioritary)
            :base()
        {
            m_IsPrioritary = isPrioritary;
        }

        /// <summary>
        /// In the base behaviour the order keeps a link back to this type. Every subclass in this
        /// file overrides it to return null.
        /// </summary>
        public virtual TOrder CreateOrder()
        {
            return new TOrder(this);
        }

        /// <summary>
        /// Returns null here and in every subclass except TOrderTypeWithInt, which is the one that
        /// builds int-carrying orders.
        /// </summary>
        public virtual TOrderWithInt CreateOrderWithInt(int value)
        {
            return null;
        }

        public virtual TOrderWithUnit CreateOrderWithUnit(TUnit unit, TVector2D positionOfUnitIfKilled)
        {
            return null;
        }

        public virtual TOrderWithUnitAndInt CreateOrderWithUnitAndInt(TUnit unit, TVector2D positionOfUnitIfKilled, int intValue)
        {
            return null;
        }

        public virtual TOrderWithUnitType CreateOrderWithUnitType(TUnitType unitType)
        {
            return null;
        }

        public virtual TOrderWithDestination CreateOrderWithDestination(TVector2D destination)
        {
            return null;
        }

        public virtual TOrderWithAll CreateOrderWithAll(TUnit unit, TVector2D positionOfUnitIfKilled, int intValue, TVector2D destination)
        {
            return null;
        }

        internal bool IsPrioritary()
        {
            return m_IsPrioritary;
        }
    }

    public class TOrderTypeWithUnit : TOrderType
    {
        [ODX]
        public bool KillUnitOnKillIfNotStarted;
        [ODX]
        public bool KillOrderIfTargetUnitKilled;

        public TOrderTypeWithUnit():
            base()
        {
        }

        public TOrderTypeWithUnit(bool isPrioritary):
            base(isPrioritary)
        {
        }

        /// <summary>
        /// Returns null, so an order of this type cannot be created without its target unit;
        /// CreateOrderWithUnit is the way to build one.
        /// </summary>
        public override TOrder CreateOrder()
        { 
            return null;
        }

        public override TOrderWithUnit CreateOrderWithUnit(TUnit unit, TVector2D positionOfUnitIfKilled)
        {
            // Object initializer assignments run in the order written, so UnitPositionIfKilled is
            // set after UnitValue.
            return new TOrderWithUnit(this) { UnitValue = unit, UnitPositionIfKilled = positionOfUnitIfKilled};
        }
    }

    public class TOrderTypeWithUnitAndInt : TOrderType
    {
        [ODX]
        public bool KillUnitOnKillIfNotStarted;
        [ODX]
        public bool KillOrderIfTargetUnitKilled;

        public TOrderTypeWithUnitAndInt()
            :base()
        {
        }

        public TOrderTypeWithUnitAndInt(bool isPrioritary)
            :base(isPrioritary)
        {
        }

        public override TOrder CreateOrder()
        {
            return null;
        }

        public override TOrderWithUnitAndInt CreateOrderWithUnitAndInt(TUnit unit, TVector2D positionOfUnitIfKilled, int intValue)
        {
            // Same pattern as TOrderTypeWithUnit, with the int value also copied into the order.
            return new TOrderWithUnitAndInt(this) { UnitValue = unit, UnitPositionIfKilled = positionOfUnitIfKilled, IntValue = intValue };
        }
    }

    public class TOrderTypeWithUnitType : TOrderType
    {
        public TOrderTypeWithUnitType()
            :base()
        {
        }

        public TOrderTypeWithUnitType(bool isPrioritary)
            :base (isPrioritary)
        {
        }

        public override TOrder CreateOrder()
        {
            return null;
        }

        public override TOrderWithUnitType CreateOrderWithUnitType(TUnitType unitType)
        {
            // Carries a unit type rather than a unit instance, so this type has no kill-related
            // flags.
            return new TOrderWithUnitType(this) {UnitType = unitType };
        }
    }

    public class TOrderTypeWithInt : TOrderType
    {
        public TOrderTypeWithInt()
            :base()
        {
        }

        public TOrderTypeWithInt(bool isPrioritary)
            :base(isPrioritary)
        {
        }

        public override TOrder CreateOrder()
        {
            return null;
        }

        public override TOrderWithInt CreateOrderWithInt(int value)
        {
            // The int is stored as given, with no range check.
            return new TOrderWithInt(this) { IntValue = value};
        }
    }

    public class TOrderTypeWithDestination : TOrderType
    {
        public TOrderTypeWithDestination()
            :base()
        {
        }

        public TOrderTypeWithDestination(bool isPrioritary)
            :base(isPrioritary)
        {
        }

        public override TOrder CreateOrder()
        {
            return null;
        }

        public override TOrderWithDestination CreateOrderWithDestination(TVector2D destination)
        {
            // The destination is stored as given. TOrderWithDestination later writes it into
            // create-order commands and debug text.
            return new TOrderWithDestination(this) { Destination = destination };
        }
    }

    public class TOrderTypeWithAll : TOrderType
    {
        /// <summary>
        /// Read by TOrderWithAll. KillUnitOnKillIfNotStarted is read in its OnKilled, and
        /// KillOrderIfTargetUnitKilled is read when the referenced unit is killed.
        /// </summary>
        [ODX]
        public bool KillUnitOnKillIfNotStarted;
        [ODX]
        public bool KillOrderIfTargetUnitKilled;

        public TOrderTypeWithAll()
            :base()
        {
        }

        public TOrderTypeWithAll(bool isPrioritary)
            :base(isPrioritary)
        {
        }

        public override TOrder CreateOrder()
        {
            return null;
        }

        public override TOrderWithAll CreateOrderWithAll(TUnit unit, TVector2D positionOfUnitIfKilled, int intValue, TVector2D destination)
        {
            // The UnitValue setter records the unit's current Position2D, but UnitPositionIfKilled
            // is assigned after it here. The caller's positionOfUnitIfKilled is therefore what the
            // order ends up holding.
            return new TOrderWithAll(this) { UnitValue = unit, UnitPositionIfKilled = positionOfUnitIfKilled, IntValue = intValue, Destination = destination };
        }
    }
}
