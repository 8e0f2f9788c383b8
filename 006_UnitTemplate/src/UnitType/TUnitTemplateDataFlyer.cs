/*
 * Holds the editable settings of a flying unit template and exposes them to the runtime unit type
 * through overrides. The ODX attributes on each public field set how the value is documented and
 * bounded for editing, such as the 0.1 to 10 range on Speed. The getter overrides return the
 * stored fields directly and ignore the unit passed in, so every unit built from one template
 * shares the same icon, speed and vision. IsOk adds a footprint limit on top of the base
 * validation. CreateUnitType builds the runtime TUnitTemplateFlyer that receives this data.
 */
using Message.Unit;
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Geom;
using Common.Unit;
using Message.Interface;
using UnitTemplate.StateType;
using UnitTemplate.Common;

namespace UnitTemplate.UnitType
{
    [ODXDocAttribute(Name = "Flyer", Tip = "Can move and rest, and be injured or killed.")]
    public class TUnitTemplateDataFlyer : TUnitTemplateDataWithPV
    {
        [ODXConstraintIsImageAttribute(Tip = "User interface icon for unit.")]
        [ODXAttribute]
        public int Icon;

        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZeroAttribute(Tip = "XP given to Avatar who kills it.")]
        public int XP;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorneAttribute(Min = 0.1, Max = 10, Tip = "Movement speed.\nIndicative values:\n- Human: 1~3\n- Vehicle: 0.5~3\n")]        
        public double Speed;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorneAttribute(Min = 0.0, Max = 15, Tip = "Only units within this radius can be seen, from center of unit.")]
        public double VisionRadius;

        [ODXAttribute]
        [ODXConstraintIsDoubleBorneAttribute(Min = 1, Max = 12, Tip = "Unit only moves to enemies within this radius, from center of unit.")]
        public double ReactionRadius;

        /// <summary>
        /// Zero is the documented value for no furtivity; GetFurtivityRadius treats it as a signal
        /// to use the base value rather than as a radius.
        /// </summary>
        [ODXAttribute]
        [ODXConstraintIsDoubleBorneAttribute(Min = 0.0, Max = 15, Tip = "Only enemy units within this radius can see the unit, or 0 if no furtivity.")]
        public double FurtivityRadius;

        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZeroAttribute(Tip = "Unit Agility, 5% bonus to injure per point.")]
        public int Agility;

        [ODXAttribute]
        [ODXConstraintIsFXFiniteAttribute(Tip = "FX launched on unit when user gives order to unit.")]
        public int OrderFeedbackFX;

        [ODXConstraintIsObjectNullOrConstraintOKAttribute(Tip = "Armor or NULL.")]
        [ODXAttribute]
        public TArmorCommon Armor;

        [ODXAttribute]
        [ODXConstraintIsIntBorneAttribute(Tip = "Life points proportion recovered in one minute", Min = 0, Max = 100)]
        public int LifePointRecoveryPercentPerMinute;

        [ODXAttribute]
        [ODXConstraintIsIntBorneAttribute(Tip = "Mana points proportion recovered in one minute", Min = 0, Max = 100)]
        public int ManaPointRecoveryPercentPerMinute;

        [ODXConstraintIsObjectNullOrConstraintOKAttribute(Tip = "Shadow description")]
        [ODXAttribute]
        public TShadow Shadow;

        [ODXAttribute]
        [ODXConstraintIsFXInfiniteAttribute(Tip = "FX played when unit is not doing anothing.")]
        public int RestFX;

        [ODXAttribute]
        [ODXConstraintIsFXInfiniteAttribute(Tip = "FX played when unit is moving.")]
        public int FlyFX;

        public override int GetIconImageVer(TUnit unit, IRessourceLoader ressourceLoader)
        {
            // The unit and loader are not consulted, so every flyer of this template shows the
            // same icon.
            return Icon;
        }

        #region speed

        public override double GetSpeed(TUnit unit)
        {
            return Speed;
        }
        #endregion

        #region vision

        public override double GetVisionRadius()
        {
            return this.VisionRadius;
        }

        public override double GetFurtivityRadius()
        {
            // Zero defers to the base class instead of returning 0, so a template without
            // furtivity keeps whatever radius the base gives; any positive value, up to the bound
            // of 15, replaces it.
            if (FurtivityRadius == 0)
            {
                return base.GetFurtivityRadius();
            }
            else
            {
                return FurtivityRadius;
            }
        }

        #endregion

        /// <summary>
        /// Reports every flyer as light, which matters wherever scenery reports whether its ground
        /// is blocked for light units.
        /// </summary>
        public override bool IsALightUnit()
        {
            return true;
        }

        public override bool IsOk(out string error, IGetFXById getFXById, IGetResourceById getResourceByIdOrNull)
        {
            // The base checks run first and their error is kept; the size rule below is tested
            // only once they pass, so at most one error message comes back.
            if (base.IsOk(out error, getFXById, getResourceByIdOrNull))
            {
                // Either dimension above 3 fails: a DefaultSize of 4:2 is rejected, while 3:3
                // passes.
                if (DefaultSize.X > 3 || DefaultSize.Y > 3)
                {
                    error = "DefaultSize is " + DefaultSize.ToString() + " but moving units should not exceed 3:3";
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        #region move

        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            // Passes this data and the FX duration map on to the runtime flyer type.
            return new TUnitTemplateFlyer(this, dicoFXToTimeInterval);
        }
        #endregion
    }
}
