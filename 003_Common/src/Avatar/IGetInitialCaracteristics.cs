/*
 * Read-only getters for initial characteristics: strength, agility, intelligence and damage are
 * integers, while PV max, mana max and vision range are doubles.
 */
using System;

namespace Common.Avatar
{
    public interface IGetInitialCaracteristics
    {
        // Get caracteristics
        Int32 GetStrength();
        Double GetPVMax();
        Double GetManaMax();
        Int32 GetAgility();
        Double GetVisionRange();
        Int32 GetIntelligence();
        Int32 GetDamage();
    }
}
