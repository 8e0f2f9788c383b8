/*
 * Three command encapsulator kinds, with Other declared first so it is the default value, zero.
 */
namespace Common.CommandBase
{
    public enum ECommandEncapsulator
    {
        Other,
        Sequence,
        Parallel
    }
}
