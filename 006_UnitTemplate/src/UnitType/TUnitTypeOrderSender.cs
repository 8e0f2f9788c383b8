/*
 * Order relays: a hidden unit that carries a unit list and a destination, filled by Prepare, and
 * forwards a move-and-attack order to those units. On the slave master, entering the SendOrder
 * state first drops units that do not allow OrderMoveAndAttackWithDestination. It then checks that
 * a free spot exists near the destination for the first remaining unit's type, and if so calls the
 * m_SendMoveOrderWithFormation_WithoutLock delegate with an Arc120 formation. The state waits 5
 * seconds and kills the relay on exit.
 */
namespace UnitTemplate.UnitType
{
    using System;

    using global::Common;
    using global::Common.CommandBase;
    using global::Common.Generic;
    using global::Common.Geom;
    using global::Common.Helper;
    using global::Common.Interface;
    using global::Common.Lib;
    using global::Common.ODX;
    using global::Common.Unit;

    using Message.Interface;
    using Message.Unit;

    public class TUnitTypeOrderSender : TGenericUnitTypeFromTemplate<TUnitTemplateData>
    {
        #region Fields
        private TStateType m_StateSendOrder;
        /// <summary>
        /// Public delegate that performs the actual send; it must be assigned before the state is
        /// entered, since it is invoked without a null check.
        /// </summary>
        public SendMoveOrderWithFormation_WithoutLock m_SendMoveOrderWithFormation_WithoutLock;
        #endregion Fields

        #region Properties

        public TStateType StateSendOrder
        {
            get
            {
                return this.m_StateSendOrder;
            }
        }

        #endregion Properties

        #region Methods

        public TUnitTypeOrderSender()
            : base()
        {
        }

        public TPropertyTypeUnitList PropertyTypeUnitList
        {
            get
            {
                return GetPropertyUnitList(0);
            }
        }

        public TPropertyTypeVector2D PropertyTypeDestination
        {
            get
            {
                return GetPropertyVector2D(1);
            }
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            return (EUnitTypeSelectionCategory.Polygon);
        }

        public override double RetrieveVisionRadius(TUnit unit, out bool isStopByObstacles)
        {
            isStopByObstacles = true;
            // Zero radius: the relay sees nothing.
            return 0.0;
        }

        public override bool HasGroundCollision()
        {
            return false;
        }

        public override void Init(IRessourceLoader ressourceLoader)
        {
            IsSelectionable = false;
            IsShootable = false;
            IsAlwaysVisibleIfNeutral = false;

            this.AddOrReUsePropertyUnitList(TODX.GetSingleton(), "/CommonProperty/UnitList", false, "UnitList");
            this.AddOrReUsePropertyVector2D(TODX.GetSingleton(), "/CommonProperty/Destination", false, "Destination");

            this.m_StateSendOrder = this.AddState(TODX.GetSingleton(), "SendOrder", "S", "/SenderOrder/SendOrder", false);

            this.m_StateSendOrder.CreateWaitingCommandOnMasterOrSlaveOnly = SendOrder_CreateWaitingCommandFunction;
            this.m_StateSendOrder.OnEnterOnSlave = SendOrder_OnEnterOnSlave;
            this.m_StateSendOrder.OnExitOnMasterOrSlaveOnly = SendOrder_OnExitOnMasterOrSlaveOnly;
        }

        public override void InitOnMaster()
        {
            this.Brain = new TBrainOrderSender();
        }

        private TCommand SendOrder_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            // Fixed 5-second lifetime whatever time has elapsed; the exit handler then kills the
            // unit.
            return new TCommandWait(5);
        }

        private void SendOrder_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            unit.Kill();
        }

        private void SendOrder_OnEnterOnSlave(TUnit unit)
        {
            // Only the slave master runs the send.
            if (unit.IsSlaveMaster)
            {
                // Works on a copy, so filtering leaves the stored property list unchanged.
                TList<TUnit> unitList = (unit.FindProperty(this.PropertyTypeUnitList) as TPropertyUnitList).CopyOfList();

                // Keep only units that accept this order
                TList<TUnit> unitListAfterFilter = new TList<TUnit>();

                foreach (TUnit tmp in unitList)
                {
                    if (tmp.UnitType.AllowedOrderTypeList().Contains(TAIConst.OrderMoveAndAttackWithDestination))
                        unitListAfterFilter.Add(tmp);
                }

                unitList = unitListAfterFilter;

                TVector2D destination = (unit.FindProperty(this.PropertyTypeDestination) as TPropertyVector2D).Vector2DValue;

                // If no unit is left after filtering, nothing is sent.
                if (unitList.Count > 0)
                {
                    TKillableList<TUnit> unitListAfterFilterKillable = new TKillableList<TUnit>();
                    unitListAfterFilterKillable.AddRange(unitList);

                    bool res = false;
                    TVector2D targetValid = TVector2D.Zero;

                    // The free-position search uses the first unit's type and radius for the whole
                    // group.
                    TUnitType unitType = unitList[0].UnitType;

                    res = unit.World.WorldClientData.FindClosestFreePosition(unitType, destination, 1.0, unitType.RetrieveRadius(), 5, out targetValid, (v, r) =>
                   {
                       // Candidate v passes unless a unit of the same type lies within 0.5 of it,
                       // looked up through a box built from v and 0.3; a same-type unit found 0.4
                       // away rejects v, one 0.6 away does not.
                       TBoundingBox2D box2D = new TBoundingBox2D(v, 0.3);

                       // The restricted grid of r is used only when its bounding box holds the
                       // whole candidate box; otherwise the world grid is searched.
                       if (r != null && r.RestrictedBoundingBox.Contains(box2D))
                       {
                           foreach (TUnit restrictedUnit in r.RestrictedGrid.Select(box2D))
                           {
                               if (restrictedUnit.UnitType == unitType && THelperGeom.Distance2D(v, restrictedUnit.Position2D) < 0.5)
                               {
                                   return false;
                               }
                           }
                       }
                       else
                       {
                           foreach (TUnit globalUnit in unit.World.UnitGrid.Select(box2D))
                           {
                               if (globalUnit.UnitType == unitType && THelperGeom.Distance2D(v, globalUnit.Position2D) < 0.5)
                               {
                                   return false;
                               }
                           }
                       }

                       return true;
                   }
                   );

                    // Only the success flag is used: targetValid is not passed on, and the order
                    // still goes to destination.
                    if (res)
                    {
                        // Sends from the first unit's client data with both the killable and the
                        // plain filtered lists.
                        this.m_SendMoveOrderWithFormation_WithoutLock(unitList[0].UnitClientData, unitListAfterFilterKillable, unitList, destination, EFormationType.Arc120, TAIConst.OrderMoveAndAttackWithDestination);
                    }
                }
            }
        }



        /// <summary>
        /// Fills the properties that the SendOrder state reads; units are appended, so calling it
        /// twice adds to the list.
        /// </summary>
        internal void Prepare(TUnit unit, TList<TUnit> unitList, TVector2D destination)
        {
            (unit.FindProperty(this.PropertyTypeDestination) as TPropertyVector2D).Vector2DValue = destination;

            foreach (TUnit u in unitList)
                (unit.FindProperty(this.PropertyTypeUnitList) as TPropertyUnitList).Add(u);
        }

        #endregion Methods
    }
}
