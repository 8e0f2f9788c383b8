using Common.ODX;

namespace Common.Helper
{
    /// <summary>
    /// TFreeValueGoldTaken: FreeValue representing gold picked up
    /// </summary>
    public class TFreeValueGoldTaken : TSuper
    {
        [ODX]
        public int Quantity;
        public TFreeValueGoldTaken() { }
        public TFreeValueGoldTaken(int quantity)
        {
            Quantity = quantity;
        }
    }
}
