/*
 * An ODX-configured action that applies its charm type to a target unit, with its documentation
 * and usefulness taken from that charm type.
 */
using Common.Avatar;
using Common.Interface;
using Common.ODX;
using Common.Unit;

namespace UnitTemplate.Common
{
    [ODXDoc(Name = "Launch Charm", Tip = "Launch a charm on target unit.")]
    public class TActionOnUnit_LaunchCharm : TActionOnUnit_OKForArtifact
    {
        /// <summary>
        /// The ODX constraint rejects a null charm type, which DoIt, GetDoc and IsUseless all
        /// dereference.
        /// </summary>
        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Charm launched on target unit.")]
        public TCharmType CharmType;

        public TActionOnUnit_LaunchCharm()
        { }

        /// <summary>
        /// The shooter is the charm's shooter; true when at least one charm is kept on the target.
        /// </summary>
        public override bool DoIt(TUnit shooterUnit, TUnit targetUnit)
        {
            return targetUnit.LaunchCharm(CharmType, 0, false, shooterUnit).Count > 0;
        }

        public override TInterfaceBuilder GetDoc(IGetI18NValue getI18NValue)
        {
            return CharmType.GetDoc(getI18NValue);
        }

        public override bool IsUseless(TUnit targetUnit)
        {
            // Usefulness depends only on the charm type and the target, never on the shooter.
            return CharmType.IsUseless(targetUnit);
        }
    }
}
