/*
 * Keeps one unit's view of the battlefield and uses it for targeting. It stores nine unit lists
 * (seen, shootable directly, shootable not directly, each for enemy, friend and neutral units),
 * whether an enemy sees the unit, and a target position with two shootability flags. Update takes
 * freshly computed values and replaces only the ones that differ from what is stored. On a
 * non-master world it also keeps each enemy's EnemyUnitWhoSeeMeList in step, and it logs a command
 * when anything changed. The target-selection methods and CanShootAt read this stored state, so
 * they reflect only what the last Update wrote.
 */
using System;
using System.Collections.Generic;

using Common.CommandBase;
using Common.CommandProtocol;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;

namespace Common.Unit
{
	/// <summary>
	/// The list instances are created once in the constructor and never reassigned; Update changes
	/// their contents in place through ReplaceBy, Add, Remove and Clear.
	/// </summary>
	public class TScanner : TSuper
	{
		/// <summary>
		/// Written only by Update, and the stored value is what goes into the logged command.
		/// </summary>
		public bool AmISeenByEnemy { get; private set; }
		/// <summary>
		/// On a non-master world, every unit added to or removed from this list also gains or loses
		/// this scanner's unit in its UnitClientData.EnemyUnitWhoSeeMeList.
		/// </summary>
		public readonly TKillableList<TUnit> EnemyUnitListISee;
		public readonly TKillableList<TUnit> EnemyUnitListICanShootDirect;
		/// <summary>
		/// CanShootAt(unit, target, weapon) consults the three NotDirect lists only when the weapon
		/// has IsShootNotDirect set.
		/// </summary>
		public readonly TKillableList<TUnit> EnemyUnitListICanShootNotDirect;

		public readonly TKillableList<TUnit> FriendUnitListISee;
		public readonly TKillableList<TUnit> FriendUnitListICanShootDirect;
		public readonly TKillableList<TUnit> FriendUnitListICanShootNotDirect;

		public readonly TKillableList<TUnit> NeutralUnitListISee;
		public readonly TKillableList<TUnit> NeutralUnitListICanShootDirect;
		public readonly TKillableList<TUnit> NeutralUnitListICanShootNotDirect;

		/// <summary>
		/// These two flags describe TargetPosition, and CanShootAt(unit, position, weapon) trusts
		/// them only for positions within distance 1 of it.
		/// </summary>
		public bool TargetPositionIsShootDirect { get; private set; }
		public bool TargetPositionIsShootNotDirect { get; private set; }
		/// <summary>
		/// TargetPosition is replaced only when the new value is more than 0.5 away from the stored
		/// one.
		/// </summary>
		public TVector2D TargetPosition { get; private set; }
		
		// Optim
		private THelperUniqueIdListOptimData<TUnit> m_HelperUniqueIdListOptimData;

		/// <summary>
		/// A new scanner starts with all lists empty, both flags false, not seen by any enemy, and
		/// the target at the origin.
		/// </summary>
		public TScanner()
		{
			EnemyUnitListISee = new TKillableList<TUnit>();
			EnemyUnitListICanShootDirect = new TKillableList<TUnit>();
			EnemyUnitListICanShootNotDirect = new TKillableList<TUnit>();

			FriendUnitListISee = new TKillableList<TUnit>();
			FriendUnitListICanShootDirect = new TKillableList<TUnit>();
			FriendUnitListICanShootNotDirect = new TKillableList<TUnit>();

			NeutralUnitListISee = new TKillableList<TUnit>();
			NeutralUnitListICanShootDirect = new TKillableList<TUnit>();
			NeutralUnitListICanShootNotDirect = new TKillableList<TUnit>();

			AmISeenByEnemy = false;

			TargetPositionIsShootDirect = false;
			TargetPositionIsShootNotDirect = false;
			TargetPosition = TVector2D.Zero;
			
			// Optim
			m_HelperUniqueIdListOptimData = new THelperUniqueIdListOptimData<TUnit>();
		}

