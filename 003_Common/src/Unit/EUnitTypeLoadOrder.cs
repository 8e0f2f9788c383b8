/*
 * Two load-order groups for unit types: Ground is declared first as zero, then Other.
 */
namespace Common.Unit
{
    public enum EUnitTypeLoadOrder
    {
        Ground,
        Other
    }
}
