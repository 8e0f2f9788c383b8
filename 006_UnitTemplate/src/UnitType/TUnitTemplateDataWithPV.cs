/*
 * Adds life points, a death FX, an optional post-death action and selection flags to unit template
 * data, and provides the generic unit type that applies them. Init must run first: it registers
 * the PV and PVMax properties and stores the resource loader. After that, editor saves and unit
 * creation or load on the master fill both properties from LifePoints. When a unit dies naturally
 * on the master, the type runs the post-death action and may spawn a cadaver unit. On clients, a
 * rooted unit gets an FX that lasts until it is no longer rooted.
 */
namespace UnitTemplate.UnitType
{
    using System;
    using global::Common;
    using global::Common.Base;
    using global::Common.CommandBase;
    using global::Common.CommandIA;
    using global::Common.Generic;
    using global::Common.Helper;
    using global::Common.ODX;
    using global::Common.Unit;
    using Message;
    using Message.Base;
    using Message.Helper;
    using Message.Interface;
    using Message.Ressource;
    using Message.Unit;
    using UnitTemplate.Common;

    #region TUnitTemplateDataWithPV

    public abstract class TUnitTemplateDataWithPV : TUnitTemplateData
    {
        [ODXAttribute]
        [ODXConstraintIsFXNotNull(Tip = "FX played when unit is dead, with same position/orientation/scale than dead unit.")]
        public int DeathFX;

        /// <summary>
        /// Kept as a double in the editor but rounded to an int when it is written onto a unit.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Min = 1, Max = 10000, Tip = "Amount of damage unit can loose before being killed.\nIndicative values:\n- Human: 20~80\n- Vehicle: 50~300\n- Building: 100~10000\n")]
        public double LifePoints;

