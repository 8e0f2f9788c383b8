/*
 * Resolves the TWeapon used by a given unit.
 */
using Common.Unit;
using Common.World;

namespace Common.Unit
{
    public interface IGetWeapon
    {
        TWeapon GetWeapon(TUnit unit);
    }
}
