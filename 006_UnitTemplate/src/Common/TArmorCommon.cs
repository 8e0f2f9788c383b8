using Common.Unit;

namespace UnitTemplate.Common
{
    /// <summary>
    /// Base of the armours that the unit templates and artifacts hold.
    /// </summary>
    public abstract class TArmorCommon : TArmor
    {
    }
}
