/*
 * Holds the editor-configured data for units that move, and a concrete Mover data class that adds
 * rest and move FX and builds a TUnitTemplateMover. The abstract base passes its configured icon,
 * speed, vision, furtivity and light-unit values to the engine through getter overrides. Its IsOk
 * runs the inherited validation first and then rejects sizes larger than 3 on either axis.
 */
using System;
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
using Math = System.Math;


namespace UnitTemplate.UnitType
{
    /// <summary>
    /// Abstract, so only derived data classes such as TUnitTemplateDataMover get used. The
    /// constraints on the numeric fields set the ranges the editor accepts.
    /// </summary>
    public abstract class TUnitTemplateDataMoverBase : TUnitTemplateDataWithPV
    {
        [ODXAttribute]
        [ODXConstraintIsImage(Tip = "User interface icon for unit.")]
        public int Icon;

        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "XP given to Avatar who kills it.")]
        public int XP;

        /// <summary>
        /// The editor accepts values from 0.1 to 10, and GetSpeed returns the value unchanged
        /// whatever the unit.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Min = 0.1, Max = 10, Tip = "Movement speed.\nIndicative values:\n- Human: 1~3\n- Vehicle: 0.5~3\n")]
        public double Speed;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Min = 0.0, Max = 15, Tip = "Only units within this radius can be seen, from center of unit.")]
        public double VisionRadius;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Min = 1.0, Max = 12, Tip = "Unit only moves to enemies within this radius, from center of unit.")]
        public double ReactionRadius;

        /// <summary>
        /// A value of 0 means no furtivity here. GetFurtivityRadius then falls back to the base
        /// value instead of returning 0.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleBorne(Min = 0.0, Max = 15, Tip = "Only enemy units within this radius can see the unit, or 0 if no furtivity.")]
        public double FurtivityRadius;

        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Unit Agility, 5% bonus to injure per point.")]
        public int Agility;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "Is unit light? It allows to pas through difficult terrain.")]
        public bool IsLightUnit;

        [ODXAttribute]
        [ODXConstraintIsFXFinite(Tip = "FX launched on unit when user gives order to unit.")]
        public int OrderFeedbackFX;

        [ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Armor or NULL.")]
        public TArmorCommon Armor;

        /// <summary>
        /// A percentage from 0 to 100 of life points per minute, so 0 means no recovery.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsIntBorne(Min = 0, Max = 100, Tip = "Life points proportion recovered in one minute")]
        public int LifePointRecoveryPercentPerMinute;

        [ODXAttribute]
        [ODXConstraintIsIntBorne(Min = 0, Max = 100, Tip = "Mana points proportion recovered in one minute")]
        public int ManaPointRecoveryPercentPerMinute;

        [ODXAttribute]
        [ODXConstraintIsListNullOrConstraintOK(Tip = "Additional skills.")]
        public TList<TSkill> SkillList;

        [ODXAttribute]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Shadow description")]
        public TShadow Shadow;

        [ODXAttribute]
        [ODXConstraintIsBoolean(Tip = "If TRUE, long path search are disabled")]
        public bool DisableLongPathfinding;

        /// <summary>
        /// Returns the configured Icon image for every unit, unlike scenery, which can derive its
        /// icon from an FX.
        /// </summary>
        public override int GetIconImageVer(TUnit unit, IRessourceLoader ressourceLoader)
        {
            return Icon;
        }

        public override double GetSpeed(TUnit unit)
        {
            return Speed;
        }

        public override double GetVisionRadius()
        {
            return VisionRadius;
        }

        public override double GetFurtivityRadius()
        {
            // Only an exact 0 triggers the fallback. Any other value in the 0 to 15 range is
            // returned as set.
            return FurtivityRadius == 0 ? base.GetFurtivityRadius() : FurtivityRadius;
        }

        public override bool IsALightUnit()
        {
            return IsLightUnit;
        }

        public override bool IsOk(out string error,
                                  IGetFXById getFXById,
                                  IGetResourceById getResourceByIdOrNull)
        {
            // The inherited checks run first. When they fail, their error is returned unchanged
            // and the size check is skipped.
            var ok = base.IsOk(out error, getFXById, getResourceByIdOrNull);
            if (ok)
            {
                // Each axis is checked on its own. For example, 4:2 fails because X is greater
                // than 3, while 3:3 passes.
                if (DefaultSize.X > 3 || DefaultSize.Y > 3)
                {
                    error = "DefaultSize is " + DefaultSize + " but moving units should not exceed 3:3";
                    return false;
                }
                // When this passes, error keeps whatever the base IsOk set.
                return true;
            }
            return false;
        }
    }

    [ODXDoc(Name = "Mover", Tip = "Can move and rest, and be injured or killed.")]
    public class TUnitTemplateDataMover : TUnitTemplateDataMoverBase
    {
        [ODXAttribute]
        [ODXConstraintIsFXInfinite(Tip = "FX played when unit is not doing anothing.")]
        public int RestFX;

        [ODXAttribute]
        [ODXConstraintIsFXInfinite(Tip = "FX played when unit is moving.")]
        public int MoveFX;

        /// <summary>
        /// Builds the mover unit type from this data and the FX time-interval dictionary.
        /// </summary>
        override protected TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateMover(this, dicoFXToTimeInterval);
        }
    }
}
