/*
 * Defines an indestructible trap that periodically acts on nearby moving units. It has a template
 * data class and a unit type that cycles through three timed states. An int State property drives
 * the cycle: the brain maps 0 to Wait, 1 to PreShoot and anything else to PostShoot. Each state's
 * exit callback advances State (0→1→2→0), so the next think picks the next state. At PreShoot
 * exit, units touching the trapped surface receive the configured action, and each unit the action
 * affects gets a TFreeValueFXOnUnit carrying the target FX id.
 */
using System;
using Common.ODX;
using Common.Geom;
using Common.Unit;
using Common.World;
using Common.Helper;
using Common.Generic;
using Common.CommandBase;
using Message.Interface;
using Message.Unit;
using UnitTemplate.StateType;
using UnitTemplate.Common;

namespace UnitTemplate.UnitType
{
    //Item of ODT base
    [ODXDoc(Name = "Indestructible Periodic Action", Tip = "Periodically do an action on close units.")]
    public class TUnitTemplateDataIndestructiblePeriodicTrap : TUnitTemplateData
    {
        /// <summary>
        /// The looping FX shown between actions; it also supplies the icon through GetIconImageVer.
        /// </summary>
        [ODXConstraintIsFXInfinite(Tip = "FX between actions.")]
        [ODX]
        public int WaitFX;

        [ODXConstraintIsBoolean(Tip = "If TRUE, WaitFX is relaunched each cycle")]
        [ODX]
        public bool RelaunchWaitFXEachCycle;

        /// <summary>
        /// Constrained to 1–120 seconds; it is the duration of the Wait state built in Init.
        /// </summary>
        [ODXConstraintIsDoubleBorne(Min = 1, Max = 120, Tip = "Waiting time in seconds between actions.")]
        [ODX]
        public double WaitingTimeBetweenShots;

        /// <summary>
        /// Supplies the pre-shoot and post-shoot durations that time the PreShoot and PostShoot
        /// states.
        /// </summary>
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action FX parameters.")]
        [ODX]
        public TShootFX_PreAndPostFX ShootFX;

        [ODXConstraintIsFXFinite(Tip = "FX to launch on target units.")]
        [ODX]
        public int FXOnTargetUnit;

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Trapped surface.")]
        [ODX]
        public TSurface TrappedSurface;

        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Action to do on trapped units.")]
        [ODX]
        public TActionOnUnit ActionOnUnit;

        /// <summary>
        /// Defines the collision of the unit with the ground (polygon).
        /// If null, this unit has no ground collision.
        /// </summary>
        [ODXConstraintIsPolygon(Tip = "Ground occupation of unit.")]
        [ODX]
        public string GroundCollision;

        [ODXConstraintIsBoolean(Tip = "Can light units pass through?")]
        [ODX]
        public bool IsGroundBlockedForLightUnit;
        
        /// <summary>
        /// Defines the vision block shape of the unit, to prevent vision (polygon).
        /// If null, the unit has no vision block.
        /// </summary>
        [ODXConstraintIsPolygon(Tip="Vision occupation of unit.")]
        [ODX]
        public string VisionBlockedPolygon;

        /// <summary>
        /// Boolean specifying if the unit fully blocks the vision of other units. If true, units inside can't see outside.
        /// </summary>
        [ODXConstraintIsBoolean(Tip = "Can a unit seeing from inside and close to the border see outside?")]
        [ODX]
        public bool IsVisionFullyBlocked;

        /// <summary>
        /// Factory that builds the runtime unit type from this data together with the FX duration
        /// table.
        /// </summary>
        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval) { return new TUnitTemplateIndestructiblePeriodicTrap(this, dicoFXToTimeInterval); }

