using Common.ODX;
using Common.Unit;

namespace Common.Helper
{
    /// <summary>
    /// TFreeValueLevelUp: FreeValue representing a level up, of the avatar (WeaponXPCategory null)
    /// or of one weapon category
    /// </summary>
    public class TFreeValueLevelUp : TSuper
    {
        [ODX]
        public TWeaponXPCategory WeaponXPCategory;
        [ODX]
        public int NewLevel;
        public TFreeValueLevelUp() { }
        public TFreeValueLevelUp(TWeaponXPCategory weaponXPCategory, int newLevel)
        {
            WeaponXPCategory = weaponXPCategory;
            NewLevel = newLevel;
        }
    }
}
