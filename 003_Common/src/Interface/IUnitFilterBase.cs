/*
 * Single predicate that decides whether a given unit is kept.
 */
using Common.Unit;
using Common.World;

namespace Common.Interface
{
    public interface IUnitFilterBase
    {
        bool KeepUnit(TUnit unit);
    }
}
