/*
 * Defines destructible scenery: template data for plain scenery and for a variant that also
 * carries a stable resource, and the runtime unit types built from them. Each data class's
 * CreateUnitType returns the matching runtime type, passing itself and the FX duration map. The
 * generic TUnitTemplateDestructibleSceneryTemplate holds the shared behaviour and is typed by its
 * data class, so it can read the polygons, blocking flags and editor level. It reports ground
 * collision, keeps units visible while neutral, and turns the polygon strings into shapes scaled
 * by DefaultSize. The two concrete types only choose the data type, and the resource one also puts
 * itself in the building selection category.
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
    [ODXDocAttribute(Name = "Destructible Scenery", Tip = "Has impact on unit vision and movement, but can be destroyed.")]
    public class TUnitTemplateDataDestructibleScenery : TUnitTemplateDataWithPV
    {
        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOKAttribute(Tip = "Appearence")]
        public TImageOrFX ImageOrFX;

        /// <summary>
        /// Polygon in string form; the unit type parses it and scales it by DefaultSize, and a null
        /// or unparseable value gives no ground collision.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsPolygonAttribute(Tip = "Ground occupation of unit.")]
        public string GroundCollision;

        [ODXConstraintIsBooleanAttribute(Tip = "Can light units pass through?")]
        [ODXAttribute]
        public bool IsGroundBlockedForLightUnit;

        [ODXConstraintIsPolygonAttribute(Tip = "Vision occupation of unit.")]
        [ODXAttribute]
        public string VisionBlockedPolygon;

        /// <summary>
        /// Reported only when VisionBlockedPolygon parses; without a polygon the unit type reports
        /// false.
        /// </summary>
        [ODXConstraintIsBooleanAttribute(Tip = "Can a unit seeing from inside and close to the border see outside?")]
        [ODXAttribute]
        public bool IsVisionFullyBlocked;

        [ODXAttribute]
        [ODXConstraintIsBooleanAttribute(Tip = "Add automatic shadow under all these units?")]
        public bool AddAutomaticShadow;

        [ODXAttribute]
        [ODXConstraintIsImageAttribute(Tip = "User interface icon for unit.")]
        public int Icon;

        /// <summary>
        /// Only 0 selects Scenery0; the unit type maps any other value to Scenery1.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsIntBorneAttribute(Tip = "Selection Level in Editor (0=Normal, 1=Special)", Min = 0, Max = 1)]
        public int EditorSelectionLevel;

        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateDestructibleScenery(this, dicoFXToTimeInterval);
        }

        public override int GetIconImageVer(TUnit unit, IRessourceLoader ressourceLoader)
        {
            return Icon;
        }
    }

    /// <summary>
    /// Inherits all scenery fields, so a stable resource has the same appearance, collision and
    /// vision settings; CreateUnitType is overridden so it builds the resource unit type instead of
    /// plain scenery.
    /// </summary>
    [ODXDocAttribute(Name = "Destructible Stable Resource", Tip = "Has impact on unit vision and movement. Increase a stable resource maximum. Can be destroyed.")]
    public class TUnitTemplateDataDestructibleResourceStable : TUnitTemplateDataDestructibleScenery
    {
        [ODXConstraintIsResourceStableAttribute(Tip = "Resource type given to proprietary people.")]
        [ODXAttribute]
        public int ResourceType;

        [ODXAttribute]
        [ODXConstraintIsIntStrictlyPositiveAttribute(Tip = "Resource quantity given to proprietary people.")]
        public int ResourceQuantity;

        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateDestructibleResourceStable(this, dicoFXToTimeInterval);
        }
    }

    /// <summary>
    /// Generic over the data class, so UnitTemplateData is typed as the scenery data or a subclass;
    /// both concrete unit types below reuse this logic.
    /// </summary>
    public class TUnitTemplateDestructibleSceneryTemplate<T> : TGenericUnitTypeFromTemplateWithPV<T> where T : TUnitTemplateDataDestructibleScenery
    {
        public TUnitTemplateDestructibleSceneryTemplate()
        {
        }

        public TUnitTemplateDestructibleSceneryTemplate(T data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            :
            base(data, dicoFXToTimeInterval)
        {
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            int val = UnitTemplateData.EditorSelectionLevel;
            if (val == 0)
            {
                return EUnitTypeSelectionCategory.Scenery0;
            }
            else
            {
                return EUnitTypeSelectionCategory.Scenery1;
            }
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

            // Keeps scenery visible while neutral, after the base initialisation has run.
            this.IsAlwaysVisibleIfNeutral = true;
        }

        /// <summary>
        /// Sets no Brain, unlike the periodic resource type, which assigns one here.
        /// </summary>
        public override void InitOnMaster()
        {
        }

        #endregion

        #region vision et collision

        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            // Ground occupation is never reported as static; light units are blocked only when
            // IsGroundBlockedForLightUnit is set.
            isStaticGroundOccupation = false;
            isGroundBlockedForLightUnit = UnitTemplateData.IsGroundBlockedForLightUnit;

            if (UnitTemplateData.GroundCollision != null)
            {
                // A string that is not a polygon yields null, the same as a missing one, so bad
                // data removes the collision instead of failing.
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
            // Starts false so that a missing or invalid polygon never reports full blocking.
            isVisionFullyBlocked = false;

            if (UnitTemplateData.VisionBlockedPolygon != null)
            {
                if (TPolygon2D_F.IsStringAPolygon(UnitTemplateData.VisionBlockedPolygon))
                {
                    TPolygon2D_F polygon = TPolygon2D_F.ConvertStringToPolygon(UnitTemplateData.VisionBlockedPolygon);
                    isVisionFullyBlocked = UnitTemplateData.IsVisionFullyBlocked;
                    // Scaling by DefaultSize lets the same polygon string fit templates of
                    // different sizes.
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
    }

    public class TUnitTemplateDestructibleResourceStable : TUnitTemplateDestructibleSceneryTemplate<TUnitTemplateDataDestructibleResourceStable>
    {
        public TUnitTemplateDestructibleResourceStable()
        {
        }

        public TUnitTemplateDestructibleResourceStable(TUnitTemplateDataDestructibleResourceStable data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            :
            base(data, dicoFXToTimeInterval)
        {
        }

        #region resource

        /// <summary>
        /// These overrides only delegate to the base class, so a stable resource acts like its base
        /// on create, load, kill and owner change.
        /// </summary>
        protected override void AfterCreateUnitOnMaster(TUnit unit)
        {
            base.AfterCreateUnitOnMaster(unit);
        }

        protected override void AfterLoadUnitOnMaster(TUnit unit)
        {
            base.AfterLoadUnitOnMaster(unit);
        }

        protected override void AfterLoadUnitOnSlave(TUnit unit)
        {
            base.AfterLoadUnitOnSlave(unit);
        }

        protected override void OnKillUnitOnMaster(TUnit unit)
        {
            base.OnKillUnitOnMaster(unit);
        }

        protected override void OnKillUnitOnSlave(TUnit unit)
        {
            base.OnKillUnitOnSlave(unit);
        }

        public override void OnPeopleChange(TUnit unit, TPeople oldPeople, TPeople newPeople)
        {
            base.OnPeopleChange(unit, oldPeople, newPeople);
        }

        #endregion

        /// <summary>
        /// Listed with buildings rather than in a scenery category, so EditorSelectionLevel does
        /// not affect its selection category.
        /// </summary>
        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            return EUnitTypeSelectionCategory.UnitBuilding;
        }
    }

    /// <summary>
    /// Plain scenery: takes every behaviour from the generic template, using the base scenery data
    /// class.
    /// </summary>
    public class TUnitTemplateDestructibleScenery : TUnitTemplateDestructibleSceneryTemplate<TUnitTemplateDataDestructibleScenery>
    {
        public TUnitTemplateDestructibleScenery()
        {
        }

        public TUnitTemplateDestructibleScenery(TUnitTemplateDataDestructibleScenery data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            :
            base(data, dicoFXToTimeInterval)
        {
        }
    }
}
