namespace Common.Unit
{
    /// <summary>
    /// Stats of a unit shown in its dynamic info; the value is the display order, PV first.
    /// </summary>
    public enum EUnitStat
    {
        PV,
        Mana,
        Speed,
        DamageMelee,
        DamageProjectile,
        DamageMagic,
        Heal,
        ArmorInner,
        ArmorMeleeInner,
        ArmorProjectileInner,
        ArmorMagicInner
    }
}
