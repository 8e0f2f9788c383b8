/*
 * Callback handed a unit after that unit is updated.
 */
using Common.Unit;

namespace Common.World
{
    public interface IOnUnitUpdated
    {
        void OnUnitUpdated(TUnit unit);
    }
}
