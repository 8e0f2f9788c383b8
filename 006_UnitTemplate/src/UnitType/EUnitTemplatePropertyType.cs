namespace UnitTemplate.UnitType
{
    /// <summary>
    /// Indices in the avatar PropertyList, in the order TUnitTemplateAvatar.Init adds them after
    /// PV (0) and PVMax (1).
    /// </summary>
    public enum EUnitTemplatePropertyType
    {
        Equipment = 2,
        DateEndRoot = 3,
        DateEndMez = 4,
        Caracteristics = 5,
        IdAvatar = 6,
        IdGame = 7,
        IsTest = 8,
        XP = 9,
        PVBase = 10,
        Mana = 11,
        ManaMax = 12,
        ManaBase = 13,
        VariableString = 15,
        StaticInfo = 16,
        LastTargettedUnit = 17
    }
}
