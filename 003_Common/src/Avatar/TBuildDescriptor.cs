/*
 * Describes what a building can produce and how its upgrades change that over game time. Upgrades
 * form a tree: each entry in UpgradeList carries a start date, a duration and a child descriptor.
 * An upgrade counts as finished once started (start date above zero) and more than UpgradeTime
 * seconds have elapsed. The Retrieve methods, IsUpgrading and AreAllUpgradeDone walk that tree,
 * descending only into finished upgrades, so results grow as gameTimeInSeconds advances.
 * GetKeyFromUpgrade and GetUpgradeFromKey number every upgrade with negative keys by the same
 * stack walk, so a key can be turned back into its upgrade.
 */
using System;
using Common.Generic;
using Common.ODX;
using Common.Unit;

namespace Common.Avatar
{
	[ODXDoc(Name = "Build description", Tip = "Parameters for builds.")]
	public class TBuildDescriptor : TAbstractBuildDescriptor
	{
		[ODXConstraintIsIntBorne(Tip="Maximum amount of units buildable.", Min=1, Max=100)]
		[ODX]
		public int Capacity;

		[ODXConstraintIsListNotEmptyAndConstraintOK(Tip="Buildable units.")]
		[ODX]
	    public TList<TUnitTypeTime> BuildableUnits;

		[ODXConstraintIsListNullOrConstraintOK(Tip="Upgrades")]
		[ODX]
	    public TList<TBuildDescriptorUpgrade> UpgradeList;

        public TBuildDescriptor()
        {
        }

        /// <summary>
        /// Numbers upgrades -1, -2, -3 in the order the stack walk meets them, whatever their
        /// timing, and returns the number of the given one, compared by reference; 0 means it is
        /// not in the tree. The stack is last-in-first-out, so for upgrades A and B the walk gives
        /// A=-1, B=-2, then B's child upgrade=-3, then A's child upgrade=-4.
        /// </summary>
        public int GetKeyFromUpgrade(TBuildDescriptorUpgrade buildDescriptorUpgrade)
        {
            int key = 0;
            
            // Stack instead of recursive calls
            TStackStruct<TBuildDescriptor> stackbuildDescriptor = default(TStackStruct<TBuildDescriptor>);
            stackbuildDescriptor.Push(this);
            while (stackbuildDescriptor.Count > 0)
            {
                // Get new
                TBuildDescriptor buildDescriptorLocal = stackbuildDescriptor.Pop();

                // Loop locally
                if (buildDescriptorLocal.UpgradeList != null)
                {
                    foreach (TBuildDescriptorUpgrade buildDescriptorUpgradeLocal in buildDescriptorLocal.UpgradeList)
                    {
                        key--;

                        if (buildDescriptorUpgradeLocal == buildDescriptorUpgrade)
                        {
                            return key;
                        }

                        stackbuildDescriptor.Push(buildDescriptorUpgradeLocal.BuildDescriptor as TBuildDescriptor);
                    }
                }
            }
            stackbuildDescriptor.Release();

            // If reached this point, this means that not found -> return default
            return 0;
        }

        /// <summary>
        /// Inverse of GetKeyFromUpgrade: it replays the identical walk and counter, so a key stays
        /// valid only while the tree shape and list order are unchanged. A key of 0, or one past
        /// the last upgrade, yields null.
        /// </summary>
        public TBuildDescriptorUpgrade GetUpgradeFromKey(int inputKey)
        {
            int key = 0;

            // Stack instead of recursive calls
            TStackStruct<TBuildDescriptor> stackbuildDescriptor = default(TStackStruct<TBuildDescriptor>);
            stackbuildDescriptor.Push(this);
            while (stackbuildDescriptor.Count > 0)
            {
                // Get new
                TBuildDescriptor buildDescriptorLocal = stackbuildDescriptor.Pop();

                // Loop locally
                if (buildDescriptorLocal.UpgradeList != null)
                {
                    foreach (TBuildDescriptorUpgrade buildDescriptorUpgradeLocal in buildDescriptorLocal.UpgradeList)
                    {
                        // Decrease key
                        key--;

                        // Is it?
                        if (key == inputKey)
                        {
                            return buildDescriptorUpgradeLocal;
                        }

                        // Stack
                        stackbuildDescriptor.Push(buildDescriptorUpgradeLocal.BuildDescriptor as TBuildDescriptor);
                    }
                }
            }
            stackbuildDescriptor.Release();

            // If reached this point, this means that not found -> return default
            return null;
        }
            
