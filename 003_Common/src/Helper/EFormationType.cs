/*
 * Five formation shapes, with Square as the default zero and Arc120 as the last.
 */
namespace Common.Helper
{
    public enum EFormationType
    {
        Square,
        Line,
        Column,
        Trapezoidal,
        Arc120
    }
}
