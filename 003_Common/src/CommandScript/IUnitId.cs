/*
 * Read-write integer unit identifier for types that refer to a unit.
 */
namespace Common.CommandScript
{
    public interface IUnitId
    {
        int UnitId { get; set; }
    }
}
