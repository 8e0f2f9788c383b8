using Common.Generic;
using Common.ODX;
using Common.Unit;

namespace Common.Avatar
{
    [ODXDoc(Name = "Upgrade build description", Tip = "Parameters for upgrades.")]
    public class TBuildDescriptorUpgrade : TSuper
    {
        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip="Additional units and quantity")]
        public TAbstractBuildDescriptor BuildDescriptor;
        
        /// <summary>
        /// Strictly positive, so the proportion done from start date and duration never divides by
        /// zero.
        /// </summary>
        [ODX]
        [ODXConstraintIsDoubleStrictlyPositive(Tip="Time to upgrade")]
        public double UpgradeTime;
        
        [ODX]
        [ODXConstraintIsImage(Tip="Button icon")]
        public int Icon;

        /**
         * Used when upgrade is done to display a progress bar and then
         * plenty image when it's finished.
         *
         * Startup is 0 when nothing was happening.
         */
        [ODX]
        [ODXConstraintIsDoublePositiveOrZero(Tip="UpgradeStartDate", IsNotEditable=true)]
        public double UpgradeStartDate;
    }
}
