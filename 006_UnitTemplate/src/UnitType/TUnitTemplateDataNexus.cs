/*
 * Holds the editable settings of a nexus unit template. Each public field carries an ODXAttribute
 * plus a constraint attribute that sets the kind of value allowed and the tooltip shown for it.
 * CreateUnitType builds the runtime TUnitTemplateNexus from this object and the
 * FX-to-time-interval dictionary it receives. The icon and vision radius overrides return the
 * stored fields as they are.
 */
using Common;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Interface;
using Common.Lib;
using Common.ODX;
using Message.Unit;
using System;
using Message.Interface;
using UnitTemplate.CommandScript;
using Common.Unit;
using Common.Avatar;

namespace UnitTemplate.UnitType
{
    //////////////////////////////////////////////////////////////////////////////////
    [ODXDoc(Name = "Nexus", Tip = "Spawn units.")]
    public class TUnitTemplateDataNexus : TUnitTemplateData
    {

        [ODXAttribute]
        [ODXConstraintIsImage(Tip = "User interface icon for unit.")]
        public int Icon;
        [ODXAttribute]
        [ODXConstraintIsPolygon(Tip = "Ground occupation of unit.")]        
        public String GroundCollision;
        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "Can light units pass through?")]
        public bool IsGroundBlockedForLightUnit;

        [ODXAttribute]
        [ODXConstraintIsPolygon(Tip = "Vision occupation of unit.")]
        public String VisionBlockedPolygon;
        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "Can a unit seeing from inside and close to the border see outside?")]
        public bool IsVisionFullyBlocked;

        /// <summary>
        /// The constraint limits the radius to the range 0 to 15, measured from the unit's center.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Min = 0.0, Max = 15, Tip = "Only units within this radius can be seen, from center of unit.")]
        public double VisionRadius;

        [ODXAttribute]
        [ODXConstraintIsFXInfinite(Tip = "FX when waiting.")]
        public int DoNothingFX;
        [ODXAttribute]
        [ODXConstraintIsFXInfinite(Tip = "FX when no more units left to build.")]
        public int EmptyFX;
        [ODXAttribute]
        [ODXConstraintIsFXInfinite(Tip = "FX when building.")]
        public int BuildFX;
        [ODXAttribute]
        [ODXConstraintIsFXInstantaneous(Tip = "FX when spawning a built unit.")]
        public int SpawnFX;
        [ODXAttribute]
        [ODXConstraintIsFXInstantaneous(Tip = "FX when nexus is captured.")]
        public int FactionChangeFX;
        /// <summary>
        /// Unlike MinimapDescriptor and BuildDescriptor, this surface is constrained to be non-null
        /// and valid.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Detection surface.")]
        public UnitTemplate.Common.TSurface DetectionSurface;
        [ODXAttribute]
        [ODXConstraintIsFXInfinite(Tip = "FX toplay on Rally Point.")]
        public int RallyPointFX;
        /// <summary>
        /// May be left null; if it is set, it must pass its own constraints.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Minimap Descriptor")]
        public TMinimapDescriptor MinimapDescriptor;

        [ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Default BuildDescriptor")]
        public TBuildDescriptor BuildDescriptor;


        //----------------------------------------------------------------------------
        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            // The new unit type receives this data object and the FX timing dictionary, so edits
            // to the fields reach the nexus through this call.
            return new TUnitTemplateNexus(this, dicoFXToTimeInterval);
        }
        //----------------------------------------------------------------------------
        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader) { return Icon; }
        //----------------------------------------------------------------------------
        public override double GetVisionRadius() { return VisionRadius; }
    }
}
