/*
 * Five artifact quality tiers, declared Common to Legendary, so their values rise from 0 to 4.
 */
using Common.Generic;

namespace Common.Avatar
{
    public enum EArtifactInstanceQuality
    {
        Common,
        Uncommon,
        Rare,
        Epic,
        Legendary
    }
}
