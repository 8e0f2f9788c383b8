/*
 * Holds the editor-configured data for scenery units and for a variant that adds a resource type
 * and quantity, along with the unit types built from that data. Each data class's CreateUnitType
 * override builds its matching unit type and passes itself and the FX time-interval dictionary to
 * the generic template base. The shared generic template turns the data's polygon strings into
 * ground-collision and vision-blocking shapes scaled by DefaultSize. It also marks the units as
 * neither selectable nor shootable and picks an editor selection category from
 * EditorSelectionLevel. The resource variant's overrides only forward to the base class.
 */
using Common;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Message.Interface;
using Message.Unit;
using UnitTemplate.Common;


namespace UnitTemplate.UnitType
{
    /// <summary>
    /// The ODX attributes on each field give the editor constraint and tooltip for that field. The
    /// unit type reads the values through its UnitTemplateData.
    /// </summary>
    [ODXDoc(Name = "Indestructible Scenery", Tip = "Only has impact on unit vision and movement.")]
    public class TUnitTemplateDataIndestructibleScenery : TUnitTemplateData
    {
        /// <summary>
        /// GetIconImageVer reads this. An image gives its id directly, and an FX gives an image
        /// derived from that FX.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Appearence")]
        public TImageOrFX ImageOrFX;

        /// <summary>
        /// Stored as a polygon string. RetrieveGroundCollision gives no polygon when this is null
        /// or does not parse as a polygon, and otherwise scales the polygon by DefaultSize.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsPolygon(Tip = "Ground occupation of unit.")]
        public string GroundCollision;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "Can light units pass through?")]
        public bool IsGroundBlockedForLightUnit;

        /// <summary>
        /// Follows the same null and parse rules as GroundCollision, but
        /// RetrieveVisionBlockedPolygon reads it.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsPolygon(Tip = "Vision occupation of unit.")]
        public string VisionBlockedPolygon;

        /// <summary>
        /// Only takes effect when VisionBlockedPolygon parses. Otherwise
        /// RetrieveVisionBlockedPolygon reports false.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "Can a unit seeing from inside and close to the border see outside?")]
        public bool IsVisionFullyBlocked;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "Add automatic shadow under all these units?")]
        public bool AddAutomaticShadow;

        /// <summary>
        /// SelectionCategory maps 0 to Scenery0 and any other value to Scenery1, so 1 gives
        /// Scenery1.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsIntBorne(Min = 0, Max = 1, Tip = "Selection Level in Editor (0=Normal, 1=Special)")]
        public int EditorSelectionLevel;

        [ODXAttribute]
        [ODXConstraintIsFXNullOrNotNull(Tip = "FX played when unit is dead, with same position/orientation/scale than dead unit, when unit is killed using map scripts.")]
        public int DeathFX;

        /// <summary>
        /// The resource-stable subclass overrides this so that its data builds a
        /// TUnitTemplateIndestructibleResourceStable instead.
        /// </summary>
        override protected TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateIndestructibleScenery(this, dicoFXToTimeInterval);
        }

        public override int GetDeathFX()
        {
            return DeathFX;
        }

        /// <summary>
        /// The unit argument is not used, so the icon depends only on ImageOrFX. ImageOrFX must be
        /// non-null here, which the field's not-null constraint requires.
        /// </summary>
        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
        {
            if (ImageOrFX.IsImage)
                return ImageOrFX.ImageIdVer;
            else
                return GetImageVerFromFX(ImageOrFX.FXIdVer, ressourceLoader);
        }
    }

    [ODXDoc(Name = "Indestructible Stable Resource", Tip = "Has impact on unit vision and movement. Increase a stable resource maximum.")]
    public class TUnitTemplateDataIndestructibleResourceStable : TUnitTemplateDataIndestructibleScenery
    {
        [ODXAttribute]
        [ODXConstraintIsResourceStable(Tip = "Resource type given to proprietary people.")]
        public int ResourceType;

        [ODXAttribute]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Resource quantity given to proprietary people.")]
        public int ResourceQuantity;

        /// <summary>
        /// Passes the derived data, so the generic template sees it typed as
        /// TUnitTemplateDataIndestructibleResourceStable.
        /// </summary>
        override protected TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateIndestructibleResourceStable(this, dicoFXToTimeInterval);
        }
    }

    /// <summary>
    /// The type parameter types UnitTemplateData as the concrete data class. Both scenery unit
    /// types share this collision, vision and selection logic.
    /// </summary>
    public class TUnitTemplateIndestructibleSceneryTemplate<T> : TGenericUnitTypeFromTemplate<T>
        where T : TUnitTemplateDataIndestructibleScenery
    {
        public TUnitTemplateIndestructibleSceneryTemplate()
        {
        }

        public TUnitTemplateIndestructibleSceneryTemplate(T data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }

        /// <summary>
        /// Reports true even when RetrieveGroundCollision returns null for a missing or unparsable
        /// polygon.
        /// </summary>
        public override bool HasGroundCollision()
        {
            return true;
        }

        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            if (UnitTemplateData.EditorSelectionLevel == 0)
                return EUnitTypeSelectionCategory.Scenery0;
            else
                return EUnitTypeSelectionCategory.Scenery1;
        }

        /// <summary>
        /// Sets the three flags without calling the base Init, so these units cannot be selected or
        /// shot, and they stay visible while neutral.
        /// </summary>
        override public void Init(IRessourceLoader ressourceLoader)
        {
            IsSelectionable = false;
            IsShootable = false;
            IsAlwaysVisibleIfNeutral = true;
        }

        public override void InitOnMaster()
        {
        }

        /// <summary>
        /// The polygon comes only from the template data, not from the unit.
        /// isStaticGroundOccupation is always false. For example, a parsed polygon with DefaultSize
        /// 2:2 is returned scaled by 2:2.
        /// </summary>
        public override TPolygon2D RetrieveGroundCollision(TUnit unitNotToUseExceptForPolygon, out bool isGroundBlockedForLightUnit, out bool isStaticGroundOccupation)
        {
            // Both out values are assigned before any return, as C# requires, including the
            // null-returning branches.
            isStaticGroundOccupation = false;
            isGroundBlockedForLightUnit = UnitTemplateData.IsGroundBlockedForLightUnit;

            if (UnitTemplateData.GroundCollision != null)
            {
                if (TPolygon2D.IsStringAPolygon(UnitTemplateData.GroundCollision))
                {
                    var poly = TPolygon2D.ConvertStringToPolygon(UnitTemplateData.GroundCollision);
                    return poly.Scale(UnitTemplateData.DefaultSize);
                }
                else
                    return null;
            }
            else
                return null;
        }

        public override TPolygon2D_F RetrieveVisionBlockedPolygon(TUnit unit, out bool isVisionFullyBlocked)
        {
            // Starts as false so that it stays false whenever no polygon is returned.
            isVisionFullyBlocked = false;
            if (UnitTemplateData.VisionBlockedPolygon != null)
            {
                if (TPolygon2D.IsStringAPolygon(UnitTemplateData.VisionBlockedPolygon))
                {
                    var poly = TPolygon2D_F.ConvertStringToPolygon(UnitTemplateData.VisionBlockedPolygon);
                    // The configured flag is copied only once the polygon has parsed.
                    isVisionFullyBlocked = UnitTemplateData.IsVisionFullyBlocked;
                    return poly.Scale(UnitTemplateData.DefaultSize);
                }
                else
                    return null;
            }
            else
                return null;
        }
    }

    /// <summary>
    /// Each override below only calls the base implementation.
    /// </summary>
    public class TUnitTemplateIndestructibleResourceStable : TUnitTemplateIndestructibleSceneryTemplate<TUnitTemplateDataIndestructibleResourceStable>
    {
        public TUnitTemplateIndestructibleResourceStable()
        {
        }

        public TUnitTemplateIndestructibleResourceStable(TUnitTemplateDataIndestructibleResourceStable data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }

        override protected void AfterCreateUnitOnMaster(TUnit unit)
        {
            base.AfterCreateUnitOnMaster(unit);
        }

        override protected void AfterLoadUnitOnMaster(TUnit unit)
        {
            base.AfterLoadUnitOnMaster(unit);
        }

        override protected void AfterLoadUnitOnSlave(TUnit unit)
        {
            base.AfterLoadUnitOnSlave(unit);
        }

        override protected void OnKillUnitOnMaster(TUnit unit)
        {
            base.OnKillUnitOnMaster(unit);
        }

        override protected void OnKillUnitOnSlave(TUnit unit)
        {
            base.OnKillUnitOnSlave(unit);
        }

        override public void OnPeopleChange(TUnit unit, TPeople oldPeople, TPeople newPeople)
        {
            base.OnPeopleChange(unit, oldPeople, newPeople);
        }
    }

    /// <summary>
    /// Plain scenery, built from TUnitTemplateDataIndestructibleScenery.CreateUnitType.
    /// </summary>
    public class TUnitTemplateIndestructibleScenery : TUnitTemplateIndestructibleSceneryTemplate<TUnitTemplateDataIndestructibleScenery>
    {
        public TUnitTemplateIndestructibleScenery()
        {
        }

        public TUnitTemplateIndestructibleScenery(TUnitTemplateDataIndestructibleScenery data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }
    }
}
