namespace Common.Unit
{
    /// <summary>
    /// Key for a displayed status value: its icon, its display order and whether it is life or
    /// mana.
    /// </summary>
    public class TDynamicInfoKey : TSuper
    {
        public readonly int Icon;

        public readonly int DisplayOrder;

        /// <summary>
        /// True if this is the current life display or false if it is the current mana display
        /// </summary>
        public readonly bool IsLifeOrMana;

        public TDynamicInfoKey(int icon, int displayOrder, bool isLifeOrMana)
        {
            Icon = icon;
            DisplayOrder = displayOrder;
            IsLifeOrMana = isLifeOrMana;
        }
    }
}
