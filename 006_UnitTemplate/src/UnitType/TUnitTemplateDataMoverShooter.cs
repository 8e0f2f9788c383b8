/*
 * Holds the editable data for a unit that can rest, move and shoot. It stores FX ids for resting
 * and moving, shoot FX parameters, a weapon and the initial mana, and each field carries ODX
 * attributes with its own constraint. IsConstraintMultiOk checks mana against the weapon's mana
 * cost. CreateUnitType turns this data and an FX-to-time-interval table into the runtime shooter
 * type.
 */
using Common.ODX;
using UnitTemplate.Common;
using UnitTemplate.StateType;

namespace UnitTemplate.UnitType
{
    [ODXDoc(Name = "Mover shooter", Tip = "Can move and rest and shoot, and be injured or killed.")]
    public class TUnitTemplateDataMoverShooter : TUnitTemplateDataMoverBase
    {
        [ODXConstraintIsFXInfinite(Tip = "FX played when unit is not doing anothing.")]
        [ODXAttribute]
        public int RestFX = 0;

        [ODXAttribute]
        [ODXConstraintIsFXInfinite(Tip = "FX played when unit is moving.")]
        public int MoveFX = 0;

        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Shoot FX parameters.")]
        public TShootFX ShootFX; // No constructor.

        [ODXAttribute]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Weapon used.")]
        public TWeaponCommon Weapon;

        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Unit initial Mana.")]
        public int Mana = 0;


        #region IODXConstraintMulti Members

        /// <summary>
        /// Both directions are checked and Weapon is read directly. ManaCost 10 with Mana 0 fails
        /// with the first message, and ManaCost 0 with Mana 5 fails with the second.
        /// </summary>
        [ODXConstraintMethodAttribute]
        public bool IsConstraintMultiOk(out string error)
        {
            // Is there mana for weapon ?
            if (Weapon.ManaCost > 0 && Mana == 0)
            {
                error = "Unit needs Mana to use weapon with ManaCost.";
                return false;
            }

            if (Weapon.ManaCost == 0 && Mana > 0)
            {
                error = "Unit Mana is useless with weapon without ManaCost.";
                return false;
            }

            error = null;
            return true;
        }

        #endregion

        /// <summary>
        /// The runtime type receives this data object itself together with the FX table.
        /// </summary>
        protected override global::Common.Unit.TUnitType CreateUnitType(global::Common.Generic.TDictionary<int, global::Common.CommandBase.TTimeInterval> dicoFXToTimeInterval)
        {
            return new TUnitTemplateMoverShooter(this, dicoFXToTimeInterval);
        }
    } // fin class
}
