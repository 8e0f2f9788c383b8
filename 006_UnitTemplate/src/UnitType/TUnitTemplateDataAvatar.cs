/*
 * Holds the editable settings of an avatar template: each ODX-attributed field is a value set in
 * the data editor, with its range or not-null rule given by its constraint attribute.
 * CreateUnitType turns the data into a runtime TUnitTemplateAvatar, IsOk rejects oversized
 * footprints, and IGetInitialCaracteristics exposes the starting stats.
 */
using System.Linq;
using Message.Ressource;
using Common.ODX;
using Common.Unit;
using UnitTemplate.Common;
using Message.Interface;
using Common.Avatar;

namespace UnitTemplate.UnitType
{
    [ODXDocAttribute(Name = "Avatar", Tip = "User Avatar.")]
    public class TUnitTemplateDataAvatar : TUnitTemplateDataWithPV, IGetInitialCaracteristics
    {
        [ODXConstraintIsImage(Tip = "User interface icon for unit.")]
        [ODXAttribute()]
        public int Icon = 0;

        [ODXAttribute()]
        [ODXConstraintIsFXFinite(Tip = "FX launched on unit when user gives order to unit.")]
        public int OrderFeedbackFX = 0;

        [ODXAttribute()]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Default Weapon GraphicCategory")]
        public TWeaponGraphicCategory DefaultWeaponGraphicCategory = null;

        [ODXAttribute()]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Default Weapon XPCategory")]
        public TWeaponXPCategory DefaultWeaponXPCategory = null;

        [ODXAttribute()]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "FX set when Avatar uses a sword.")]
        public TFXSet SwordFX = null;

        [ODXAttribute()]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "FX set when Avatar uses an axe.")]
        public TFXSet AxeFX = null;

        [ODXAttribute()]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "FX set when Avatar uses a bow.")]
        public TFXSet BowFX = null;

        [ODXAttribute()]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "FX set when Avatar uses magic.")]
        public TFXSet MagicFX = null;

        /// <summary>
        /// Per their tips, Strength and Intelligence add damage outside Arcade Mode while Damage is
        /// the Arcade base, so which field matters depends on the world's mode.
        /// </summary>
        [ODXAttribute()]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Additional Damage due to Avatar Strength, Not for Arcade Mode")]
        public int Strength;

        /// <summary>
        /// Bounded 0.1 to 10 by its constraint; GetSpeed returns it unchanged for every unit.
        /// </summary>
        [ODXAttribute()]
        [ODXConstraintIsDoubleBorne(Tip = "Movement speed.\nIndicative values:\n- Human: 1~3\n- Vehicle: 0.5~3\n", Min = 0.1, Max = 10)]
        public double Speed = 0;

        /// <summary>
        /// VisionRadius serves both as the vision radius given to the base type and as the vision
        /// range reported through IGetInitialCaracteristics.
        /// </summary>
        [ODXAttribute()]
        [ODXConstraintIsDoubleBorne(Tip = "Only units within this radius can be seen, from center of unit.", Min = 0.0, Max = 25.0)]
        public double VisionRadius;

        [ODXAttribute()]
        [ODXConstraintIsDoubleBorne(Tip = "Unit only moves to enemies within this radius, from center of unit.", Min = 1, Max = 12)]
        public double ReactionRadius;

        [ODXAttribute()]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Additional magic Damage due to Avatar Intelligence, Not for Arcade Mode.")]
        public int Intelligence;

        [ODXAttribute()]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Unit Agility, 5% bonus to injure per point.")]
        public int Agility = 0;

        [ODXAttribute()]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Unit base damage, Only for Arcade Mode.")]
        public int Damage;

        [ODXAttribute()]
        [ODXConstraintIsIntStrictlyPositive(Tip = "Unit initial Mana.")]
        public int Mana = 0;

        [ODXAttribute()]
        [ODXConstraintIsIntBorne(Tip = "Life points proportion recovered in one minute", Min = 0, Max = 100)]
        public int LifePointRecoveryPercentPerMinute = 0;

        [ODXAttribute()]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Bonus and Skill array.")]
        public TBonusAndSkillArray BonusAndSkillArray = null;

        [ODXAttribute()]
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Shadow description")]
        public TShadow Shadow = null;

        public TUnitTemplateDataAvatar()
        {

        }

        /// <summary>
        /// Every avatar unit gets the same icon, the Icon field; the unit and the loader are not
        /// consulted.
        /// </summary>
        public override int GetIconImageVer(TUnit unit, IRessourceLoader ressourceLoader)
        {
            return Icon;
        }

        public override double GetSpeed(TUnit unit)
        {
            return this.Speed;
        }

        public override double GetVisionRadius()
        {
            return this.VisionRadius;
        }


        public override bool IsALightUnit()
        {
            return true;
        }

        /// <summary>
        /// Adds a size rule after the base checks: either side of DefaultSize above 3 fails, so 4:2
        /// is rejected with a message while 3:3 passes. Base errors are returned unchanged.
        /// </summary>
        public override bool IsOk(out string error, IGetFXById getFXById, IGetResourceById getResourceByIdOrNull)
        {
            if (base.IsOk(out error, getFXById, getResourceByIdOrNull))
            {
                if (this.DefaultSize.X > 3 || this.DefaultSize.Y > 3)
                {
                    error = "DefaultSize is " + this.DefaultSize.ToString() + " but moving units should not exceed 3:3";
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each call builds a new TUnitTemplateAvatar from this data and the FX-to-time-interval
        /// map.
        /// </summary>
        protected override global::Common.Unit.TUnitType CreateUnitType(global::Common.Generic.TDictionary<int, global::Common.CommandBase.TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateAvatar(this, dicoFXToTimeInterval);
        }

        

        #region IGetInitialCaracteristics Members

        /// <summary>
        /// Starting values for the characteristics: the integers are returned as stored, life
        /// points come from the inherited LifePoints, and Mana is widened to double.
        /// </summary>
        public int GetStrength() { return this.Strength; }
        public int GetIntelligence() { return this.Intelligence; }
        public double GetPVMax() { return this.LifePoints; }
        public double GetManaMax() { return this.Mana; }
        public int GetAgility() { return this.Agility; }
        public double GetVisionRange() { return this.VisionRadius; }
        public int GetDamage() { return this.Damage; }

        #endregion
    }
}
