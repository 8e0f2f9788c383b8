/*
 * Four map difficulty levels, from Easy as the default zero through Boss.
 */
using Common.Generic;

namespace Common.World
{
    public enum EMapDifficulty
    {
        Easy,
        Normal,
        Hard,
        Boss
    }
}
