/*
 * Cadaver units: the template data builds no unit type through CreateUnitType and shows a
 * transparent icon, while TUnitTypeCadaver is a hidden, unshootable, collision-free type marked as
 * a raisable cadaver. Init registers per-unit Time and FX properties and one state. That state
 * waits Time seconds, or sleeps when Time is not positive, and kills the unit when it exits, so
 * Time sets how long the cadaver lasts.
 */
using Common.CommandBase;
using Common.Geom;
using Common.Unit;

using Message.Unit;
using Message.Interface;

using Common.ODX;
using Message.Ressource;
using Common.Generic;
using Common.World;

namespace UnitTemplate.UnitType
{
    public class TUnitTemplateDataCadaver : TUnitTemplateData
    {
        #region Methods
        public TUnitTemplateDataCadaver()
            : base()
        {
            // Default footprint of 1 by 1 for cadaver data.
            this.DefaultSize = new TVector2D(1, 1);
        }

        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            // Returning null means this data yields no unit type through this path.
            return null;
        }

        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
        {
            return TImageConst.Transparent;
        }

        #endregion Methods
    }

    public class TUnitTypeCadaver: TGenericUnitTypeFromTemplate<TUnitTemplateDataCadaver>
    {
        #region Fields

        private TStateType m_State;

        #endregion Fields

        #region Properties

        public TStateType State
        {
            get
            {
                return this.m_State;
            }
        }

        public TPropertyTypeDouble PropertyTypeTime
        {
            get
            {
                // Reads the property type at index 0; Init adds Time before FX, so these indices
                // follow that order.
                return GetPropertyDouble(0);
            }
        }

        public TPropertyTypeInt PropertyTypeFX
        {
            get
            {
                return GetPropertyInt(1);
            }
        }
        #endregion Properties

        #region Methods

        public TUnitTypeCadaver()
            : base()
        {
        }

        public TUnitTypeCadaver(TUnitTemplateData data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval) : base(data, dicoFXToTimeInterval)
        {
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
            // Marks the unit as a cadaver that can be raised, while the flags above hide it from
            // selection and shooting.
            IsRaisableCadaver = true;

            this.AddOrReUsePropertyDouble(TODX.GetSingleton(), "/Cadaver/Time", false, "Time");
            this.AddOrReUsePropertyInt(TODX.GetSingleton(), "/Cadaver/FX", false, "FX");

            this.m_State = this.AddState(TODX.GetSingleton(), "State", "S", "/Cadaver/State", false);

            this.m_State.CreateWaitingCommandOnMasterOrSlaveOnly = See_CreateWaitingCommandFunction;
            this.m_State.OnExitOnMasterOrSlaveOnly = See_OnExitOnMasterOrSlaveOnly;
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            return EUnitTypeSelectionCategory.Polygon;
        }

        public override void InitOnMaster()
        {
        }

        private TCommand See_CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed)
        {
            // Time is read per unit and the elapsed-seconds argument is not used. Example: Time
            // 4.0 gives TCommandWait(4.0), while Time 0 or -1 gives TCommandSleep.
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
            // Leaving the state removes the cadaver itself.
            unit.Kill();
        }
        #endregion Methods
    }
}
