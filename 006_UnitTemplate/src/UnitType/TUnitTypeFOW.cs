/*
 * Temporary vision markers: a hidden, unshootable, collision-free unit whose vision radius and
 * lifetime come from its Radius and Time properties. Init adds those properties and one See state.
 * That state waits Time seconds, or sleeps when Time is not positive, and kills the unit when it
 * exits; InitOnMaster assigns no brain.
 */
namespace UnitTemplate.UnitType
{
    using global::Common.CommandBase;
    using global::Common.Generic;
    using global::Common.Geom;
    using global::Common.ODX;
    using global::Common.Unit;

    using Message.Interface;
    using Message.Unit;

    public class TUnitTypeFOW : TGenericUnitTypeFromTemplate<TUnitTemplateData>
    {
        #region Fields
        /// <summary>
        /// Set in Init; null before it runs.
        /// </summary>
        private TStateType m_StateSee;
        #endregion Fields

        #region Properties

        public TStateType StateSee
        {
            get
            {
                return this.m_StateSee;
            }
        }

        public TPropertyTypeDouble PropertyTypeTime
        {
            get
            {
                // Index 0 pairs with Time and index 1 with Radius, matching the order in which
                // Init adds them.
                return GetPropertyDouble(0);
            }
        }

        public TPropertyTypeDouble PropertyTypeVisionRadius
        {
            get
            {
                return GetPropertyDouble(1);
            }
        }

        #endregion Properties

        #region Methods

        public TUnitTypeFOW()
            : base()
        {
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            return EUnitTypeSelectionCategory.Polygon;
        }

        public override double RetrieveVisionRadius(TUnit unit, out bool isStopByObstacles)
        {
            // The radius is read per unit; a value of 0 or below falls back to 1 (0 gives 1, 6.5
            // gives 6.5), and isStopByObstacles is false.
            double visionRadius = (unit.FindProperty(this.PropertyTypeVisionRadius) as TPropertyDouble).DoubleValue;
            isStopByObstacles = false;

            if (visionRadius <= 0.0)
            {
                return 1;
            }
            else
            {
                return visionRadius;
            }
        }

        public override bool HasGroundCollision()
        {
            return false;
        }

        /// <summary>
        /// Flags come first, then properties, then the state, whose callbacks read the properties
        /// added just above.
        /// </summary>
        public override void Init(IRessourceLoader ressourceLoader)
        {
            IsSelectionable = false;
            IsShootable = false;
            IsAlwaysVisibleIfNeutral = false;

            this.AddOrReUsePropertyDouble(TODX.GetSingleton(), "/FOW/Time", false, "Time");
            this.AddOrReUsePropertyDouble(TODX.GetSingleton(), "/FOW/Radius", false, "Radius");

            this.m_StateSee = this.AddState(TODX.GetSingleton(), "See", "S", "/FOW/See", false);

            this.m_StateSee.CreateWaitingCommandOnMasterOrSlaveOnly = See_CreateWaitingCommandFunction;
            this.m_StateSee.OnEnterOnSlave = See_OnEnterOnSlave;
            this.m_StateSee.OnExitOnMasterOrSlaveOnly = See_OnExitOnMasterOrSlaveOnly;
        }

        public override void InitOnMaster()
        {
        }

        private TCommand See_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            // Elapsed seconds are ignored; Time 3 gives TCommandWait(3), and Time 0 gives
            // TCommandSleep.
            double time = (unit.FindProperty(this.PropertyTypeTime) as TPropertyDouble).DoubleValue;
            if (time > 0)
            {
                return new TCommandWait(time);
            }
            else
            {
                return new TCommandSleep();
            }
        }

        private void See_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            // The unit removes itself when the See state ends.
            unit.Kill();
        }

        private void See_OnEnterOnSlave(TUnit unit)
        {
            if (unit.IsSlaveMaster)
            {
            }
        }

        #endregion Methods
    }
}
