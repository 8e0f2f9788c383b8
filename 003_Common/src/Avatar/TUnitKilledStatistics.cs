/*
 * Holds a unit type id, a version and a count, and is listed in TCaracteristics.UnitKilledList.
 * Its finalizer zeroes all three before the TPooled base finalizer puts the object back in the
 * cache that GetOrCreate reuses.
 */
using Common;

using Common.ODX;
using Common.Generic;
using Common.Unit;

namespace Common.Avatar
{
    public class TUnitKilledStatistics : TPooled<TUnitKilledStatistics>
    {
        [ODX]
        public int IdUnitTypeAbsolute;

        [ODX]
        public int MaxIdUnitTypeVer;

        [ODX]
        public int Number;

        public TUnitKilledStatistics()
        {
        }

        ~TUnitKilledStatistics()
        {
            // Put it back into cache
            IdUnitTypeAbsolute = 0;
            MaxIdUnitTypeVer = 0;
            Number = 0;
        }
    }
}
