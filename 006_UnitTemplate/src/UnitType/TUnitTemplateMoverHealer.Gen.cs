/*
 * Template data for a healer mover that can rest, move, heal, take damage and die. The ODX
 * attributes mark each field for editing and attach its constraint: an infinite FX for rest and
 * move, a valid object for heal FX and weapon, and a non-negative initial mana. A constraint
 * method ties mana to the weapon's mana cost. The template produces a TUnitTemplateMoverHealer as
 * its unit type.
 */
using System;
using Common;
using Common.Base;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Common.World;
using Message;
using Message.Helper;
using Message.Interface;
using Message.Ressource;
using Message.Unit;
using UnitTemplate.Common;
using UnitTemplate.StateType;
using UnitTemplate.UnitType;

namespace UnitTemplate.UnitType
{
   //mover healer
   [ODXDoc(Name = "Mover healer", Tip = "Can move and rest and heal, and be injured or killed.")]
   public class TUnitTemplateDataMoverHealer : TUnitTemplateDataMoverBase
   {
      [ODXConstraintIsFXInfinite(Tip="FX played when unit is not doing anothing.")]
      [ODXAttribute]
      public Int32 RestFX = 0;

      [ODXConstraintIsFXInfinite(Tip="FX played when unit is moving.")]
      [ODXAttribute]
      public Int32 MoveFX = 0;

      [ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Heal FX parameters.")]
      [ODXAttribute]
      public TShootFX HealFX;

      [ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Weapon used.")]
      [ODXAttribute]
      public TWeaponCommon Weapon;

      [ODXConstraintIsIntPositiveOrZero(Tip="Unit initial Mana.")]
      [ODXAttribute]
      public Int32 Mana = 0;



      /// <summary>
      /// Mana must be positive exactly when the weapon has a mana cost. A cost of 5 with 0 mana
      /// fails, and a cost of 0 with 20 mana fails. Both zero, or both positive, passes and leaves
      /// the error null.
      /// </summary>
      [ODXConstraintMethod]
      public Boolean IsConstraintMultiOk(out String error)
      {
         if (this.Weapon.ManaCost > 0 && this.Mana == 0)
         {
            error = "Unit needs Mana to use weapon with ManaCost.";
            return false;
         }
         if (this.Weapon.ManaCost == 0 && this.Mana > 0)
         {
            error = "Unit Mana is useless with weapon without ManaCost.";
            return false;
         }
         error = null;
         return true;
      }



      protected override global::Common.Unit.TUnitType CreateUnitType(TDictionary<Int32, TTimeInterval> dicoFXToTimeInterval)
      {
         // Passes this data and the FX time intervals to the new unit type.
         return new TUnitTemplateMoverHealer(this, dicoFXToTimeInterval);
      }
   }
}
