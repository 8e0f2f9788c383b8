/*
 * Defines a script command that spawns one unit and keeps it wandering until the unit or its group
 * is gone. The command holds the ODX settings and runs in the AI scheduler phase as a non-atomic
 * command. It creates a TRuntimeCmdCreateUnitAndMoveItRandomly, which spawns the unit into its own
 * group and starts a timer. Every two seconds the timer may issue a short random move through an
 * order-sender unit. Killing the runtime command stops the timer and kills the group.
 */
using System;
using Common.Base;
using Common.CommandBase;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.RealTime;
using Common.Unit;
using Common.Geom;
using Common.World;
using Common.CommandScript;
using Message.I18N;
using Common.Helper;
using Message.Ressource;
using Common.CommandProtocol;
using UnitTemplate.Common;
using UnitTemplate.UnitType;
using UnitTemplate.Helper;

namespace UnitTemplate.CommandScript
{
    [ODXDoc( Name = "Create a unit, and move it randomly",
        Tip = "Create a unit, and move it randomly.")]
    public class TCommandCreateUnitAndMoveItRandomly : TCommand, IScriptCommand
    {
		[ODXConstraintIsUnitType(Tip = "Unit Type.")]
		[ODX]
        public int UnitType;

        [ODXConstraintIsPeopleNotNull(Tip = "Faction of unit.")]
        [ODX]
        public int Faction;

        [ODXConstraintIsBoolean(Tip = "Adjust kills with map difficulty")]
        [ODX]
        public bool UseMapDifficultyBonus;

        [ODXConstraintIsUnitOrNull(Tip = "Location.", UnitFilterType = typeof(TUnitFilterTag))]
        [ODX]
        public int StartLocation;

        ILog m_LogScriptOrNull = null;

        /// <summary>
        /// Lets the runtime command reach the log set on the command.
        /// </summary>
        internal ILog LogScriptOrNull { get { return m_LogScriptOrNull; } }

        public TCommandCreateUnitAndMoveItRandomly()
        { }

		/// <summary>
		/// A zero StartLocation is accepted and means a random spawn point. Any other value must
		/// name an existing unit whose type is a tag (TUnitTemplateBalise).
		/// </summary>
		public bool IsValid(TWorld world, out string error)
		{
            if (world.GetPeopleFromId(Faction) == null)
            {
                error = "Unknown Faction with Id=" + Faction;
                return false;
            }
            if (StartLocation != 0)
            {
                TUnit unit;
                if (world.UnitDico.TryGetValue(StartLocation, out unit) == false)
                {
                    error = "Unknown StartLocation with Id=" + StartLocation;
                    return false;
                }
                if ((unit.UnitType is TUnitTemplateBalise) == false)
                {
                    error = "StartLocation with Id=" + StartLocation + " is not a Tag";
                    return false;
                }
            }
            error = null;
            return true;
		}

        public void SetLogScript(ILog logScriptOrNull)
        {
            m_LogScriptOrNull = logScriptOrNull;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdCreateUnitAndMoveItRandomly(this);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override bool IsAtomic
        {
            get { return false; }
        }

        public override TTimeInterval GetScheduleData()
        {
            return TTimeInterval.CreateUnknown();
        }
    }

    /// <summary>
    /// Runtime state for one execution: the polling timer, the group holding the spawned unit, and
    /// the game time of the last move order sent. That time starts at 0.0, meaning no order yet.
    /// </summary>
    public class TRuntimeCmdCreateUnitAndMoveItRandomly : TRuntimeCmd, IOnTimer
    {
        TTaskTimer m_TaskTimer = null;
        TGroup m_Group = null;
        double m_GameTimeLastSendOrder = 0.0;