        [ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOKAttribute(Tip = "Action done after unit dies.")]
        public TPostDeathAction PostDeathAction; // not null if any action should be done after unit dies

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "If TRUE, do not generate raisable cadaver when dying.")]
        public bool DoNotGenerateRaisableCadaverWhenDying;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "If TRUE, unit is not selectionable by player.")]
        public bool IsNotSelectionableByPlayer;
    }

    #endregion

    #region TGenericUnitTypeFromTemplateWithPV

    /// <summary>
    /// TUnitTemplateDataWithPV is not "real" TUnitType, because we defer creation of TGenericUnitTypeFromTemplateWithPV when No LoadLib on Client side
    /// </summary>
    public abstract class TGenericUnitTypeFromTemplateWithPV<T> : TGenericUnitTypeFromTemplate<T>
        where T : TUnitTemplateDataWithPV
    {
        #region members

        /// <summary>
        /// Null until Init runs; LaunchRootFX_IFN casts it to IGetFXById to fetch the rooted FX.
        /// </summary>
        private IRessourceLoader m_RessourceLoader;

        internal IRessourceLoader RessourceLoader
        {
            get
            {
                return m_RessourceLoader;
            }
        }

        /// <summary>
        /// These getters read positions 0 and 1, and Init registers PV before PVMax, so the two
        /// must stay in step.
        /// </summary>
        public TPropertyTypeInt PropertyTypePV
        {
            get { return GetPropertyInt(0); }
        }

        public TPropertyTypeInt PropertyTypePVMax
        {
            get { return GetPropertyInt(1); }
        }

        #endregion

        #region construct

        public TGenericUnitTypeFromTemplateWithPV()
        {
        }

        public TGenericUnitTypeFromTemplateWithPV(TUnitTemplateData data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }

        #endregion

        protected virtual void InitPVAndMana(TUnit unit)
        {
            // Math.Round rounds halves to even, so 37.5 gives 38 and 36.5 gives 36.
            int intPV = Convert.ToInt32(Math.Round(UnitTemplateData.LifePoints));

            // Unit gets its Life Points (PV) to its stat max.
            TPropertyInt pv = unit.FindProperty(PropertyTypePV) as TPropertyInt;
            // Assumes the unit carries the properties registered in Init; otherwise the cast
            // yields null and this line throws.
            pv.IntValue = intPV;

            TPropertyInt pvMax = unit.FindProperty(PropertyTypePVMax) as TPropertyInt;
            // PV and PVMax get the same value, so every call leaves the unit at full life.
            pvMax.IntValue = intPV;
        }

        public override bool CheckAndCorrectBeforeSaveInEditor(TUnit unit, out string error)
        {
            // PV is reset only after the base check succeeds; on failure the base error is passed
            // on unchanged.
            if (base.CheckAndCorrectBeforeSaveInEditor(unit, out error))
            {
                InitPVAndMana(unit);
                return true;
            }

            return false;
        }

        protected override void AfterCreateUnitOnMaster(TUnit unit)
        {
            // The base runs first, then PV is set, so the base cannot overwrite the fresh values.
            base.AfterCreateUnitOnMaster(unit);
            InitPVAndMana(unit);
        }

        protected override void AfterLoadUnitOnMaster(TUnit unit)
        {
            base.AfterLoadUnitOnMaster(unit);
            // Any PV value the loaded unit carried is overwritten with the full LifePoints value.
            InitPVAndMana(unit);
        }

        public override void AfterKillNaturalDeathOnMaster(TUnit deadUnit)
        {
            // The post-death action runs before any cadaver is created.
            base.AfterKillNaturalDeathOnMaster(deadUnit);

            if (UnitTemplateData.PostDeathAction != null)
                UnitTemplateData.PostDeathAction.DoItOnMaster(deadUnit);

            // if FX played when killed is not None and unit is raisable
            if (UnitTemplateData.DeathFX != 0 && deadUnit.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier
                && !UnitTemplateData.DoNotGenerateRaisableCadaverWhenDying)
            {
                // All three conditions must hold: DeathFX is non-zero, the dead unit's type is in
                // the UnitSoldier category, and the opt-out flag is false. The cadaver template is
                // looked up by path on every such death.
                TUnitType cadaverTemplate = TODX.GetSingleton().ODXDatabase.GetObject<TUnitType>((TString)"/UTV/Cadaver");

                // Add a cadaver (just a visual clone) unit in our place
                TUnit cadaver = cadaverTemplate.CreateUnit(deadUnit.World, deadUnit.People, deadUnit.Position2D, deadUnit.Orientation2D, UnitTemplateData.DefaultSize.X, -1);

                // Init cadaver specific features
                TPropertyTypeInt cadaverFX = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeInt>((TString)"/Cadaver/FX");
                TPropertyInt propertyIntCadaver = cadaver.FindProperty(cadaverFX) as TPropertyInt;
                // The cadaver inherits the dead unit's DeathFX, which is non-zero here by the
                // condition above.
                propertyIntCadaver.IntValue = UnitTemplateData.DeathFX;

                TPropertyTypeDouble cadaverTime = TODX.GetSingleton().ODXDatabase.GetObject<TPropertyTypeDouble>((TString)"/Cadaver/Time");
                TPropertyDouble propertyDoubleCadaver = cadaver.FindProperty(cadaverTime) as TPropertyDouble;
                // Fixed value of 30 for every cadaver, independent of the template.
                propertyDoubleCadaver.DoubleValue = 30;

                // activate cadaver
                cadaver.Start();
            }
        }

        #region override

        public override void Init(IRessourceLoader ressourceLoader)
        {
            // The loader is stored before anything else, for later FX lookups.
            m_RessourceLoader = ressourceLoader;

            // init from template
            IsSelectionable = !UnitTemplateData.IsNotSelectionableByPlayer;

            // Every unit of these types is shootable and an AI target; only selectability comes
            // from the template.
            IsShootable = true;
            ShouldAIShootAtIt = true;

            IsAlwaysVisibleIfNeutral = false;

            // The order of these two calls fixes the positions read by PropertyTypePV and
            // PropertyTypePVMax.
            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/PV", false, "Life Points");
            AddOrReUsePropertyInt(TODX.GetSingleton(), "/CommonProperty/PVMax", false, "Max Life Points");
        }

        public override TDynamicInfo GetDynamicInfo(TUnit unitOrNull)
        {
            TDynamicInfo info = base.GetDynamicInfo(unitOrNull);

            // With a unit, current PV is shown against PVMax; without one, the raw template value
            // is shown unrounded, so LifePoints 37.5 shows 37.5 here but 38/38 on a unit.
            if (unitOrNull != null)
            {
                // display PV
                int pv = (unitOrNull.FindProperty(PropertyTypePV) as TPropertyInt).IntValue;
                int pvMax = (unitOrNull.FindProperty(PropertyTypePVMax) as TPropertyInt).IntValue;
                TDynamicInfoItemProportion dynamicInfoPV = new TDynamicInfoItemProportion(pv, pvMax);
                info.AddItem(TDynamicInfoKeyConst.PV, dynamicInfoPV);
            }
            else
            {
                TDynamicInfoItemValue dynamicInfoPV = new TDynamicInfoItemValue(UnitTemplateData.LifePoints);
                info.AddItem(TDynamicInfoKeyConst.PV, dynamicInfoPV);
            }

            return info;
        }

        protected void LaunchRootFX_IFN(TUnit unit)
        {
            // Three nested conditions must all hold: the unit is rooted, this world is not the
            // master, and game time is past 2 seconds.
            if (THelperRootMez.IsRooted(unit))
                if (!unit.World.IsMaster)
                    if (unit.World.Scheduler.GameTimeInSeconds > 2.0d)
                    {
                        // The unit is tagged with a TFreeValueRooted value before the FX starts.
                        unit.UnitType.SetFreeValue(unit, new TFreeValueRooted());

                        // Requires Init to have stored a loader that implements IGetFXById.
                        TCommand command = (m_RessourceLoader as IGetFXById).GetFX(TConst.GetSingleton().FX.UnitRooted);

                        TCommandWaitUntilCondition w = new TCommandWaitUntilCondition();
                        // The wait ends once NoMoreRooted reports true for the unit.
                        w.Condition = new TConditionCallFunctionWithUnit(NoMoreRooted);

                        // The FX command and the wait are combined into one command, which is
                        // handed to the unit.
                        TCommandConcurrent c = new TCommandConcurrent(command, w);

                        unit.UnitClientData.PlayFXOnUnit_IFP(c);
                    }
        }

        private bool NoMoreRooted(TUnit unit)
        {
            // Simply the negation of IsRooted, wrapped so it can serve as a unit condition.
            return THelperRootMez.IsRooted(unit) == false;
        }

        #endregion
    }

    #endregion
}
