/*
 * Pairs a unit type with its build time in seconds, which the ODX constraint keeps between 1 and
 * 3600.
 */
using System;
using Common.ODX;

namespace Common.Avatar
{
    public class TUnitTypeTime : TSuper
    {
        [ODX]
        [ODXConstraintIsUnitType(Tip = "Unit Type.")]
        public Int32 UnitType;

        [ODXConstraintIsDoubleBorne(Tip = "Time to build unit, in seconds.", Min = 1.0f, Max = 3600)]
        [ODX]
        public Double BuildTime;

        public TUnitTypeTime()
        {
        }

        public TUnitTypeTime(int unitType, double buildTime)
        {
            UnitType = unitType;
            BuildTime = buildTime;
        }
    }
}
