/*
 * Defines a projectile unit with its brain, and a scenario-tip unit. On the master, the projectile
 * brain reads the first order, picks a target position or unit, and chooses the Move state or,
 * near the target, the Hit state. A projectile with no order is killed. When Move is entered on a
 * slave, an intercept command runs and then sets the IsArrived property. The Move waiting command
 * ends on that property change or after the estimated travel time, whichever comes first. Hit
 * waits out the hit or fail effect duration, then kills the unit on exit. Scenario tips pause the
 * single-player scheduler while they exist.
 */
using System;

using Common;
using Common.CommandIA;
using Common.CommandIAClient;
using Common.CommandBase;
using Common.ODX;
using Common.Player;
using Common.Unit;
using Common.Generic;
using Common.Geom;
using Common.World;
using Common.Helper;

using Message.Interface;
using Message.Unit;
using Message.Ressource;

namespace UnitTemplate.UnitType
{
    #region TUnitTemplateData

    /// <summary>
    /// Template data for projectiles: a 1 by 1 default size, a transparent icon, and a speed read
    /// from the unit's own Speed property.
    /// </summary>
    public class TUnitTemplateDataProjectile : TUnitTemplateData
	{
		#region Constructors
        public TUnitTemplateDataProjectile()
        {
            DefaultSize = new TVector2D(1, 1);
        }

