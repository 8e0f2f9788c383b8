/*
 * Constructor-like and destructor-like hooks for objects that can be pooled and reused.
 */
using Common.Unit;
using Common.World;

namespace Common.Generic
{
    public interface IPoolable
    {
        void ConstructorCode();
        void DestructorCode();
    }
}
