/*
 * Returns the TUnitType for an idUnitTypeVer integer.
 */
using System;

namespace Common.Unit
{
    public interface IGetUnitTypeById
    {
        TUnitType GetUnitType(Int32 idUnitTypeVer);
    }
}
