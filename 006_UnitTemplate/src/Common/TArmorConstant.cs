/*
 * An ODX-configured armour that turns one non-negative reduction value into a constant synthetic
 * armour.
 */
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Common
{
    /// <summary>
    /// Same flat damage reduction for every weapon kind.
    /// </summary>
    [ODXDoc(Name = "Constant Armor", Tip = "Same damage reduction against every weapon.")]
    public class TArmorConstant : TArmorCommon
    {
        [ODXAttribute]
        [ODXConstraintIsIntPositiveOrZero(Tip = "Damage reduction.")]
        public int DamageReduction;

        public override TArmorSynthetic CreateArmorSynthetic()
        {
            // The constraint keeps DamageReduction at zero or above before it reaches CreateConst.
            return TArmorSynthetic.CreateConst(DamageReduction);
        }
    }
}
