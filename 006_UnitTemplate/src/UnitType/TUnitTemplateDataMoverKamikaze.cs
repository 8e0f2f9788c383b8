using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.UnitType
{
    /// <summary>
    /// This class is used to describe any moving unit.
    /// Side can be supercontrolled by special unit and destroyed by enemy.
    /// Attack by hitting, getting in touch (and taking damage back).
    /// </summary>
    [ODXDoc(Name = "Mover kamikaze", Tip = "Can move and rest and commit suicide, injuring target.")]
    public class TUnitTemplateDataMoverKamikaze : TUnitTemplateDataMoverBase
    {
        [ODXConstraintIsFXInfinite(Tip = "FX played when unit is not doing anothing.")]
        [ODXAttribute]
        public int RestFX;

        [ODXConstraintIsFXInfinite(Tip = "FX played when unit is moving.")]
        [ODXAttribute]
        public int MoveFX;

        [ODXConstraintIsFXConstant(Tip = "FX for suicide, before damage.")]
        [ODXAttribute]
        public int SuicideFX;

        /// <summary>
        /// The radius is measured from the center of the shooter to the border of the target, so
        /// larger targets can be hit from farther away.
        /// </summary>
        [ODXConstraintIsDoubleBorne(Min = 0.1, Max = 15.0, Tip = "Only units within this radius can be targetted, from center of shooting unit to border of target.")]
        [ODXAttribute]
        public double ShootRadius;

        [ODXConstraintIsDoubleBorne(Min = 1, Max = 10000, Tip = "Damage amount applied to target unit.")]
        [ODXAttribute]
        public double Damage;

        /// <summary>
        /// This percentage is applied to Damage; for example, a damage of 100 with 20 percent gives
        /// a random spread of 20 around it.
        /// </summary>
        [ODXConstraintIsDoubleBorne(Min = 0, Max = 100, Tip = "Ramdom damage in percent of given damage.")]
        [ODXAttribute]
        public double DamagePercentRandom;

        /// <summary>
        /// Null is allowed here, so the suicide is meant to work without any splash.
        /// </summary>
        [ODXConstraintIsObjectNullOrConstraintOK(Tip = "Splash description.")]
        [ODXAttribute]
        public TWeaponSplash Splash;

        /// <summary>
        /// Factory to create UnitType.
        /// </summary>
        /// <param name="dicoFXToTimeInterval"></param>
        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateMoverKamikaze(this, dicoFXToTimeInterval);
        }
    }
}
