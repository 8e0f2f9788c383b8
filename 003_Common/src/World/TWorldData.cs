/*
 * World-level data with one ODX field, a darkness level that must be zero or positive.
 */
using Common.Generic;
using Common.ODX;

namespace Common.World
{
    public class TWorldData : TSuper
    {
        [ODX]
        [ODXConstraintIsDoublePositiveOrZero(Tip = "Zero, or Vision radius of all units is maximized by this figure (minimum vision radius is 2 anyway).")]
        public double DarknessLevel;
    }
}