		// This unit can have informations about:
		// - enemy unit it can see.
		// - enemy unit it can shoot directly (at its maximun radius shoot)
		// - enemy unit it can shoot not directly (at its maximun radius shoot)
		// - position of the maximun ditance of its weapon (not directly)
		// - friend unit it can see.
		// - friend unit it can shoot directly (at its maximun radius shoot)
		// - friend unit it can shoot not directly (at its maximun radius shoot)
		// - position of the maximun ditance of its weapon (not directly)
		// Return true if something was updated.
		public bool Update
			(
				TUnit unit,

				TList<TUnit> enemyUnitListISee,
				TList<TUnit> enemyUnitListICanShootDirect,
				TList<TUnit> enemyUnitListICanShootNotDirect,
				bool amISeenByEnemy,

				TList<TUnit> friendUnitListISee,
				TList<TUnit> friendUnitListICanShootDirect,
				TList<TUnit> friendUnitListICanShootNotDirect,

				TList<TUnit> neutralUnitListISee,
				TList<TUnit> neutralUnitListICanShootDirect,
				TList<TUnit> neutralUnitListICanShootNotDirect,

				bool targetPositionIsShootDirect,
				bool targetPositionIsShootNotDirect,
				TVector2D targetPosition
			)
		{
			// Each block below compares one input with its stored counterpart and sets this flag
			// if the stored value had to change; the result drives both the log command and the
			// return value.
			bool updated = false;

			// // //
			// Enemy
			// // //

			// Enemy see
			if (!THelperUnitList.AreListEqual(enemyUnitListISee, EnemyUnitListISee, true, true, m_HelperUniqueIdListOptimData))
			{
				// The master world only replaces the list, while other worlds first work out which
				// units entered and left so that the reverse who-sees-me lists can be adjusted.
				if (unit.World.IsMaster)
				{
					EnemyUnitListISee.ReplaceBy(enemyUnitListISee);
				}
				else
				{
					// // //
					// EnemyUnitWhoSeeMeList updating!
					// // //
					TList<TUnit> newEnemyUnitListISee = null;
					// Both difference lists stay null unless at least one unit actually enters or
					// leaves.
					TList<TUnit> oldEnemyUnitListISee = null;

					// A null input is treated as an empty list, so every stored unit counts as
					// leaving.
					if (enemyUnitListISee != null)
					{
						for (int indice = 0; indice < enemyUnitListISee.Count; indice++)
						{
							TUnit enemyUnit = enemyUnitListISee[indice];
							if (!EnemyUnitListISee.Contains(enemyUnit))
							{
								if (newEnemyUnitListISee == null) newEnemyUnitListISee = new TList<TUnit>();
								newEnemyUnitListISee.Add(enemyUnit);
							}
						}
					}

					// Stored units that are absent from the input, or all stored units when the
					// input is null, are collected as leaving.
					for (int indice = 0; indice < EnemyUnitListISee.Count; indice++)
					{
						TUnit enemyUnit = EnemyUnitListISee[indice];
						if (enemyUnitListISee == null || !enemyUnitListISee.Contains(enemyUnit))
						{
							if (oldEnemyUnitListISee == null) oldEnemyUnitListISee = new TList<TUnit>();
							oldEnemyUnitListISee.Add(enemyUnit);
						}
					}


					if (newEnemyUnitListISee != null)
					{
						for (int indice = 0; indice < newEnemyUnitListISee.Count; indice++)
						{
							TUnit enemyUnit = newEnemyUnitListISee[indice];
							// Example: stored {A, B} and input {B, C} give new {C} and old {A}; C
							// gains this unit as a watcher and A loses it.
							EnemyUnitListISee.Add(enemyUnit);
							enemyUnit.UnitClientData.EnemyUnitWhoSeeMeList.Add(unit);
						}
					}

					if (oldEnemyUnitListISee != null)
					{
						for (int indice = 0; indice < oldEnemyUnitListISee.Count; indice++)
						{
							TUnit enemyUnit = oldEnemyUnitListISee[indice];
							EnemyUnitListISee.Remove(enemyUnit);
							enemyUnit.UnitClientData.EnemyUnitWhoSeeMeList.Remove(unit);
						}
					}

					// // //
					// End of EnemyUnitWhoSeeMeList updating!
					// // //

					if (enemyUnitListISee != null)
						EnemyUnitListISee.ReplaceBy(enemyUnitListISee);
					else
						EnemyUnitListISee.Clear();
				}

				// The non-master branch still ends with ReplaceBy or Clear after the diff, so the
				// stored list ends up in the input's order.
				updated = true;
			}

			// Enemy can shoot directly
			if (!THelperUnitList.AreListEqual(enemyUnitListICanShootDirect, EnemyUnitListICanShootDirect, true, true, m_HelperUniqueIdListOptimData))
			{
				EnemyUnitListICanShootDirect.ReplaceBy(enemyUnitListICanShootDirect);
				updated = true;
			}

			// Enemy can shoot not directly
			if (!THelperUnitList.AreListEqual(enemyUnitListICanShootNotDirect, EnemyUnitListICanShootNotDirect, true, true, m_HelperUniqueIdListOptimData))
			{
				EnemyUnitListICanShootNotDirect.ReplaceBy(enemyUnitListICanShootNotDirect);
				updated = true;
			}

			// Am i seen by enemy?
			if (AmISeenByEnemy != amISeenByEnemy)
			{
				// A plain value compare, so a flag that flips and then flips back across two calls
				// counts as an update both times.
				AmISeenByEnemy = amISeenByEnemy;
				updated = true;
			}

			// // //
			// Friend
			// // //

			// Friend see
			if (!THelperUnitList.AreListEqual(friendUnitListISee, FriendUnitListISee, true, true, m_HelperUniqueIdListOptimData))
			{
				FriendUnitListISee.ReplaceBy(friendUnitListISee);
				updated = true;
			}

			// Friend can shoot directly
			if (!THelperUnitList.AreListEqual(friendUnitListICanShootDirect, FriendUnitListICanShootDirect, true, true, m_HelperUniqueIdListOptimData))
			{
				FriendUnitListICanShootDirect.ReplaceBy(friendUnitListICanShootDirect);
				updated = true;
			}

			// Friend can shoot not directly
			if (!THelperUnitList.AreListEqual(friendUnitListICanShootNotDirect, FriendUnitListICanShootNotDirect, true, true, m_HelperUniqueIdListOptimData))
			{
				FriendUnitListICanShootNotDirect.ReplaceBy(friendUnitListICanShootNotDirect);
				updated = true;
			}


			// // //
			// Neutral
			// // //

			// Neutral see
			if (!THelperUnitList.AreListEqual(neutralUnitListISee, NeutralUnitListISee, true, true, m_HelperUniqueIdListOptimData))
			{
				NeutralUnitListISee.ReplaceBy(neutralUnitListISee);
				updated = true;
			}

			// Neutral can shoot directly
			if (!THelperUnitList.AreListEqual(neutralUnitListICanShootDirect, NeutralUnitListICanShootDirect, true, true, m_HelperUniqueIdListOptimData))
			{
				NeutralUnitListICanShootDirect.ReplaceBy(neutralUnitListICanShootDirect);
				updated = true;
			}

			// Neutral can shoot not directly
			if (!THelperUnitList.AreListEqual(neutralUnitListICanShootNotDirect, NeutralUnitListICanShootNotDirect, true, true, m_HelperUniqueIdListOptimData))
			{
				NeutralUnitListICanShootNotDirect.ReplaceBy(neutralUnitListICanShootNotDirect);
				updated = true;
			}


			// Target is shoot directly
			if (targetPositionIsShootDirect != TargetPositionIsShootDirect)
			{
				TargetPositionIsShootDirect = targetPositionIsShootDirect;
				updated = true;
			}

			// Target is shoot not directly
			if (targetPositionIsShootNotDirect != TargetPositionIsShootNotDirect)
			{
				TargetPositionIsShootNotDirect = targetPositionIsShootNotDirect;
				updated = true;
			}

			// Target position
			if (THelperGeom.SquaredDistance2D(targetPosition, TargetPosition) > (0.5 * 0.5))
			{
				// The squared distance is compared with 0.25. A move from (0,0) to (0.3,0.3) gives
				// 0.18 and is ignored, while a move to (0.4,0.4) gives 0.32 and is stored.
				TargetPosition = targetPosition;
				updated = true;
			}

			// Log
			if (updated && unit.World.PrepareLog)
			{
				// Built only when something changed and the world's PrepareLog is set. List fields
				// are copied from the arguments and not from the stored lists, and null or empty
				// lists are left unset on the command.
				TCommandUpdateScanner commandUpdateScanner = new TCommandUpdateScanner();
				commandUpdateScanner.UnitId = unit.Id;

				if (enemyUnitListICanShootDirect != null && enemyUnitListICanShootDirect.Count > 0)
					commandUpdateScanner.EnemyUnitListICanShootDirect = enemyUnitListICanShootDirect;

				if (enemyUnitListICanShootNotDirect != null && enemyUnitListICanShootNotDirect.Count > 0)
					commandUpdateScanner.EnemyUnitListICanShootNotDirect = enemyUnitListICanShootNotDirect;

				if (enemyUnitListISee != null && enemyUnitListISee.Count > 0)
					commandUpdateScanner.EnemyUnitListISee = enemyUnitListISee;

				// Flags and the target position come from the stored properties. TargetPosition
				// may therefore be the old value when the move stayed under the 0.5 threshold.
				commandUpdateScanner.AmISeenByEnemy = AmISeenByEnemy;

				if (friendUnitListICanShootDirect != null && friendUnitListICanShootDirect.Count > 0)
					commandUpdateScanner.FriendUnitListICanShootDirect = friendUnitListICanShootDirect;

				if (friendUnitListICanShootNotDirect != null && friendUnitListICanShootNotDirect.Count > 0)
					commandUpdateScanner.FriendUnitListICanShootNotDirect = friendUnitListICanShootNotDirect;

				if (friendUnitListISee != null && friendUnitListISee.Count > 0)
					commandUpdateScanner.FriendUnitListISee = friendUnitListISee;

				if (neutralUnitListICanShootDirect != null && neutralUnitListICanShootDirect.Count > 0)
					commandUpdateScanner.NeutralUnitListICanShootDirect = neutralUnitListICanShootDirect;

				if (neutralUnitListICanShootNotDirect != null && neutralUnitListICanShootNotDirect.Count > 0)
					commandUpdateScanner.NeutralUnitListICanShootNotDirect = neutralUnitListICanShootNotDirect;

				if (neutralUnitListISee != null && neutralUnitListISee.Count > 0)
					commandUpdateScanner.NeutralUnitListISee = neutralUnitListISee;

				commandUpdateScanner.TargetPositionIsShootDirect = TargetPositionIsShootDirect;
				commandUpdateScanner.TargetPositionIsShootNotDirect = TargetPositionIsShootNotDirect;

				commandUpdateScanner.TargetPosition = TargetPosition;

				unit.World.ActionLog.AddCommand(commandUpdateScanner);
			}

			// True if any list, flag or the target position was replaced on this call.
			return updated;
		}

