/*
 * Builds an order for the command's unit from whichever combination of fields is set, and queues
 * it with AddOrder. ExecuteAtomic resolves the unit, picks a TOrderType factory method by a fixed
 * priority of flags and ids, and adds the order only if IsValid holds. The master can also snap
 * the unit to CurrentPositionOrZero, store the order in a local variable and skip null orders.
 * Other worlds skip those steps and notify OnUnitUpdated instead. The order group travels as an id
 * string, converted by the Get/Set helpers.
 */
using Common.CommandBase;
using Common.Geom;
using Common.Generic;
using Common.Helper;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandCreateOrder : TCommandAtomicOnUnit
    {
        /// <summary>
        /// Position passed with a referenced unit to CreateOrderWithUnit and
        /// CreateOrderWithUnitAndInt. The UseAll path passes TVector2D.Zero instead.
        /// </summary>
        [ODX]
        public TVector2D Position;
        [ODX]
        public int OrderId;
        [ODX]
        public TOrderType OrderType;
        [ODX]
        public int UnitRefId;
        [ODX]
        public double ReceivedTime;
        /// <summary>
        /// Read only on the master, and only when UnitRefId is 0; the non-master path never
        /// consults it.
        /// </summary>
        [ODX]
        public int UnitRefLocalVariableId;
        [ODX]
        public TUnitType UnitType;
        /// <summary>
        /// A nonzero IntValue selects the integer-taking factories, and 0 means no integer
        /// argument. Under UseAll it is passed whatever its value.
        /// </summary>
        [ODX]
        public int IntValue;
        /// <summary>
        /// When nonzero, the master stores the built order in this local variable, even if the
        /// order then fails IsValid.
        /// </summary>
        [ODX]
        public int LocalVariableId;
        [ODX]
        public TVector2D Destination;
        [ODX]
        public bool UseDestination;
        /// <summary>
        /// Highest-priority selector. When set, UnitType, UnitRefLocalVariableId and UseDestination
        /// are not consulted; only UnitRefId, IntValue and Destination are used.
        /// </summary>
        [ODX]
        public bool UseAll;
        /// <summary>
        /// Ids of the other units in the order's group, in the form produced by
        /// THelperUniqueIdList.GetIdListAsString. Null when there are none.
        /// </summary>
        [ODX]
        public string OtherUnitInOrderGroupOrNull_AsString;
        /// <summary>
        /// Zero means no position correction. Any other value moves the master's unit there,
        /// keeping its orientation, before the order is built.
        /// </summary>
        [ODX]
        public TVector2D CurrentPositionOrZero;

        public TCommandCreateOrder()
            : base()
        {
        }

        public TCommandCreateOrder(int unitId)
            : base(unitId)
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            TUnit unit_IFP = GetUnit_IFP(contextGetter);
            if (unit_IFP != null)
            {
                if (contextGetter.World.IsMaster)
                {
                    if (!CurrentPositionOrZero.IsZero())
                    {
                        unit_IFP.SetPositionOrientation(CurrentPositionOrZero, unit_IFP.Orientation2D, false);
                    }

                    TOrder order = null;
                    // The order of checks is UseAll, then UnitType, then nonzero IntValue, then
                    // UnitRefId, then UnitRefLocalVariableId, then UseDestination, and otherwise a
                    // bare order. For example, IntValue 3 with UnitRefId 0 calls
                    // CreateOrderWithInt(3). IntValue 3 with UnitRefId 7 absent from UnitDico
                    // calls CreateOrderWithUnitAndInt(null, Position, 3).
                    if (UseAll)
                    {
                        TUnit unitRef = null;
                        if (contextGetter.World.UnitDico.ContainsKey(UnitRefId))
                        {
                            unitRef = contextGetter.World.UnitDico[UnitRefId];
                        }

                        order = OrderType.CreateOrderWithAll(unitRef, TVector2D.Zero, IntValue, Destination);
                    }
                    else if (UnitType != null)
                    {
                        order = OrderType.CreateOrderWithUnitType(UnitType);
                    }
                    else if (IntValue != 0)
                    {
                        if (UnitRefId != 0)
                        {
                            if (contextGetter.World.UnitDico.ContainsKey(UnitRefId))
                            {
                                order = OrderType.CreateOrderWithUnitAndInt(contextGetter.World.UnitDico[UnitRefId], Position, IntValue);
                            }
                            else
                            {
                                order = OrderType.CreateOrderWithUnitAndInt(null, Position, IntValue);
                            }
                        }
                        else
                        {
                            order = OrderType.CreateOrderWithInt(IntValue);
                        }
                    }
                    else
                    {
                        if (UnitRefId != 0)
                        {
                            if (contextGetter.World.UnitDico.ContainsKey(UnitRefId))
                            {
                                order = OrderType.CreateOrderWithUnit(contextGetter.World.UnitDico[UnitRefId], Position);
                            }
                            else
                            {
                                order = OrderType.CreateOrderWithUnit(null, Position);
                            }
                        }
                        else if (UnitRefLocalVariableId != 0)
                        {
                            if (contextGetter.LocalVariable.GetUnit(UnitRefLocalVariableId) != null)
                            {
                                order = OrderType.CreateOrderWithUnit(contextGetter.LocalVariable.GetUnit(UnitRefLocalVariableId), Position);
                            }
                            else
                            {
                                order = OrderType.CreateOrderWithUnit(null, Position);
                            }
                        }
                        else if (UseDestination)
                        {
                            order = OrderType.CreateOrderWithDestination(Destination);
                        }
                        else
                        {
                            order = OrderType.CreateOrder();
                        }
                    }

                    if (order != null)
                    {
                        if (LocalVariableId != 0)
                        {
                            contextGetter.LocalVariable.SetOrder(LocalVariableId, order);
                        }
                        // Only valid orders reach the unit. An invalid order is still left in the
                        // local variable if LocalVariableId was set.
                        if (order.IsValid())
                        {
                            unit_IFP.AddOrder(order, OrderId, GetOtherUnitInOrderGroupOrNull(contextGetter.World), ReceivedTime);
                        }
                    }
                }
                else
                {
                    // Same selection as the master path, minus the UnitRefLocalVariableId case,
                    // the position snap and the local variable store.
                    TOrder order;
                    if (UseAll)
                    {
                        TUnit unitRef;
                        if (contextGetter.World.UnitDico.ContainsKey(UnitRefId))
                        {
                            unitRef = contextGetter.World.UnitDico[UnitRefId];
                        }
                        else
                        {
                            unitRef = null;
                        }

                        order = OrderType.CreateOrderWithAll(unitRef, TVector2D.Zero, IntValue, Destination);
                    }
                    else if (UnitType != null)
                    {
                        order = OrderType.CreateOrderWithUnitType(UnitType);
                    }
                    else if (IntValue != 0)
                    {
                        if (UnitRefId != 0)
                        {
                            if (contextGetter.World.UnitDico.ContainsKey(UnitRefId))
                            {
                                order = OrderType.CreateOrderWithUnitAndInt(contextGetter.World.UnitDico[UnitRefId], Position, IntValue);
                            }
                            else
                            {
                                order = OrderType.CreateOrderWithUnitAndInt(null, Position, IntValue);
                            }
                        }
                        else
                        {
                            order = OrderType.CreateOrderWithInt(IntValue);
                        }
                    }
                    else
                    {
                        if (UnitRefId != 0)
                        {
                            if (contextGetter.World.UnitDico.ContainsKey(UnitRefId))
                            {
                                order = OrderType.CreateOrderWithUnit(contextGetter.World.UnitDico[UnitRefId], Position);
                            }
                            else
                            {
                                order = OrderType.CreateOrderWithUnit(null, Position);
                            }
                        }
                        else if (UseDestination)
                        {
                            order = OrderType.CreateOrderWithDestination(Destination);
                        }
                        else
                        {
                            order = OrderType.CreateOrder(); 
                        }
                    }

                    
                    if (order.IsValid())
                    {
                        unit_IFP.AddOrder(order, OrderId, GetOtherUnitInOrderGroupOrNull(contextGetter.World), ReceivedTime);
                    }
                    // Non-master worlds report the unit as updated whether or not the order was
                    // valid.
                    contextGetter.World.OnUnitUpdated(unit_IFP);
                }
            }
        }

        /// <summary>
        /// Despite the name, this never returns null: when GetUnitListFromIdList yields null, an
        /// empty list is returned.
        /// </summary>
        public TKillableList<TUnit> GetOtherUnitInOrderGroupOrNull(TWorld world)
        {
            TList<TUnit> unitList = THelperUnitList.GetUnitListFromIdList(this.OtherUnitInOrderGroupOrNull_AsString,
                                                                           world.UnitDico);

            TKillableList<TUnit> result = new TKillableList<TUnit>();
            if (unitList != null)
            {
                result.AddRange(unitList);
            }

            return result;
        }

        public void SetOtherUnitInOrderGroupOrNull(TKillableList<TUnit> value)
        {
            // Null and empty lists both store null, so the group string is non-null only when
            // there is at least one unit.
            if (value != null && value.Count > 0)
            {
                OtherUnitInOrderGroupOrNull_AsString = THelperUniqueIdList.GetIdListAsString<TUnit>(value);
            }
            else
            {
                OtherUnitInOrderGroupOrNull_AsString = null;
            }
        }

        public void SetDestination(TVector2D destination)
        {
            this.Destination = destination;
            this.UseDestination = true;
        }

        /// <summary>
        /// Sets Destination like SetDestination but raises UseAll instead. Because UseAll is
        /// checked first, it overrides UseDestination, UnitType and every other selector.
        /// </summary>
        public void SetAll(TVector2D destination)
        {
            this.Destination = destination;
            this.UseAll = true;
        }
    }
}
