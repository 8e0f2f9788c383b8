/*
 * Runs a resource unit that hands out a quantity from a finite stock on a timed cycle, and can
 * change owner according to the moving units around it. Init registers the State, Quantity and
 * Stock int properties and builds four states. On each think the brain
 * TBrainDestructibleResourcePeriodic picks one of them from the State property and the stock, and
 * the exit callback of each timed state advances State from 0 to 1 to 2 and back to 0. The stock
 * is reduced when PreDistribution ends, and once it reaches 0 the brain switches to the Empty
 * state. Quantity and Stock start from template defaults after create or load, and the editor
 * refuses to save them unless both are positive.
 */
using Message.Unit;
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Geom;
using Common.Unit;
using Message.Interface;
using UnitTemplate.Common;

namespace UnitTemplate.UnitType
{
    public class TUnitTemplateDestructibleResourcePeriodic : TGenericUnitTypeFromTemplateWithPV<TUnitTemplateDataDestructibleResourcePeriodic>
    {
        /// <summary>
        /// State objects built once in Init and shared by every unit of this type; the brain
        /// returns them, so they are null until Init has run.
        /// </summary>
        private TStateType m_StateWait;
        private TStateType m_StatePreDistribution;
        private TStateType m_StatePostDistribution;
        private TStateType m_StateEmpty;

        public TStateType StateWait
        {
            get { return m_StateWait; }
        }
        public TStateType StatePreDistribution
        {
            get { return m_StatePreDistribution; }
        }
        public TStateType StatePostDistribution
        {
            get { return m_StatePostDistribution; }
        }
        public TStateType StateEmpty
        {
            get { return m_StateEmpty; }
        }

        public TUnitTemplateDestructibleResourcePeriodic()
        {
        }