		/// <summary>
		/// Sums this descriptor's Capacity with the full capacity of each finished upgrade's child,
		/// recursively; e.g. Capacity 5 plus one finished upgrade whose child reports 3 gives 8,
		/// while a running upgrade adds nothing.
		/// </summary>
		public override int RetrieveCapacity(double gameTimeInSeconds)
		{
			int retour = Capacity;

			if (UpgradeList != null)
			{
				foreach (TBuildDescriptorUpgrade upgrade in UpgradeList)
				{
					// Is upgrade started
					if (upgrade.UpgradeStartDate > 0 && gameTimeInSeconds - upgrade.UpgradeStartDate > upgrade.UpgradeTime)
					{
						// Children upgrade done
						retour += upgrade.BuildDescriptor.RetrieveCapacity(gameTimeInSeconds);
					}
				}
			}

			// Return
			return retour;
		}

        /// <summary>
        /// Starts from a copy of BuildableUnits and merges in the units of each finished upgrade's
        /// child, which are gathered recursively.
        /// </summary>
        public override TList<TUnitTypeTime> RetrieveBuildableUnits(double gameTimeInSeconds)
		{
			// Dups list
			TList<TUnitTypeTime> retour = BuildableUnits.Clone();

			// Upgrades
			if (UpgradeList != null)
			{
			    foreach (TBuildDescriptorUpgrade upgrade in UpgradeList)
				{
					// Is upgrade started
					if (upgrade.UpgradeStartDate > 0 && gameTimeInSeconds - upgrade.UpgradeStartDate > upgrade.UpgradeTime)
					{
						// Children upgrades first
						TList<TUnitTypeTime> listLocal = upgrade.BuildDescriptor.RetrieveBuildableUnits(gameTimeInSeconds);
						foreach (TUnitTypeTime unitTime in listLocal)
						{
							bool found = false;
							foreach (TUnitTypeTime unitTimeFound in retour)
							{
								if (unitTimeFound.UnitType == unitTime.UnitType)
								{
									// A unit type already listed keeps the shorter build time: 10
									// s here and 6 s from an upgrade gives 6 s.
									unitTimeFound.BuildTime = Math.Min(unitTimeFound.BuildTime, unitTime.BuildTime);
									found = true;
									break;
								}
							}

							// If not found, insert
							if (!found)
							{
								// Types that only an upgrade unlocks are appended as new entries,
								// after the base units.
								retour.Add(new TUnitTypeTime(unitTime.UnitType, unitTime.BuildTime));
							}
						}
					}
				}
			}

			// Return
			return retour;
		}