        #endregion Constructors
        /// <summary>
        /// The unit's type must be TUnitTypeProjectile, since its Speed property type is used to
        /// find the value.
        /// </summary>
        public override double GetSpeed(TUnit unit)
        {
            TProperty property = unit.FindProperty((unit.UnitType as TUnitTypeProjectile).PropertyTypeSpeed);
            return (property as TPropertyDouble).DoubleValue;
        }
        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return null;
        }
        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
        {
            return TImageConst.Transparent;
        }
    }

    #endregion TUnitTemplateData


    #region TUnitTypeProjectile

    public class TUnitTypeProjectile : TGenericUnitTypeFromTemplate<TUnitTemplateDataProjectile>
    {
        #region Constructors
        public TUnitTypeProjectile()
        {
		}
		public TUnitTypeProjectile(
			TUnitTemplateData data, 
			TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        : base(data, dicoFXToTimeInterval)
        {}
        #endregion Constructors


        /// <summary>
        /// Both states are set in Init and read by the brain and the state handlers below.
        /// </summary>
        private TStateType m_StateMove;
        private TStateType m_StateHit;

        public TStateType StateMove
        {
            get
            {
                return m_StateMove;
            }
        }

        public TStateType StateHit
        {
            get
            {
                return m_StateHit;
            }
        }

        /// <summary>
        /// The getters read properties by index 0 to 9, in the same order Init adds them.
        /// </summary>
        public TPropertyTypeDouble PropertyTypeSpeed
        {
            get
            {
                return GetPropertyDouble(0);
            }
        }

        public TPropertyTypeUnit PropertyTypeShooter
        {
            get
            {
                return GetPropertyUnit(1);
            }
        }
        public TPropertyTypeInt PropertyTypeMoveFX
        {
            get
            {
                return GetPropertyInt(2);
            }
        }
        public TPropertyTypeInt PropertyTypeHitFX
        {
            get
            {
                return GetPropertyInt(3);
            }
        }
        public TPropertyTypeDouble PropertyTypeMaxHitOrFailFXDuration
        {
            get
            {
                return GetPropertyDouble(4);
            }
        }

        public TPropertyTypeInt PropertyTypeRandom
        {
            get
            {
                return GetPropertyInt(5);
            }
        }

        public TPropertyTypeInt PropertyTypeShooterAgilityOrMinusOne
        {
            get
            {
                return GetPropertyInt(6);
            }
        }
        /// <summary>
        /// FXID ObjectType
        /// </summary>
        public TPropertyTypeInt PropertyTypeFailFX
        {
            get
            {
                return GetPropertyInt(7);
            }
        }

        public TPropertyTypeObject PropertyTypeWeaponImpactLocation
        {
            get
            {
                return GetPropertyObject(8);
            }
        }

        public TPropertyTypeBool PropertyTypeIsArrived
        {
            get
            {
                return GetPropertyBool(9);
            }
        }

        public override bool HasGroundCollision()
        {
            return false;
        }

        public override double RetrieveRadius()
        {
            return 0.5;
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
		{
			return EUnitTypeSelectionCategory.Polygon;
		}

        /// <summary>
        /// Ten properties are registered in the order the getters use. Hit and Move each get a
        /// waiting-command function; Hit also gets an exit handler run on master, and Move an enter
        /// handler run on slave.
        /// </summary>
        public override void Init(IRessourceLoader ressourceLoader)
        {
            IsSelectionable = false;
			IsShootable = false;
			IsAlwaysVisibleIfNeutral = false;

            AddOrReUsePropertyDouble(TODX.GetSingleton(), "/CommonProperty/Speed", false, "Speed");
            AddOrReUsePropertyUnit(TODX.GetSingleton(), "/CommonProperty/Shooter", false, "Shooter");

            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/MoveFX", false, "MoveFX");
            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/HitFX", false, "HitFX");
            AddOrReUsePropertyDouble(TODX.GetSingleton(), "/CommonProperty/HitFXDuration", false, "HitFXDuration");

            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/Random", false, "RandomBetweenZeroAnd99");
            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/ShooterAgilityOrMinusOne", false, "ShooterAgilityOrMinusOne");
            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/FailFX", false, "FailFX");
            AddOrReUsePropertyObject(TODX.GetSingleton(), "/CommonProperty/ImpactLocation", false, "ImpactLocation", typeof(TWeaponImpactLocation));
            AddOrReUsePropertyBool(TODX.GetSingleton(), "/CommonProperty/IsArrived", false, "IsArrived");

            // states
            TODX odx = TODX.GetSingleton();

            m_StateHit = AddState(odx, "Hit", "H", "/Projectile/Hit", false);
            m_StateHit.CreateWaitingCommandOnMasterOrSlaveOnly = Hit_CreateWaitingCommandFunction;
            m_StateHit.OnExitOnMasterOrSlaveOnly = Hit_OnExitOnMaster;

            m_StateMove = AddState(odx, "Move", "M", "/Projectile/Move", false);
            m_StateMove.CreateWaitingCommandOnMasterOrSlaveOnly = Move_CreateWaitingCommandFunction;
            m_StateMove.OnEnterOnSlave = Move_OnEnterOnSlave;
        }

        public override void InitOnMaster()
        {
            // The brain is attached only on the master, so decisions about Move, Hit and killing a
            // projectile without an order happen there.
            Brain = new TBrainProjectile();
        }

        /// <summary>
        /// Resolves the point the projectile flies to, using the same rules as the brain. A
        /// position parameter is used as is. Otherwise the first order must carry a unit: its last
        /// known position is the fallback, and while that unit exists, the weapon impact location
        /// on it, computed from the current position, is used instead.
        /// </summary>
        private TVector2D GetDestination(TUnit unit)
        {
            TVector2D destination;
            if (unit.State.StateParam is TStateParamPosition)
            {
                destination = (unit.State.StateParam as TStateParamPosition).Position;
            }
            else
            {
                TOrderWithUnit ordWithUnit = unit.FirstOrder as TOrderWithUnit;
                destination = ordWithUnit.UnitPositionIfKilled;
                if (ordWithUnit.UnitValue != null)
                {
                    TWeaponImpactLocation impactLoc = (unit.FindProperty(PropertyTypeWeaponImpactLocation) as TPropertyObject).ObjectValue as TWeaponImpactLocation;
                    destination = impactLoc.GetImpactLocation(unit.Position2D, ordWithUnit.UnitValue);
                }
            }

            return destination;
        }

        /// <summary>
        /// The remaining travel time is distance / speed minus the time already spent, with a floor
        /// of 0.01 s. For example, distance 20 and speed 10 with 0.5 s elapsed gives 1.5 s; with 3
        /// s elapsed it gives 0.01 s.
        /// </summary>
        private TCommand Move_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            TVector2D destination = GetDestination(unit);
            double speed = unit.UnitType.RetrieveSpeed(unit);
            TCommandWait leftSlavePendingTime = new TCommandWait();
            leftSlavePendingTime.NbSeconds = Math.Max(0.01, THelperGeom.Distance2D(destination, unit.Position2D) / speed - nbSecondAlreadyElapsed);

            // Runs alongside the timer, so the state also ends as soon as SetIsArrived changes
            // IsArrived.
            TCommandWaitPropertyChange waitMvtIsFinished = new TCommandWaitPropertyChange(PropertyTypeIsArrived);

            return new TCommandConcurrent(leftSlavePendingTime, waitMvtIsFinished);
        }

        /// <summary>
        /// The state parameter is either a position or a unit, matching what the brain sets. Any
        /// other parameter type would fail the cast below.
        /// </summary>
        private void Move_OnEnterOnSlave(TUnit unit)
        {
            TCommandInterceptUnit interceptCmd = new TCommandInterceptUnit();
            if (unit.State.StateParam is TStateParamPosition)
            {
                interceptCmd.Destination = (unit.State.StateParam as TStateParamPosition).Position;
            }
            else
            {
                interceptCmd.Unit = (unit.State.StateParam as TStateParamUnit).Unit;
             
            }
            // Set IsArrived
            TCommandCallFunctionWithUnit setIsArrived = new TCommandCallFunctionWithUnit(SetIsArrived);
            TCommandSleep waitProjectileDeath = new TCommandSleep();
            // The sequence first intercepts the target, then sets IsArrived, then sleeps so the
            // projectile stays in place until it is removed.
            TCommandSequence commandSeq = new TCommandSequence(interceptCmd, setIsArrived, waitProjectileDeath);
            unit.UnitClientData.CommandManagerState.LaunchCommand(commandSeq, unit);
        }

        /// <summary>
        /// This change is what the Move waiting command watches for.
        /// </summary>
        private void SetIsArrived(TUnit unit)
        {
            (unit.FindProperty(PropertyTypeIsArrived) as TPropertyBool).BoolValue = true;
        }


        /// <summary>
        /// Waits for whatever remains of the hit or fail effect duration, never less than zero. For
        /// example, a duration of 2.0 with 0.5 s elapsed gives 1.5 s.
        /// </summary>
        private TCommand Hit_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            double failTime = (unit.FindProperty(PropertyTypeMaxHitOrFailFXDuration) as TPropertyDouble).DoubleValue;
            TCommandWait waitFailDuration = new TCommandWait();
            waitFailDuration.NbSeconds = Math.Max(0, failTime - nbSecondAlreadyElapsed);
            return waitFailDuration;
        }
        /// <summary>
        /// Leaving Hit ends the projectile's life, on master only.
        /// </summary>
        private void Hit_OnExitOnMaster(TUnit unit)
        {
            unit.Kill();
        }

        /// <summary>
        /// Adds move-to-position and move-to-unit orders to the base list; the brain reads only
        /// these two kinds.
        /// </summary>
        public override TList<TOrderType> AllowedOrderTypeList()
        {
            TList<TOrderType> orderList = base.AllowedOrderTypeList();
            orderList.Add(TAIConst.OrderMoveWithDestination);
            orderList.Add(TAIConst.OrderMoveWithUnit);
            return orderList;
        }
    }
    #endregion TUnitTypeProjectile

    #region  TBrainProjectile
    /// <summary>
    /// Master-side brain for projectiles; it re-evaluates Move or Hit from the first order at each
    /// think.
    /// </summary>
    public class TBrainProjectile : TBrain
    {
        #region Constructors
        public TBrainProjectile()
        {
        }
        #endregion Constructors
        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTypeProjectile unitTypeProjectile = unit.UnitType as TUnitTypeProjectile;

            if (unit.FirstOrder != null)
            {
                TVector2D destination;
                // A destination order yields a position parameter. Any other order is treated as
                // an order with a unit.
                if (unit.FirstOrder.OrderType is TOrderTypeWithDestination)
                {
                    destination = (unit.FirstOrder as TOrderWithDestination).Destination;
                    stateParam = new TStateParamPosition(destination);
                }
                else
                {
                    // If the target unit is gone, its last known position is used. While it
                    // exists, the parameter becomes the unit itself and the destination becomes
                    // its impact location.
                    TOrderWithUnit ordWithUnit = unit.FirstOrder as TOrderWithUnit;
                    destination = ordWithUnit.UnitPositionIfKilled;
                    stateParam = new TStateParamPosition(destination);
                    if (ordWithUnit.UnitValue != null)
                    {
                        stateParam = new TStateParamUnit(ordWithUnit.UnitValue);
                        TWeaponImpactLocation impactLoc = (unit.FindProperty(unitTypeProjectile.PropertyTypeWeaponImpactLocation) as TPropertyObject).ObjectValue as TWeaponImpactLocation;
                        destination = impactLoc.GetImpactLocation(unit.Position2D, ordWithUnit.UnitValue);
                    }
                }

                double speed = (unit.FindProperty(unitTypeProjectile.PropertyTypeSpeed) as TPropertyDouble).DoubleValue;

                double distanceToTarget = THelperGeom.Distance2D(unit.Position2D, destination);
                // The arrival threshold is the distance covered in 0.1 s. For example, speed 30
                // gives 3.
                double approximatedDisanceArriving = speed * 0.1;

                TUnit shooter = (unit.FindProperty(unitTypeProjectile.PropertyTypeShooter) as TPropertyUnit).UnitValue;

                // With no shooter this stays 0, but in that case the shooter test below is
                // skipped.
                double distanceToShooter = 0;
                if (shooter != null)
                {
                    distanceToShooter = THelperGeom.Distance2D(unit.Position2D, shooter.Position2D);
                }

                if (distanceToTarget <= approximatedDisanceArriving)
                {
                    // Hit needs the target within the threshold and, when there is a shooter, the
                    // target no farther away than the shooter. For example, speed 30, target 2
                    // away and shooter 1 away gives Move.
                    if (shooter == null || distanceToTarget <= distanceToShooter)
                    {
                        return unitTypeProjectile.StateHit;

                    }
                }

                return unitTypeProjectile.StateMove;
            }
            else
            {
                // A projectile with no order is killed and gets neither a state nor a parameter.
                unit.Kill();
            }
            stateParam = null;
            return null;
        }

    }
    #endregion  TBrainProjectile


    #region TUnitTemplateDataScenarioTip

    /// <summary>
    /// Template data for scenario tips: a 1 by 1 default size and a transparent icon.
    /// </summary>
    public class TUnitTemplateDataScenarioTip : TUnitTemplateData
    {
        #region Constructors
        public TUnitTemplateDataScenarioTip()
        {
			DefaultSize = new TVector2D(1, 1);
        }
		#endregion Constructors
		protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
		{
			return null;
		}
        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
        {
            return TImageConst.Transparent;
        }


    }

    #endregion TUnitTemplateData


    #region TUnitTypeScenarioTip

    public class TUnitTypeScenarioTip : TGenericUnitTypeFromTemplate<TUnitTemplateDataScenarioTip>
    {
        #region Constructors
        public TUnitTypeScenarioTip()
        {

        }
        public TUnitTypeScenarioTip(
			TUnitTemplateData data, 
			TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        : base(data, dicoFXToTimeInterval)
        {}

        #endregion Constructors
		/// <summary>
		/// Index 0 is the tip object registered with type TInterfaceBuilder in Init; index 1 is the
		/// origin unit.
		/// </summary>
		public TPropertyTypeObject PropertyTypeScenarioTip
		{
			get
			{
                return GetPropertyObject(0);
			}
		}

        public TPropertyTypeUnit PropertyTypeUnitOrigin
        {
            get
            {
                return GetPropertyUnit(1);
            }
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
		{
			return EUnitTypeSelectionCategory.Polygon;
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

            AddOrReUsePropertyObject(TODX.GetSingleton(), "/CommonProperty/ScenarioTip", false, "ScenarioTip", typeof(global::Common.Interface.TInterfaceBuilder));
            AddOrReUsePropertyUnit(TODX.GetSingleton(), "/CommonProperty/UnitOrigin", false, "UnitOrigin");
        }

        public override void InitOnMaster()
        {
        }
        /// <summary>
        /// Creation and loading both pause the scheduler, so a loaded game that still holds a tip
        /// starts paused. This applies only to single-player worlds outside edit mode.
        /// </summary>
        protected override void AfterCreateUnitOnMaster(TUnit unit)
        {
            base.AfterCreateUnitOnMaster(unit);
            if (!unit.World.IsMultiPlayer && !unit.World.IsEditMode)
            {
                unit.World.Scheduler.SetIsPaused(true);
            }
        }

        protected override void AfterLoadUnitOnMaster(TUnit unit)
        {
            base.AfterLoadUnitOnMaster(unit);
            if (!unit.World.IsMultiPlayer && !unit.World.IsEditMode)
            {
                unit.World.Scheduler.SetIsPaused(true);
            }
        }

        /// <summary>
        /// Only a natural death resumes the scheduler, under the same single-player, non-edit
        /// conditions as the pause.
        /// </summary>
        public override void AfterKillNaturalDeathOnMaster(TUnit unit)
        {
            base.AfterKillNaturalDeathOnMaster(unit);
            if (!unit.World.IsMultiPlayer && !unit.World.IsEditMode)
            {
                unit.World.Scheduler.SetIsPaused(false);
            }
        }
    }

    #endregion TUnitTypeScenarioTip
}