        public TUnitTemplateDestructibleResourcePeriodic(TUnitTemplateDataDestructibleResourcePeriodic data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            :
            base(data, dicoFXToTimeInterval)
        {
        }

        #region common methods

        public override bool HasGroundCollision()
        {
            return true;
        }

        #endregion


        #region methods to complete

        public override void Init(IRessourceLoader ressourceLoader)
        {
            base.Init(ressourceLoader);

            // The resource is not a target for AI fire, stays visible while neutral and appears on
            // the minimap.
            this.ShouldAIShootAtIt = false;
            this.IsAlwaysVisibleIfNeutral = true;
            this.IsOnMinimap = true;

            TODX odx = TODX.GetSingleton();

            #region properties

            // PropertyTypeState, PropertyTypeQuantity and PropertyTypeStock read these back by the
            // fixed indices 2, 3 and 4, so adding or reordering properties here must keep those
            // indices in step.
            AddOrReUsePropertyInt(odx, "/CommonProperty/State", false, "State");
            AddOrReUsePropertyInt(odx, "/CommonProperty/Quantity", true, "Quantity Given Each Period");
            AddOrReUsePropertyInt(odx, "/CommonProperty/Stock", true, "Initial Total Quantity");

            #endregion

            #region states initialisation

            // Wait lasts WaitingTimeBetweenDistributions and on exit moves State from 0 to 1, so
            // the brain next selects PreDistribution.
            m_StateWait = AddState(odx, "Wait", "W", UnitTemplateData.RootDatabaseName + "/Wait", false);
            new StateType.TStateTypeBuilderWait(
                false,
                false,
                UnitTemplateData.WaitingTimeBetweenDistributions,
                this.Wait_OnExitOnMasterOrSlaveOnly
                ).Build(m_StateWait);

            // The pre and post distribution states last for the minimum duration of their FX; the
            // dictionary lookups need entries for PreDistributionFX and PostDistributionFX.
            m_StatePreDistribution = AddState(odx, "PreDistribution", "BS", UnitTemplateData.RootDatabaseName + "/PreDistribution", false);
            new StateType.TStateTypeBuilderWait(
                false,
                false,
                DicoFXToTimeInterval[UnitTemplateData.PreDistributionFX].MinDuration,
                this.PreDistribution_OnExitOnMasterOrSlaveOnly
                ).Build(m_StatePreDistribution);

            m_StatePostDistribution = AddState(odx, "PostDistribution", "AS", UnitTemplateData.RootDatabaseName + "/PostDistribution", false);
            new StateType.TStateTypeBuilderWait(
                false,
                false,
                DicoFXToTimeInterval[UnitTemplateData.PostDistributionFX].MinDuration,
                this.PostDistribution_OnExitOnMasterOrSlaveOnly
                ).Build(m_StatePostDistribution);

            m_StateEmpty = AddState(odx, "Empty", "E", UnitTemplateData.RootDatabaseName + "/Empty", false);
            // Empty is built with no duration and no exit callback, so it never changes State.
            new StateType.TStateTypeBuilderDoNothing(false, false).Build(m_StateEmpty);

            #endregion
        }

        /// <summary>
        /// State holds the cycle position: 0 waiting, 1 before distribution, 2 after distribution.
        /// </summary>
        public TPropertyTypeInt PropertyTypeState
        {
            get
            {
                return GetPropertyInt(2);
            }
        }
        public TPropertyTypeInt PropertyTypeQuantity
        {
            get
            {
                return GetPropertyInt(3);
            }
        }
        public TPropertyTypeInt PropertyTypeStock
        {
            get
            {
                return GetPropertyInt(4);
            }
        }

        protected override void AfterCreateUnitOnMaster(TUnit unit)
        {
            base.AfterCreateUnitOnMaster(unit);
            this.InitQuantityAndStock(unit);
        }

        protected override void AfterLoadUnitOnMaster(TUnit unit)
        {
            base.AfterLoadUnitOnMaster(unit);
            this.InitQuantityAndStock(unit);
        }

        /// <summary>
        /// Called after both create and load. On load the template defaults are only a start:
        /// TWorld.LoadSavedWorld then restores the saved Quantity and Stock over them (TUnit.Load).
        /// </summary>
        private void InitQuantityAndStock(TUnit unit)
        {
            (unit.FindProperty(this.PropertyTypeQuantity) as TPropertyInt).IntValue = UnitTemplateData.DefaultResourceQuantity;
            (unit.FindProperty(this.PropertyTypeStock) as TPropertyInt).IntValue = UnitTemplateData.DefaultResourceTotalStock;
        }

        public override bool CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
        {
            if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
            {
                // Both checks run only after the base check passes. A Stock of 0 would send the
                // unit straight to Empty on its first think, and a Quantity of 0 would never
                // reduce the stock.
                if ((unit.FindProperty(this.PropertyTypeQuantity) as TPropertyInt).IntValue <= 0)
                {
                    error = "Quantity property must be strictly positive";
                    return false;
                }
                if ((unit.FindProperty(this.PropertyTypeStock) as TPropertyInt).IntValue <= 0)
                {
                    error = "Stock property must be strictly positive";
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void InitOnMaster()
        {
            // Assigns the brain that chooses this type's states from State and Stock.
            Brain = new TBrainDestructibleResourcePeriodic();
        }

        #endregion

        public int GetState(TUnit unit)
        {
            return (unit.FindProperty(this.PropertyTypeState) as TPropertyInt).IntValue;
        }

        public void SetState(TUnit unit, int state)
        {
            (unit.FindProperty(this.PropertyTypeState) as TPropertyInt).IntValue = state;
        }

        private void Wait_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            // In edit mode State is not advanced, so a unit placed in the editor stays on the Wait
            // step.
            if (!unit.World.IsEditMode)
            {
                int stock = this.GetState(unit);
                // State 1 makes the brain pick PreDistribution on its next think, provided the
                // stock is not 0.
                this.SetState(unit, 1);
            }
        }

        private void PreDistribution_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            int stock = this.GetState(unit);
            // State is set to 2 first, so PostDistribution follows whatever the ownership and
            // stock steps below do.
            this.SetState(unit, 2);

            if (UnitTemplateData.CanProprietaryChange)
            {
                TPeople newOwner = null;
                bool neutralIfTrue = false;

                // Scans the unit grid inside a box around the resource sized from three times its
                // scaled radius; for example, scale 1 and radius 2 give a size of 6.
                foreach (TUnit other in unit.World.UnitGrid.Select(new TBoundingBox2D(unit.Position2D, unit.Scale * unit.UnitType.RetrieveRadius() * 3)))
                {
                    // if other alive, can move (avoids 0 pixel in base) and started and diff, get its owner without neutralising
                    if (!((TKillable)other).Killed && other.UnitType.IsShootable && other.Started && other != unit && other.UnitType.RetrieveSpeed(other) > 0)
                    {
                        // The first qualifying owner is taken, and a neutral one is replaced by
                        // any later owner. A second, different non-neutral owner marks the area as
                        // contested: units of A and B nearby change nothing, while units of A and
                        // a neutral owner give the resource to A.
                        if (newOwner == null || newOwner.IsNeutral())
                        {
                            newOwner = other.People;
                        }
                        else if (newOwner != other.People && !other.People.IsNeutral())
                        {
                            neutralIfTrue = true;
                        }
                    }
                }

                // Ownership changes only when one uncontested owner was found. If every qualifying
                // unit was neutral, newOwner is that neutral people, and the resource takes it on
                // when it differs from the current owner.
                if (newOwner != null && newOwner != unit.People && !neutralIfTrue)
                {
                    unit.People = newOwner;
                }
            }

            // but give to the people that want it the right to use stock
            if (!unit.People.IsNeutral())
            {
                int stock2 = (unit.FindProperty(this.PropertyTypeStock) as TPropertyInt).IntValue;
                int quantity = (unit.FindProperty(this.PropertyTypeQuantity) as TPropertyInt).IntValue;

                // Stock is reduced by Quantity and clamped at 0: with Stock 10 and Quantity 4 it
                // goes 10, 6, 2, then 0, since 4 exceeds 2. A neutral owner leaves the stock
                // untouched.
                if (stock2 > 0)
                {
                    if (quantity > stock2)
                    {
                        (unit.FindProperty(this.PropertyTypeStock) as TPropertyInt).IntValue = 0;
                    }
                    else
                    {
                        (unit.FindProperty(this.PropertyTypeStock) as TPropertyInt).IntValue = stock2 - quantity;
                    }
                }
            }
        }

        private void PostDistribution_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            int stock = this.GetState(unit);
            // Returning State to 0 restarts the cycle at Wait.
            this.SetState(unit, 0);
        }

        #region vision et collision

        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            isStaticGroundOccupation = false;
            // Ground occupation is never reported as static; light units are blocked only when the
            // template flag is set.
            isGroundBlockedForLightUnit = UnitTemplateData.IsGroundBlockedForLightUnit;

            // The GroundCollision string is parsed and scaled by DefaultSize; a missing or
            // unparseable string gives no collision polygon.
            if (UnitTemplateData.GroundCollision != null)
            {
                if (TPolygon2D.IsStringAPolygon(UnitTemplateData.GroundCollision))
                {
                    TPolygon2D polygon = TPolygon2D.ConvertStringToPolygon(UnitTemplateData.GroundCollision);
                    return polygon.Scale(this.UnitTemplateData.DefaultSize);
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        public override TPolygon2D_F RetrieveVisionBlockedPolygon(TUnit unit, out bool isVisionFullyBlocked)
        {
            isVisionFullyBlocked = false;

            if (UnitTemplateData.VisionBlockedPolygon != null)
            {
                if (TPolygon2D_F.IsStringAPolygon(UnitTemplateData.VisionBlockedPolygon))
                {
                    TPolygon2D_F polygon = TPolygon2D_F.ConvertStringToPolygon(UnitTemplateData.VisionBlockedPolygon);
                    // Full blocking is reported only when a vision polygon exists and parses;
                    // otherwise it stays false.
                    isVisionFullyBlocked = UnitTemplateData.IsVisionFullyBlocked;
                    return polygon.Scale(this.UnitTemplateData.DefaultSize);
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        #endregion
        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            // Listed with buildings in the selection categories.
            return EUnitTypeSelectionCategory.UnitBuilding;
        }
    }

    public class TBrainDestructibleResourcePeriodic : TBrain
    {
        public TBrainDestructibleResourcePeriodic()
        {
        }

        /// <summary>
        /// Stock is checked first: a stock of 0 means Empty whatever State holds. Otherwise State 0
        /// gives Wait, 1 gives PreDistribution and any other value gives PostDistribution. No state
        /// parameter is passed.
        /// </summary>
        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            // Properties are read through TUnitTemplateDestructibleResourcePeriodic, so this brain
            // expects units of that type.
            TPropertyInt propertyStock = unit.FindProperty((unit.UnitType as TUnitTemplateDestructibleResourcePeriodic).PropertyTypeStock) as TPropertyInt;
            int stock = propertyStock.IntValue;

            TUnitTemplateDestructibleResourcePeriodic unitType = unit.UnitType as TUnitTemplateDestructibleResourcePeriodic;
            stateParam = null;

            int stock2 = unitType.GetState(unit);
            if (stock == 0)
            {
                return unitType.StateEmpty;
            }
            else
            {
                if (stock2 == 0)
                {
                    return unitType.StateWait;
                }
                else if (stock2 == 1)
                {
                    return unitType.StatePreDistribution;
                }
                else
                {
                    return unitType.StatePostDistribution;
                }
            }
        }
    }
}