		/// <summary>
		/// Reports the first running upgrade, searching this level's list in order and, for a
		/// finished upgrade, its child's subtree before the next sibling.
		/// </summary>
		public override bool IsUpgrading(double gameTimeInSeconds, out double proportionDone, out TBuildDescriptorUpgrade buildDescriptorUpgrade)
		{
			// Upgrades
			if (UpgradeList != null)
			{
				foreach (TBuildDescriptorUpgrade upgrade in UpgradeList)
				{
					// Is upgrade started
					if (upgrade.UpgradeStartDate > 0 && gameTimeInSeconds - upgrade.UpgradeStartDate <= upgrade.UpgradeTime)
					{
						// We are upgrading with this one
						buildDescriptorUpgrade = upgrade;

						// Compute proportion done
						proportionDone = (gameTimeInSeconds - upgrade.UpgradeStartDate)/upgrade.UpgradeTime;
						
						// Clip value
						if (proportionDone < 0)
						{
							// A game time before the start date gives a negative ratio, pinned
							// here to 0; otherwise, e.g. start 100, UpgradeTime 50 and time 120,
							// the ratio is 20/50 = 0.4.
							proportionDone = 0;
						}
						if (proportionDone > 1)
						{
							proportionDone = 1;
						}

						// We've got it
						return true;
					}

					// Upgrade over -> check children
					if (upgrade.UpgradeStartDate > 0 && gameTimeInSeconds - upgrade.UpgradeStartDate > upgrade.UpgradeTime &&
						upgrade.BuildDescriptor.IsUpgrading(gameTimeInSeconds, out proportionDone, out buildDescriptorUpgrade))
					{
						return true;
					}
				}
			}

			// None found
			proportionDone = 0;
			// Both out parameters must be assigned before returning, so the no-upgrade case yields
			// 0 and null.
			buildDescriptorUpgrade = null;
			return false;
		}

        /// <summary>
        /// Lazily yields every upgrade not yet started, descending through finished upgrades into
        /// their children; an upgrade still in progress is neither offered nor descended into, so
        /// its children stay hidden until it ends.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<TBuildDescriptorUpgrade> RetrieveAvailableUpgradeList(double gameTimeInSeconds)
        {
            // Liste all available
            TStackStruct<TBuildDescriptor> stackbuildDescriptor = default(TStackStruct<TBuildDescriptor>);
            stackbuildDescriptor.Push(this);
            while (stackbuildDescriptor.Count > 0)
            {
                // Get new
                TBuildDescriptor buildDescriptorLocal = stackbuildDescriptor.Pop();

                // Loop locally
                if (buildDescriptorLocal.UpgradeList != null)
                {
                    foreach (TBuildDescriptorUpgrade buildDescriptorUpgradeLocal in buildDescriptorLocal.UpgradeList)
                    {
                        // If not upgraded already -> keep it
                        if (buildDescriptorUpgradeLocal.UpgradeStartDate == 0)
                        {
                            yield return buildDescriptorUpgradeLocal;
                        }
                        else
                        {
                            // Upgrade over -> check children
                            if (buildDescriptorUpgradeLocal.UpgradeStartDate > 0 &&
                                gameTimeInSeconds - buildDescriptorUpgradeLocal.UpgradeStartDate > buildDescriptorUpgradeLocal.UpgradeTime)
                            {
                                stackbuildDescriptor.Push(buildDescriptorUpgradeLocal.BuildDescriptor as TBuildDescriptor);
                            }
                        }
                    }
                }
            }
            stackbuildDescriptor.Release();
        }

        /// <summary>
        /// True only when every upgrade in the tree has started and run past its UpgradeTime; a
        /// null or empty list counts as done.
        /// </summary>
        public override bool AreAllUpgradeDone(double gameTimeInSeconds)
		{
			// Upgrades
			if (UpgradeList != null)
			{
				foreach (TBuildDescriptorUpgrade upgrade in UpgradeList)
				{
					// Is upgrade started yet
					if (upgrade.UpgradeStartDate == 0 || gameTimeInSeconds - upgrade.UpgradeStartDate <= upgrade.UpgradeTime)
					{
						return false;
					}

					// Upgrade over -> check children
					if (upgrade.UpgradeStartDate > 0 && gameTimeInSeconds - upgrade.UpgradeStartDate > upgrade.UpgradeTime &&
						!upgrade.BuildDescriptor.AreAllUpgradeDone(gameTimeInSeconds))
					{
						return false;
					}
				}
			}

			// All upgrade done
			return true;
		}
    }
}
