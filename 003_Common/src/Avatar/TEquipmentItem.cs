/*
 * Pairs an artifact instance with a quantity, both marked with the ODX attribute, and adds no
 * behavior.
 */
using Common.ODX;

namespace Common.Avatar
{
    public class TEquipmentItem : TSuper
    {
        [ODX]
        // Kind of thing
        public TArtifactInstance ArtifactInstance;

        [ODX]
        // Quatity
        public int Quantity;

        public TEquipmentItem()
        {
        }
    }
}
