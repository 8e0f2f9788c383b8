/*
 * Chooses the next state of a nexus unit from its build descriptor and its build progress. On
 * first use it stores the template's build descriptor in the unit. It then compares the number of
 * units built with the capacity valid at the current game time. A full nexus goes to the empty
 * state, and it also dies a natural death once all upgrades are done. Otherwise a non-empty build
 * list leads to the build state and an empty or null list leads to do-nothing. No state parameter
 * is ever produced.
 */
namespace UnitTemplate.UnitType
{
    using global::Common;
    using global::Common.CommandBase;
    using global::Common.ODX;
    using global::Common.Avatar;
    using global::Common.Unit;
    using global::Common.Generic;
    using global::Common.Helper;

    public class TBrainNexus : TBrain
    {
        public TBrainNexus()
            : base()
        {
        }

        protected override TStateType LaunchThink(TUnit unit, out TStateParam stateParam)
        {
            TUnitTemplateNexus unitType = (unit.UnitType as TUnitTemplateNexus);
            TBuildDescriptor descriptor = THelperBuild.GetBuildDescriptor(unit);
            if (descriptor == null)
            {
                // The descriptor is stored and then read back, so the rest of the method works on
                // what the unit now holds.
                THelperBuild.SetBuildDescriptor(unit, TODX.GetSingleton().Clone(unitType.UnitTemplateData.BuildDescriptor));
                descriptor = THelperBuild.GetBuildDescriptor(unit);
            }
            TList<TUnitTypeTime> buildList = descriptor.RetrieveBuildableUnits(unit.World.Scheduler.GameTimeInSeconds);
            int currentBuild = THelperBuild.GetCurrentBuild(unit);
            int nbUnitsBuilt = THelperBuild.GetNbBuildDone(unit);
            int capacity = descriptor.RetrieveCapacity(unit.World.Scheduler.GameTimeInSeconds);

            // For example, with a capacity of 5 and 5 units built, nothing more is built here,
            // whatever is still queued.
            if (nbUnitsBuilt >= capacity)
            {
                if (descriptor.AreAllUpgradeDone(unit.World.Scheduler.GameTimeInSeconds))
                {
                    stateParam = null;

                    unit.KillNaturalDeath(unit.People);
                    return unitType.StateEmpty;
                }
                else
                {
                    stateParam = null;
                    return unitType.StateEmpty;
                }
            }
            else
            {
                int buildListVersion;
                TList<int> intList = THelperBuild.GetBuildList(unit, out buildListVersion);
                if (intList == null || intList.Count == 0)
                {
                    stateParam = null;
                    return unitType.StateDoNothing;
                }
                else
                {
                    stateParam = null;
                    return unitType.StateBuild;
                }
            }
        }
    }
}
