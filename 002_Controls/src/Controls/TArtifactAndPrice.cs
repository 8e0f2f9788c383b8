/*
 * Holds, in readonly fields set only by the constructor, an artifact instance, its price and an
 * IsDiamond flag for that price.
 */
using Common.Avatar;

namespace Controls
{
    public class TArtifactAndPrice : TSuper
    {
        public readonly TArtifactInstance ArtifactInstance;
        public readonly int Price;
        public readonly bool IsDiamond;
        public TArtifactAndPrice(TArtifactInstance artifactInstance, int price, bool isDiamond)
        {
            ArtifactInstance = artifactInstance;
            Price = price;
            IsDiamond = isDiamond;
        }
    }
}