		/// <summary>
		/// Reads unit.Scanner rather than this instance. It picks a unit to shoot at first, and a
		/// unit to move toward only when nothing can be shot; either output may be null.
		/// </summary>
		public void BestEnemyTargetFromScanner
			(
				TUnit unit,
				TWeapon weapon,
				double reactionRadius,

				out TUnit unitIShouldShootAt,
				out TUnit unitIShouldMoveTo
			)
		{
			unitIShouldShootAt = null;
			unitIShouldMoveTo = null;

			double minRadiusShoot;
			// minRadiusShoot is the out value of RetrieveMaxShootRadius, the minimum shoot radius or 0
			// (the returned maximum is not used here). It is then squared so it can be compared with
			// squared distances. Targets closer than this value are skipped.
			unit.UnitType.RetrieveMaxShootRadius(unit, out minRadiusShoot);
			minRadiusShoot = minRadiusShoot * minRadiusShoot;

			// Squared so it compares directly with squared distances; for example, a reaction
			// radius of 10 becomes 100.
			double squaredReactionRadius = reactionRadius * reactionRadius;

			if (unit.Scanner != null)
			{
				// Only units with thinking AI, or any unit in arcade mode, get targets.
				if (unit.NoThinkingAI == false || unit.World.IsArcadeMode)
				{
					// Because && binds tighter than ||, the NoThinkingAI check applies only to the
					// danger-zone test. Selection continues if an enemy sees the unit, its people
					// are not the player, it is not hidden, or its position is marked dangerous
					// for a thinking unit.
					if (unit.Scanner.AmISeenByEnemy || unit.People.IsPlayer == false || unit.IsHidden == false || unit.People.DangerZoneGIS.IsMarked(unit.Position2D, unit.World.Scheduler.GameTimeInSeconds) && unit.NoThinkingAI == false)
					{
						// 1) Enemy reachable directly
						if (unit.Scanner.EnemyUnitListICanShootDirect.Count > 0)
						{
							// An avatar keeps its last targeted unit if that unit can still be
							// shot, lies outside the minimum radius and is within weapon range.
							// This path does not check that the unit is in the direct list.
							if (unit.UnitType.IsAvatar() && THelperAvatar.GetLastTargettedUnit(unit) != null && THelperAvatar.GetLastTargettedUnit(unit).UnitType.ShouldAIShootAtIt && minRadiusShoot <= THelperGeom.SquaredDistance2D(unit.Position2D, THelperAvatar.GetLastTargettedUnit(unit).Position2D) && IsInWeaponRange(unit, THelperAvatar.GetLastTargettedUnit(unit), weapon))
							{
								unitIShouldShootAt = THelperAvatar.GetLastTargettedUnit(unit);
							}
							else
							{
								// Otherwise the first direct-list enemy that may be shot, lies
								// beyond the minimum radius and is in weapon range wins. An avatar
								// accepts only soldier-category targets here.
								unitIShouldShootAt = unit.Scanner.EnemyUnitListICanShootDirect.FirstWithConditionOrNull
								(
									delegate(TUnit target)
									{
										double newSquaredDistance = THelperGeom.SquaredDistance2D(unit.Position2D, target.Position2D);
										return target.UnitType.ShouldAIShootAtIt && minRadiusShoot <= newSquaredDistance && IsInWeaponRange(unit, target, weapon) && (target.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier || unit.UnitType.IsAvatar() == false);
									}
								);
							}
						}

						// 2) Enemy reachable not directly
						if (weapon.IsShootNotDirect)
						{
							if (unit.Scanner.EnemyUnitListICanShootNotDirect.Count > 0)
							{
								// The same rules are applied to the not-direct list, but only when
								// the weapon can fire indirectly.
								TUnit notDirectTarget = null;
								if (unit.UnitType.IsAvatar() && THelperAvatar.GetLastTargettedUnit(unit) != null && THelperAvatar.GetLastTargettedUnit(unit).UnitType.ShouldAIShootAtIt && minRadiusShoot <= THelperGeom.SquaredDistance2D(unit.Position2D, THelperAvatar.GetLastTargettedUnit(unit).Position2D) && IsInWeaponRange(unit, THelperAvatar.GetLastTargettedUnit(unit), weapon))
								{
									notDirectTarget = THelperAvatar.GetLastTargettedUnit(unit);
								}
								else
								{
									notDirectTarget = unit.Scanner.EnemyUnitListICanShootNotDirect.FirstWithConditionOrNull
									(
										delegate(TUnit target)
										{
											double newSquaredDistance = THelperGeom.SquaredDistance2D(unit.Position2D, target.Position2D);
											return target.UnitType.ShouldAIShootAtIt && minRadiusShoot <= newSquaredDistance && IsInWeaponRange(unit, target, weapon) && (target.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier || unit.UnitType.IsAvatar() == false);
										}
									);
								}

								if (notDirectTarget != null)
								{
									// The not-direct candidate replaces the direct one only when
									// it is strictly closer. For example, a direct target at
									// squared distance 49 loses to a not-direct one at 36, and a
									// tie keeps the direct target.
									if (unitIShouldShootAt == null || THelperGeom.SquaredDistance2D(unit.Position2D, unitIShouldShootAt.Position2D) > THelperGeom.SquaredDistance2D(unit.Position2D, notDirectTarget.Position2D))
									{
										unitIShouldShootAt = notDirectTarget;
									}
								}
							}
						}

						// 3) Not thinking
						if (unitIShouldShootAt == null)
						{
							// A move target is chosen only when nothing can be shot and the AI is
							// thinking, so a non-thinking arcade unit never gets one.
							if (unit.NoThinkingAI == false)
							{
								// 3.1) Range not directly
								if (unit.Scanner.EnemyUnitListICanShootNotDirect.Count > 0)
								{
									unitIShouldMoveTo = unit.Scanner.EnemyUnitListICanShootNotDirect.FirstWithConditionOrNull
									(
										delegate(TUnit target)
										{
											double newSquaredDistance = THelperGeom.SquaredDistance2D(unit.Position2D, target.Position2D);
											// This uses the reaction radius instead of weapon
											// range; both bounds are inclusive.
											return target.UnitType.ShouldAIShootAtIt && minRadiusShoot <= newSquaredDistance && newSquaredDistance <= squaredReactionRadius && (target.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier || unit.UnitType.IsAvatar() == false);
										}
									);
								}

								// 3.2) Rest of the world
								TUnit newUnitIShouldMoveTo = unit.Scanner.EnemyUnitListISee.FirstWithConditionOrNull
								(
									delegate(TUnit target)
									{
										double newSquaredDistance = THelperGeom.SquaredDistance2D(unit.Position2D, target.Position2D);
										return target.UnitType.ShouldAIShootAtIt && minRadiusShoot <= newSquaredDistance && newSquaredDistance <= squaredReactionRadius && (target.UnitType.SelectionCategory() == EUnitTypeSelectionCategory.UnitSoldier || unit.UnitType.IsAvatar() == false);
									}
								);

								// A target from the seen list replaces the one found in 3.1 only
								// when it is strictly closer.
								if (newUnitIShouldMoveTo != null)
								{
									if (unit.Scanner.EnemyUnitListISee.Count > 0)
									{
										if (unitIShouldMoveTo == null || THelperGeom.SquaredDistance2D(unit.Position2D, newUnitIShouldMoveTo.Position2D) < THelperGeom.SquaredDistance2D(unit.Position2D, unitIShouldMoveTo.Position2D))
										{
											unitIShouldMoveTo = newUnitIShouldMoveTo;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Follows the same shape as the enemy version, but the caller's filter replaces the type,
		/// weapon-range, minimum-radius and seen-by-enemy checks.
		/// </summary>
		public void BestFriendTargetFromScanner
			(
				TUnit unit,
				IUnitFilter unitFilter,
				bool isShootNotDirect,
				double reactionRadius,

				out TUnit unitIShouldShootAt,
				out TUnit unitIShouldMoveTo
			)
		{
			unitIShouldShootAt = null;
			unitIShouldMoveTo = null;

			double squaredReactionRadius = reactionRadius * reactionRadius;

			if (unit.Scanner != null)
			{
				if (unit.NoThinkingAI == false || unit.World.IsArcadeMode)
				{
					// The first direct-list friend that the filter keeps becomes the shoot target.
					for (int indice = 0; indice < unit.Scanner.FriendUnitListICanShootDirect.Count; indice++)
					{
						TUnit target = unit.Scanner.FriendUnitListICanShootDirect[indice];
						if (unitFilter.KeepUnit(target))
						{
							unitIShouldShootAt = target;
							break;
						}
					}

					if (isShootNotDirect)
					{
						for (int indice = 0; indice < unit.Scanner.FriendUnitListICanShootNotDirect.Count; indice++)
						{
							TUnit target = unit.Scanner.FriendUnitListICanShootNotDirect[indice];
							if (unitFilter.KeepUnit(target))
							{
								// The loop stops at the first kept friend that is strictly closer
								// than the current pick, so the result is not necessarily the
								// closest friend in the list.
								if (unitIShouldShootAt == null || THelperGeom.SquaredDistance2D(unit.Position2D, unitIShouldShootAt.Position2D) > THelperGeom.SquaredDistance2D(unit.Position2D, target.Position2D))
								{
									unitIShouldShootAt = target;
									break;
								}
							}
						}
					}

					// 3) Not thinking
					if (unitIShouldShootAt == null)
					{
						// As with enemies, move targets are chosen only for thinking AI and only
						// when nothing can be shot.
						if (unit.NoThinkingAI == false)
						{
							// 3.1) Range not directly
							for (int indice = 0; indice < unit.Scanner.FriendUnitListICanShootNotDirect.Count; indice++)
							{
								TUnit target = unit.Scanner.FriendUnitListICanShootNotDirect[indice];
								if (unitFilter.KeepUnit(target))
								{
									double newSquaredDistance = THelperGeom.SquaredDistance2D(unit.Position2D, target.Position2D);
									// This bound is inclusive, while the seen-list loop below uses
									// a strict bound. A friend exactly at the reaction radius
									// therefore qualifies here but not in 3.2.
									if (newSquaredDistance <= squaredReactionRadius)
									{
										unitIShouldMoveTo = target;
										break;
									}
								}
							}

							// 3.2) Rest of the world
							for (int indice = 0; indice < unit.Scanner.FriendUnitListISee.Count; indice++)
							{
								TUnit target = unit.Scanner.FriendUnitListISee[indice];
								if (unitFilter.KeepUnit(target))
								{
									double newSquaredDistance = THelperGeom.SquaredDistance2D(unit.Position2D, target.Position2D);
									if (newSquaredDistance < squaredReactionRadius)
									{
										// With no pick from 3.1, the first kept seen friend inside
										// the radius is taken. Otherwise the first one strictly
										// closer than that pick replaces it.
										if (unitIShouldMoveTo == null)
										{
											unitIShouldMoveTo = target;
											break;
										}
										else
										{
											if (THelperGeom.SquaredDistance2D(unit.Position2D, target.Position2D) < THelperGeom.SquaredDistance2D(unit.Position2D, unitIShouldMoveTo.Position2D))
											{
												unitIShouldMoveTo = target;
												break;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		// Retour un bool pour savoir si target est a portee de unit, prend en compte l'environnement de unit (radius)
		public bool IsInWeaponRange(TUnit unit, TUnit target, TWeapon weapon)
		{
			double shootRadius = weapon.ShootRadius;
			if (unit.World.IsMultiPlayer)
			{
				// In multiplayer the weapon radius is raised to at least
				// TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER.
				shootRadius = System.Math.Max(weapon.ShootRadius, TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER);
			}
			// Reach extends by both units' scaled radii. Example: shoot radius 10, target radius 1
			// at scale 2 and shooter radius 0.5 at scale 2 give 13 (169 squared). A target at
			// distance 12 (144) is in range, but one at exactly 13 is not, because the compare is
			// strict.
			double shootDistance = shootRadius + target.UnitType.RetrieveRadius() * target.Scale + unit.UnitType.RetrieveRadius() * unit.Scale;
			double squaredDistance = THelperGeom.SquaredDistance2D(target.Position2D, unit.Position2D);
			return squaredDistance < (shootDistance * shootDistance);
		}

		// Retour un bool pour savoir si target est a portee de unit, prend en compte l'environnement de unit (radius)
		public bool IsInWeaponRange(TUnit unit, TVector2D targetPosition, TWeapon weapon)
		{
			double shootRadius = weapon.ShootRadius;
			if (unit.World.IsMultiPlayer)
			{
				shootRadius = System.Math.Max(weapon.ShootRadius, TWeapon.MIN_SHOOT_RADIUS_MULTIPLAYER);
			}
			// A bare position has no body, so only the shooter's scaled radius is added to the
			// shoot radius.
			double shootDistance = shootRadius + unit.UnitType.RetrieveRadius() * unit.Scale;
			double squaredDistance = THelperGeom.SquaredDistance2D(targetPosition, unit.Position2D);
			return squaredDistance < (shootDistance * shootDistance);
		}

		// Internal
		public bool CanShootAt(TUnit unit, TVector2D targetPosition, TWeapon weapon)
		{
			// The stored flags describe TargetPosition only, so the asked position must lie within
			// distance 1 of it (squared distance under 1). Anything farther returns false.
			if (THelperGeom.SquaredDistance2D(targetPosition, TargetPosition) < 1)
			{
				if (IsInWeaponRange(unit, targetPosition, weapon))
				{
					// A direct flag is enough, while the not-direct flag counts only if the weapon
					// can fire indirectly.
					if (TargetPositionIsShootDirect || (weapon.IsShootNotDirect && TargetPositionIsShootNotDirect))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		// Internal
		public bool CanShootAt(TUnit unit, TUnit target, TWeapon weapon)
		{
			// The target must appear in one of the shootable lists of any faction, whose
			// not-direct lists need an indirect weapon, and must also pass the range check.
			return
				(
					this.EnemyUnitListICanShootDirect.Contains(target) ||
					(weapon.IsShootNotDirect && this.EnemyUnitListICanShootNotDirect.Contains(target)) ||
					this.FriendUnitListICanShootDirect.Contains(target) ||
					(weapon.IsShootNotDirect && this.FriendUnitListICanShootNotDirect.Contains(target)) ||
					this.NeutralUnitListICanShootDirect.Contains(target) ||
					(weapon.IsShootNotDirect && this.NeutralUnitListICanShootNotDirect.Contains(target))
				) &&
					IsInWeaponRange(unit, target, weapon);
		}
	}
}
