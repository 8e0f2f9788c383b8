/*
 * Integer counterpart of TConstLevelBonus: three non-negative whole bonuses for unit levels 1, 2
 * and 3, configured as data fields or set all at once through the constructor.
 */
namespace Common.Unit
{
    public class TConstLevelBonusInt : TSuper
    {
        [ODX.ODX]
        [ODX.ODXConstraintIsIntPositiveOrZero(Tip = "Bonus for level 1 units")]
        public int Level1;

        [ODX.ODX]
        [ODX.ODXConstraintIsIntPositiveOrZero(Tip = "Bonus for level 2 units")]
        public int Level2;

        [ODX.ODX]
        [ODX.ODXConstraintIsIntPositiveOrZero(Tip = "Bonus for level 3 units")]
        public int Level3;

        public TConstLevelBonusInt()
        {
        }

        public TConstLevelBonusInt(int level1, int level2, int level3)
        {
            Level1 = level1;
            Level2 = level2;
            Level3 = level3;
        }
    }
}
