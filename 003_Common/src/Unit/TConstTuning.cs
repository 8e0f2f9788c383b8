/*
 * Groups data-configured tuning constants: per-level multipliers for damage done, damage received,
 * XP given and mana used, a per-level integer agility bonus, and an alarm distance. The ODX
 * constraints require each bonus object to be present and valid, and AlarmDistance to lie between
 * 1 and 20.
 */
namespace Common.Unit
{
    public class TConstTuning : TSuper
    {
        [ODX.ODX]
        [ODX.ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Damage bonus")]
        public TConstLevelBonus DamageDoneMultiplicator;

        [ODX.ODX]
        [ODX.ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Armor bonus")]
        public TConstLevelBonus DamageReceivedMultiplicator;

        [ODX.ODX]
        [ODX.ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "XP bonus")]
        public TConstLevelBonus XPGivenMultiplicator;

        [ODX.ODX]
        [ODX.ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Mana used bonus")]
        public TConstLevelBonus ManaUsedMultiplicator;

        [ODX.ODX]
        [ODX.ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Agility bonus")]
        public TConstLevelBonusInt AgilityBonus;

        [ODX.ODX]
        [ODX.ODXConstraintIsDoubleBorne(Tip = "AlarmDistance", Min = 1, Max = 20)]
        public double AlarmDistance;

        public TConstTuning()
        {
        }
    }
}