        /// <summary>
        /// The icon version is taken from WaitFX, not from a separate icon field.
        /// </summary>
        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
        {
            return base.GetImageVerFromFX(WaitFX, ressourceLoader);
        }
    }


    //Item Base
    public class TUnitTemplateIndestructiblePeriodicTrap : TGenericUnitTypeFromTemplate<TUnitTemplateDataIndestructiblePeriodicTrap>
    {
        /// <summary>
        /// Set in Init and read by the brain through the getters below.
        /// </summary>
        private TStateType m_StateWait;
        private TStateType m_StatePreShoot;
        private TStateType m_StatePostShoot;

        public TStateType StateWait { get { return m_StateWait; } }
        public TStateType StatePreShoot { get { return m_StatePreShoot; } }
        public TStateType StatePostShoot { get { return m_StatePostShoot; } }

        public TUnitTemplateIndestructiblePeriodicTrap() : base() { }
        public TUnitTemplateIndestructiblePeriodicTrap(TUnitTemplateDataIndestructiblePeriodicTrap data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        { }

        /// <summary>
        /// Always reports ground collision; RetrieveGroundCollision may still return null when no
        /// valid polygon is set.
        /// </summary>
        public override bool HasGroundCollision()
        {
            return true;
        }

        public override void Init(IRessourceLoader ressourceLoader)
        {
            base.Init(ressourceLoader);

            // The trap cannot be selected or shot, and stays visible when neutral.
            IsSelectionable = false;
            IsShootable = false;
            IsAlwaysVisibleIfNeutral = true;

            TODX ODX = TODX.GetSingleton();
            // The State property that drives the cycle; PropertyTypeState reads it back by index
            // 0.
            AddOrReUsePropertyInt(ODX, "/CommonProperty/State", false, "State");


            m_StateWait = AddState(ODX, "Wait", "W", UnitTemplateData.RootDatabaseName + "/Wait", false);
            // Every state is a plain wait whose exit callback advances State. Only the duration
            // differs: the configured interval here, and shoot FX durations for the other two.
            new TStateTypeBuilderWait(false, false, UnitTemplateData.WaitingTimeBetweenShots, Wait_OnExitOnMasterOrSlaveOnly).Build(m_StateWait);

            m_StatePreShoot = AddState(ODX, "PreShoot", "BS", UnitTemplateData.RootDatabaseName + "/PreShoot", false);
            new TStateTypeBuilderWait(false, false, UnitTemplateData.ShootFX.DurationPreShoot(DicoFXToTimeInterval), PreShoot_OnExitOnMasterOrSlaveOnly).Build(m_StatePreShoot);

            m_StatePostShoot = AddState(ODX, "PostShoot", "AS", UnitTemplateData.RootDatabaseName + "/PostShoot", false);
            new TStateTypeBuilderWait(false, false, UnitTemplateData.ShootFX.DurationPostShoot(DicoFXToTimeInterval), PostShoot_OnExitOnMasterOrSlaveOnly).Build(m_StatePostShoot);

        }
        public TPropertyTypeInt PropertyTypeState { get { return GetPropertyInt(0); } }

        /// <summary>
        /// Returns the ground polygon scaled by DefaultSize. A null or unparsable string yields
        /// null, meaning no ground collision. The occupation is always reported as non-static.
        /// </summary>
        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            isStaticGroundOccupation = false;
            isGroundBlockedForLightUnit = UnitTemplateData.IsGroundBlockedForLightUnit;
            if (UnitTemplateData.GroundCollision != null)
            {
                if (TPolygon2D.IsStringAPolygon(UnitTemplateData.GroundCollision))
                {
                    TPolygon2D output = TPolygon2D.ConvertStringToPolygon(UnitTemplateData.GroundCollision);
                    return output.Scale(UnitTemplateData.DefaultSize);
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// isVisionFullyBlocked takes the data value only when a valid polygon is parsed; otherwise
        /// it stays false and null is returned.
        /// </summary>
        public override TPolygon2D_F RetrieveVisionBlockedPolygon(TUnit unit, out bool isVisionFullyBlocked)
        {
            isVisionFullyBlocked = false;
            if (UnitTemplateData.VisionBlockedPolygon != null)
            {
                if (TPolygon2D.IsStringAPolygon(UnitTemplateData.VisionBlockedPolygon))
                {
                    TPolygon2D_F output = TPolygon2D_F.ConvertStringToPolygon(UnitTemplateData.VisionBlockedPolygon);
                    isVisionFullyBlocked = UnitTemplateData.IsVisionFullyBlocked;
                    return output.Scale((TVector2D_F)UnitTemplateData.DefaultSize);
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        public override void InitOnMaster()
        {
            Brain = new TBrainIndestructiblePeriodicTrap();
        }

        #region private method
        public int GetState(TUnit unit)
        {
            // Reads the cycle step (0 wait, 1 pre-shoot, 2 or more post-shoot) that the brain maps
            // to a state.
            return ((TPropertyInt)unit.FindProperty(PropertyTypeState)).IntValue;
        }
        public void SetState(TUnit unit, int state)
        {
            ((TPropertyInt)unit.FindProperty(PropertyTypeState)).IntValue = state;
        }

        /// <summary>
        /// In edit mode the state is not advanced, so the trap stays in Wait inside the editor.
        /// </summary>
        private void Wait_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            if (unit.World.IsEditMode == false)
            {
                GetState(unit);
                SetState(unit, 1);
            }
        }
        private void PreShoot_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            GetState(unit);
            SetState(unit, 2);

            // The surface's bounding box is a broad pass on the unit grid. Candidates must be
            // alive, shootable, started and have positive speed, so units with zero speed are
            // never hit. Only units that truly intersect the surface are hit.
            TListStruct10<TUnit> unitList = new TListStruct10<TUnit>();
            unit.World.UnitGrid.Select(UnitTemplateData.TrappedSurface.GetBoundingBox(unit), ref unitList);
            for (int i = 0; i < unitList.Count; ++i)
            {
                TUnit targetUnit = unitList[i];
                if (targetUnit.Killed == false && targetUnit.UnitType.IsShootable && targetUnit.Started && targetUnit.UnitType.RetrieveSpeed(targetUnit) > 0)
                {
                    if (UnitTemplateData.TrappedSurface.Intersect(unit, targetUnit))
                    {
                        HitUnit(unit, targetUnit);
                    }
                }
            }
        }

        private void HitUnit(TUnit unit, TUnit targetUnit)
        {
            // The FX is attached only when the action reports it was applied.
            bool isActionDone = UnitTemplateData.ActionOnUnit.DoIt(unit, targetUnit);
            if (isActionDone)
            {
                targetUnit.UnitType.SetFreeValue(targetUnit, new TFreeValueFXOnUnit(UnitTemplateData.FXOnTargetUnit));
            }
        }

        private void PostShoot_OnExitOnMasterOrSlaveOnly(TUnit unit)
        {
            // Resets State to 0 so the next think returns to Wait and the cycle repeats.
            GetState(unit);
            SetState(unit, 0);
        }
        #endregion
    }

    /// <summary>
    /// Stateless brain: the state choice depends only on the State property, and it never passes a
    /// state parameter.
    /// </summary>
    public class TBrainIndestructiblePeriodicTrap : TBrain
    {
        public TBrainIndestructiblePeriodicTrap()
            : base()
        { }

        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTemplateIndestructiblePeriodicTrap unitType = unit.UnitType as TUnitTemplateIndestructiblePeriodicTrap;

            stateParam = null;
            int state = unitType.GetState(unit);

            if (state == 0)
            {
                return unitType.StateWait;
            }
            else if (state == 1)
            {
                return unitType.StatePreShoot;
            }
            else
            {
                return unitType.StatePostShoot;
            }
        }
    }

    /// <summary>
    /// A free value set on a hit unit; it carries the FX id taken from FXOnTargetUnit.
    /// </summary>
    public class TFreeValueFXOnUnit : TSuper
    {
        [ODX]
        public int IdFXVer;

        /// <summary>
        /// Leaves IdFXVer at 0.
        /// </summary>
        public TFreeValueFXOnUnit()
            : base()
        { }
        public TFreeValueFXOnUnit(int idFXVer)
        {
            IdFXVer = idFXVer;
        }
    }
}
