/*
 * Holds the editable template data of a scenery talker: its appearance, its ground and vision
 * polygons with their blocking flags, and whether an automatic shadow is added. The ODX attributes
 * mark the fields for TODX serialization and give the editor its constraints and tips.
 * CreateUnitType turns this data into a TUnitTemplateSceneryTalker and passes along the table from
 * FX to time interval. GetIconImageVer takes the icon version from the image, or for an FX derives
 * it through the base class and the resource loader.
 */
namespace UnitTemplate.UnitType
{
    using global::Common;
    using global::Common.Geom;
    using global::Common.Unit;
    using global::Common.ODX;
    using global::Common.Generic;
    using global::Common.CommandBase;
    using UnitTemplate.Common;

    [ODXDoc(Name = "Scenery Talker", Tip = "An indestructible scenery which can be used by Avatar.")]
    public class TUnitTemplateDataSceneryTalker : Message.Unit.TUnitTemplateData
    {
        /// <summary>
        /// Icon or animation of the unit
        /// </summary>
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Appearence")]
        [ODX]
        public TImageOrFX ImageOrFX;

        /// <summary>
        /// The form of the unit for ground collision
        /// </summary>
        [ODX]
        [ODXConstraintIsPolygon(Tip = "Ground occupation of unit.")]
        public string GroundCollision;

        /// <summary>
        /// Does it block passage of light units ?
        /// </summary>
        [ODX]
        [ODXConstraintIsBoolean(Tip = "Can light units pass through?")]
        public bool IsGroundBlockedForLightUnit;

        /// <summary>
        /// The form of the unit for vision occluding
        /// </summary>
        [ODX]
        [ODXConstraintIsPolygon(Tip = "Vision occupation of unit.")]
        public string VisionBlockedPolygon;

        [ODX]
        [ODXConstraintIsBoolean(Tip = "Can a unit seeing from inside and close to the border see outside?")]
        public bool IsVisionFullyBlocked;

        [ODX]
        [ODXConstraintIsBoolean(Tip = "Add automatic shadow under all these units?")]
        public bool AddAutomaticShadow;

        /// <summary>
        /// Each call builds a new unit type object bound to this data instance.
        /// </summary>
        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateSceneryTalker(this, dicoFXToTimeInterval);
        }

        /// <summary>
        /// unitOrNull is ignored, so every unit of this template shows the same icon.
        /// </summary>
        public override int GetIconImageVer(TUnit unitOrNull, Message.Interface.IRessourceLoader ressourceLoader)
        {
            if (ImageOrFX.IsImage)
            {
                return ImageOrFX.ImageIdVer;
            }
            else
            {
                return GetImageVerFromFX(ImageOrFX.FXIdVer, ressourceLoader);
            }
        }
    }
}
