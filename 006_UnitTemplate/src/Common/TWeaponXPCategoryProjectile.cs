/*
 * Tracks experience for projectile weapons through the XPProjectile counter on a TCaracteristics.
 * It also supplies the icon id, dynamic info key, display text, stat key string and kind flags
 * that callers use to present and classify the category. The ODX editor lists it as Projectile.
 */
using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Message.Ressource;

namespace UnitTemplate.Common {
    [ODXDoc(Name = "Projectile", Tip = "XP increased for Projectile combat.")]
    public class TWeaponXPCategoryProjectile : TWeaponXPCategory
    {
        public TWeaponXPCategoryProjectile() {
        }

        public override void IncXP(TCaracteristics caracteristics) {
            // Each call adds one to the field that GetXP returns, so both methods must keep
            // pointing at XPProjectile.
            caracteristics.XPProjectile++;
        }

        public override int GetXP(TCaracteristics caracteristics) {
            return caracteristics.XPProjectile;
        }

        public override int Icon() {
            return Message.Ressource.TConst.GetSingleton().Image.Unit.IconProjectile;
        }

        public override TDynamicInfoKey DynamicInfoKey() {
            return Message.Ressource.TDynamicInfoKeyConst.DamageProjectile;
        }

        public override bool IsMagic {
            get {
                return false;
            }
        }

        public override bool IsBruteForce {
            get {
                return false;
            }
        }

        public override string Text() {
            // The display text reads Ranged Combat, while the ODX editor name is Projectile.
            return "Ranged Combat";
        }

        public override string KongregateStatKey() {
            return "projectile weapons level";
        }

        public override bool IsMelee {
            get {
                return false;
            }
        }

        /// <summary>
        /// Only IsProjectile is true here; magic, brute force, melee and attack magic are all
        /// false.
        /// </summary>
        public override bool IsProjectile {
            get {
                return true;
            }
        }

        public override bool IsAttackMagic {
            get {
                return false;
            }
        }
    }

}
