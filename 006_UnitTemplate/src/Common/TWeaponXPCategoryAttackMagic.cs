/*
 * Tracks experience for attack-magic weapons through the XPAttackMagic counter on a
 * TCaracteristics. It also describes the category to callers through an icon id, a dynamic info
 * key, display text, a stat key string and boolean kind flags. The ODX editor lists it under the
 * name Attack Magic.
 */
using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Message.Ressource;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "Attack Magic", Tip = "XP increased for Attack Magic.")]
    public class TWeaponXPCategoryAttackMagic : TWeaponXPCategory {

        public TWeaponXPCategoryAttackMagic() {
        }

        public override void IncXP(TCaracteristics caracteristics) {
            // Each call adds one to the same field that GetXP reads. The two methods must stay
            // paired on XPAttackMagic, or recorded experience would not show up.
            caracteristics.XPAttackMagic++;
        }

        public override int GetXP(TCaracteristics caracteristics) {
            return caracteristics.XPAttackMagic;
        }

        public override int Icon() {
            return Message.Ressource.TConst.GetSingleton().Image.Unit.IconAttackMagic;
        }

        public override TDynamicInfoKey DynamicInfoKey() {
            return Message.Ressource.TDynamicInfoKeyConst.DamageAttackMagic;
        }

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
            return "Attack Magic";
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

        /// <summary>
        /// True alongside IsMagic, while IsMelee, IsProjectile and IsBruteForce are false, which
        /// places this category as magic attack only.
        /// </summary>
        public override bool IsAttackMagic {
            get {
                return true;
            }
        }
    }
}
