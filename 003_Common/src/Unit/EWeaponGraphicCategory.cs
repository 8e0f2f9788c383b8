/*
 * Weapon graphic categories: None by default, then sword, axe, bow and magic.
 */
namespace Common.Unit
{
    public enum EWeaponGraphicCategory
    {
        None,
        Sword,
        Axe,
        Bow,
        Magic
    }
}
