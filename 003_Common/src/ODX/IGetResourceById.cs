/*
 * Looks up a TResource by integer id through the _IFP accessor.
 */
using Common.World;

namespace Common.ODX
{
    public interface IGetResourceById
    {
        TResource GetResource_IFP(int id);
    }
}
