/*
 * Holds three non-negative bonus values, one for each unit level from 1 to 3. They are
 * data-configured fields, and a constructor fills all three at once; TConstTuning uses this class
 * for its multipliers.
 */
namespace Common.Unit
{
    public class TConstLevelBonus : TSuper
    {
        [ODX.ODX]
        [ODX.ODXConstraintIsDoublePositiveOrZero(Tip = "Bonus for level 1 units")]
        public double Level1;

        [ODX.ODX]
        [ODX.ODXConstraintIsDoublePositiveOrZero(Tip = "Bonus for level 2 units")]
        public double Level2;

        [ODX.ODX]
        [ODX.ODXConstraintIsDoublePositiveOrZero(Tip = "Bonus for level 3 units")]
        public double Level3;

        public TConstLevelBonus()
        {
        }

        public TConstLevelBonus(double level1, double level2, double level3)
        {
            Level1 = level1;
            Level2 = level2;
            Level3 = level3;
        }
    }
}
