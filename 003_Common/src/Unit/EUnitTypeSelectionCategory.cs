/*
 * Unit type selection categories: building, soldier, two scenery and five sticker categories
 * numbered from zero, polygon and footprint.
 */
namespace Common.Unit
{
    public enum EUnitTypeSelectionCategory
    {
        UnitBuilding,
        UnitSoldier,
        Scenery0,
        Scenery1,
        Sticker0,
        Sticker1,
        Sticker2,
        Sticker3,
        Sticker4,
        Polygon,
        Footprint
    }
}