        public TRuntimeCmdCreateUnitAndMoveItRandomly(TCommand command) : base(command)
        { }
        /// <summary>
        /// The spawn point starts as a random point inside the world. For example, world size 200
        /// by 100 with random values 0.25 and 0.5 gives (50, 50). A non-zero StartLocation replaces
        /// it with that tag's position.
        /// </summary>
        public override void Run(IContextGetter contextGetter)
        {
            // Choose a random location
            TVector2D location = new TVector2D(
                              TSuper.RandomDoubleBetweenZeroAndOne() * contextGetter.World.Size.X,
                              TSuper.RandomDoubleBetweenZeroAndOne() * contextGetter.World.Size.Y);

            TCommandCreateUnitAndMoveItRandomly cmd = (Command as TCommandCreateUnitAndMoveItRandomly);
            if (cmd.StartLocation != 0) location = contextGetter.World.UnitDico[cmd.StartLocation].Position2D;

            // Create a unit
            TPeople peopleOfUnit = contextGetter.World.GetPeopleFromId(cmd.Faction);
            TUnitTypeSpawner unitTypePlayer = TODX.GetSingleton().ODXDatabase.GetObject<TUnitTypeSpawner>("/UTV/Spawner");
            // Parallel lists handed to SpawnUnit: one unit type, and one matching value. That
            // value comes from AdjustKillsWithMapDifficulty(0, world) when the bonus is on, and is
            // 0 otherwise.
            TList<int> list1 = new TList<int>();
            TList<int> list2 = new TList<int>();
            list1.Add(cmd.UnitType);
            if (cmd.UseMapDifficultyBonus)
            {
                list2.Add(THelperSpawnFromServer.AdjustKillsWithMapDifficulty(0, contextGetter.World));
            }
            else
            {
                list2.Add(0);
            }
            // The unit goes into a fresh group, so OnTimer and OnKilled can track and kill exactly
            // this unit.
            m_Group = contextGetter.World.CreateNewEmptyGroup( null );
            THelperSpawnFromServer.SpawnUnit(contextGetter.World, peopleOfUnit, location, new TVector2D(1.0, 0.0), 1.0,
                                    list1, list2, null, m_Group, null, 3.0);

            if (cmd.LogScriptOrNull != null)
            {
                cmd.LogScriptOrNull.Log(0, () => "Random unit spawned at " + location.ToDisplayableString());
            }
            // The timer runs in the AI phase starting from the current game time. After each call,
            // OnTimer sets the wait before the next call.
            m_TaskTimer = new TTaskTimer(contextGetter.World.Scheduler.PhaseAI, this);
            m_TaskTimer.Run(contextGetter.World.Scheduler.GameTimeInSeconds);
        }

		/// <summary>
		/// Stops the timer first so OnTimer is not called again, then kills the group unless it is
		/// already dead.
		/// </summary>
		protected override void OnKilled()
		{
			base.OnKilled();
            if (m_TaskTimer != null)
            {
                m_TaskTimer.Kill();
            }
            if (m_Group.Killed == false) m_Group.Kill();
		}

        /// <summary>
        /// Polls every 2 seconds. A killed group ends the command, and only the first unit of the
        /// group is driven.
        /// </summary>
        public void OnTimer(bool isFirstTimer, out double waitingTime)
        {
            TCommandCreateUnitAndMoveItRandomly cmd = (Command as TCommandCreateUnitAndMoveItRandomly);
            waitingTime = 2.0;
            if (m_Group.Killed)
            {
                Kill();
                return;
            }
            if (m_Group.UnitList.Count > 0)
            {
                // Get Unit
                TUnit unit = m_Group.UnitList[0];
                // A new move is sent if the unit has no order or a non-destination order, or is
                // within 5 units of its destination. It is also sent if the last order is over 10
                // seconds old: last order at 100 with game time 111 gives 100 < 101, so it
                // resends.
                if (unit.FirstOrder == null ||
                    (unit.FirstOrder is TOrderWithDestination) == false ||
                    THelperGeom.Distance2D((unit.FirstOrder as TOrderWithDestination).Destination, unit.Position2D) < 5.0 ||
                    m_GameTimeLastSendOrder < unit.World.Scheduler.GameTimeInSeconds - 10.0)
                {
                    m_GameTimeLastSendOrder = unit.World.Scheduler.GameTimeInSeconds;

                    // A fresh order-sender unit is created at the unit's position for each move,
                    // and it delivers the order once started.
                    TUnitTypeOrderSender unitTypeOrderSender = TODX.GetSingleton().ODXDatabase.GetObject<TUnitTypeOrderSender>("/UTV/OrderSender");
                    TUnit unitGiveOrder = unitTypeOrderSender.CreateUnit(unit.World, unit.People,
                            unit.Position2D, new TVector2D(1.0, 0.0), 1.0, -1);

                    // Move around
                    // Vector Position Random
                    TVector2D locationMove = unit.Position2D.Add(new TVector2D(TSuper.RandomDoubleBetweenMinusOneAndOne() * 10.0,
                                          TSuper.RandomDoubleBetweenMinusOneAndOne() * 10.0));
                    // The random offset is at most 10 on each axis and is clamped into the world
                    // bounding box, so the destination stays on the map.
                    locationMove = unit.World.GetBoundingBox().SetInside(locationMove);
                    unitTypeOrderSender.Prepare(unitGiveOrder,
                        new TList<TUnit>().Add(unit), locationMove);

                    unitGiveOrder.Start();
                    if (cmd.LogScriptOrNull != null)
                    {
                        cmd.LogScriptOrNull.Log(0, () => "Random unit move order to " + locationMove.ToDisplayableString());
                    }
                }
            }
            else if (m_GameTimeLastSendOrder > 0.0)
            {
                // An empty group only ends the command after at least one order was sent. Before
                // that, the timer keeps polling.
                Kill(); // Kill ourselves when unit is killed
            }
        }
    }
}
