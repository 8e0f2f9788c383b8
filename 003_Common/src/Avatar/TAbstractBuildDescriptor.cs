using System.Collections.Generic;
using Common.Generic;
using Common.ODX;
using Common.Unit;

namespace Common.Avatar
{
    /// <summary>
    /// All queries take the current game time, so state is derived from time rather than stored
    /// flags.
    /// </summary>
    public abstract class TAbstractBuildDescriptor : TSuper
    {
        /// <summary>
        /// Capacity can differ from the buildable unit list, as soldiers raise tower capacity.
        /// </summary>
        public abstract int RetrieveCapacity(double gameTimeInSeconds);

        /**
         * Nuance between capacity and availableUnitList: soldier increase capacity for tower.
         */
        public abstract TList<TUnitTypeTime> RetrieveBuildableUnits(double gameTimeInSeconds);

        public abstract bool IsUpgrading(double gameTimeInSeconds,
            out double proportionDone,
            out TBuildDescriptorUpgrade buildDescriptorUpgrade);

        /**
         * List of upgrade available at current time.
         * It will fail if some upgrade are in progress.
         */
        public abstract IEnumerable<TBuildDescriptorUpgrade> RetrieveAvailableUpgradeList(double gameTimeInSeconds);

        /**
         * True if some upgrade are available for this build
         * descriptor.
         * If upgrade is currently in progress, it returns true too.
         */
        public abstract bool AreAllUpgradeDone(double gameTimeInSeconds);
    }
}
