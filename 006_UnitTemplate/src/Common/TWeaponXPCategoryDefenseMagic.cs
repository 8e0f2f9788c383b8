/*
 * Describes a defense-magic weapon category for the ODX editor. Through the TWeaponXPCategory
 * overrides it supplies its icon id, its display text, a stat key string shared with the
 * attack-magic category, and boolean kind flags that callers read to classify it.
 */
using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Message.Ressource;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "Defense Magic", Tip = "XP increased for Defense Magic.")]
    public class TWeaponXPCategoryDefenseMagic : TWeaponXPCategory {

        public TWeaponXPCategoryDefenseMagic() {
        }

        public override void IncXP(TCaracteristics caracteristics) {
        }

        public override int GetXP(TCaracteristics caracteristics) {
            return 0;
        }

        public override int Icon() {
            // The icon id comes from the unit image table of the TConst singleton, the same source
            // the other weapon categories read from.
            return Message.Ressource.TConst.GetSingleton().Image.Unit.IconDefenseMagic;
        }

        public override TDynamicInfoKey DynamicInfoKey() {
            return Message.Ressource.TDynamicInfoKeyConst.DamageAttackMagic;
        }

        /// <summary>
        /// Magic is true and brute force is false, so checks on either flag treat this category as
        /// magic.
        /// </summary>
        public override bool IsMagic {
            get {
                return true;
            }
        }

        public override bool IsBruteForce {
            get {
                return false;
            }
        }

        public override string Text() {
            return "Defense Magic";
        }

        public override string KongregateStatKey() {
            return "magic weapons level";
        }

        public override bool IsMelee {
            get {
                return false;
            }
        }

        public override bool IsProjectile {
            get {
                return false;
            }
        }

        public override bool IsAttackMagic {
            get {
                return true;
            }
        }

    }

}
