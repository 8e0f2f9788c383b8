/*
 * Abstract base with no members of its own, deriving from TSuper.
 */
namespace Common.Interface
{
    public abstract class TConcreteInterfaceBuilder : TSuper
    {
    }
}
