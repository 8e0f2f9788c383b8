/*
 * Delegate returning a TInterfaceBuilder for a weapon, given its damage, random damage percent,
 * localizer, size flag and echelon.
 */
using Common.Avatar;
using Common.Interface;
using Common.Unit;

namespace Common.Unit
{
    public delegate TInterfaceBuilder FuncFillWeaponDoc(TWeapon weapon, double damage, double damagePercentRandom, IGetI18NValue getI18NValue, bool isSmall, int echelon);
}
