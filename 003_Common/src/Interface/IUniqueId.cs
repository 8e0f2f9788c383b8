/*
 * Exposes a read-only integer Id for objects that carry a unique identifier.
 */
namespace Common.Interface
{
    public interface IUniqueId
    {
        int Id { get; }
    }
}
