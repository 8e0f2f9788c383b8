/*
 * Sends units endlessly around a loop of tag waypoints. The abstract command validates waypoint
 * ids and creates a TRuntimeCmdPatrol; its two subclasses supply the units, either one unit by id
 * or a group from a selecter that the runtime may poll until it has members. The runtime resolves
 * the waypoints to positions once, then repeats a cycle. SendOrder clears the units' orders,
 * starts an order-sender unit aimed at the current waypoint and advances the index. A 0.2 second
 * timer then waits until some unit holds a first order and tracks those orders, and deaths of
 * tracked orders or units trigger the next SendOrder. The patrol ends only when no units remain.
 */
using System;
using System.Collections.Generic;
using Common.Base;
using Common.CommandBase;
using Common.ODX;
using Common.World;
using Common.CommandScript;
using Common.Unit;
using Common.Geom;
using Common.RealTime;
using Common.Generic;
using Common.Interface;

using UnitTemplate.UnitType;
using UnitTemplate.Common;


namespace UnitTemplate.CommandScript
{
    public abstract class TAbstractCommandPatrol : TCommand
    {
        [ODX]
        [ODXConstraintIsUnitListWithAtLeastOneElement(Tip = "Patrol way points as Tags.", UnitFilterType = typeof(TUnitFilterTag))]
        public TList<int> WayPointList;

        /// <summary>
        /// Optional log set through SetLogScript; the runtime reads it through LogScriptOrNull.
        /// </summary>
        protected ILog m_LogScriptOrNull;
        internal ILog LogScriptOrNull { get { return m_LogScriptOrNull; } }

        public TAbstractCommandPatrol()
            : base()
        {
        }

        public void SetLogScript(ILog logScriptOrNull)
        {
            m_LogScriptOrNull = logScriptOrNull;
        }

        public override TRuntimeCmd CreateRuntimeCmd()
        {
            return new TRuntimeCmdPatrol(this);
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter)
        {
            return contextGetter.World.Scheduler.PhaseAI;
        }

        public override bool IsAtomic
        {
            get
            {
                // A patrol never completes on its own, so it is never atomic and its duration is
                // unknown.
                return false;
            }
        }

        public override TTimeInterval GetScheduleData()
        {
            return TTimeInterval.CreateUnknown();
        }

        /// <summary>
        /// Every listed id must be a unit whose type is a tag. An empty list passes, while a null
        /// list fails.
        /// </summary>
        public virtual bool IsValid(TWorld world, out string error)
        {
            if (WayPointList != null)
            {
                foreach (int id in WayPointList)
                {
                    TUnit unitOrNull;
                    if (!world.UnitDico.TryGetValue(id, out unitOrNull))
                    {
                        error = "Unknown WayPoint with Id=" + id;
                        return false;
                    }
                    if (!(unitOrNull.UnitType is TUnitTemplateBalise))
                    {
                        error = "WayPoint with Id=" + id + " is not a Tag";
                        return false;
                    }
                }

                error = null;

                return true;
            }
            error = "WayPointList can't be NULL";
            return false;
        }

        /// <summary>
        /// Returns the units to patrol now. The group output is the group to poll when that list is
        /// empty, or null when there is none to poll.
        /// </summary>
        public abstract TList<TUnit> GetUnitList_OrGroupIfEmpty(TWorld world, out TGroup group);
    }

    [ODXDoc(Name = "Patrol", Tip = "Unit will infinitly patrol following waypoints.")]
    public class TCommandPatrol : TAbstractCommandPatrol, IUnitId, IScriptCommand
    {
        [ODX]
        [ODXConstraintIsIntStrictlyPositive(IsNotEditable = true)]
        public int _UnitId;
        public int UnitId { get { return _UnitId; } set { _UnitId = value; } }

        public TCommandPatrol()
            : base()
        {
        }

        public override bool IsValid(TWorld world, out string error)
        {
            if (base.IsValid(world, out error))
            {
                if (world.UnitDico.ContainsKey(UnitId))
                {
                    error = null;
                    return true;
                }

                error = "Unknown unit with Id=" + UnitId;
                return false;
            }
            return false;
        }
        /// <summary>
        /// No group is ever given here, so a missing unit gives an empty list and the patrol ends
        /// on its first poll.
        /// </summary>
        public override TList<TUnit> GetUnitList_OrGroupIfEmpty(TWorld world, out TGroup group)
        {
            group = null;
            TUnit unitOrNull;
            TList<TUnit> ret = new TList<TUnit>();
            if (world.UnitDico.TryGetValue(UnitId, out unitOrNull))
                ret.Add(unitOrNull);
            return ret;
        }
    }

    [ODXDoc(Name = "Group Patrol", Tip = "Units will infinitly patrol following waypoints.")]
    public class TCommandPatrolGroup : TAbstractCommandPatrol, IScriptCommand
    {
        [ODX]
        [ODXConstraintIsObjectNotNullAndConstraintOK(Tip = "Units who patrol.")]
        public TGroupSelecter UnitListSelecter;

        public TCommandPatrolGroup()
            : base()
        {
        }

        public override TList<TUnit> GetUnitList_OrGroupIfEmpty(TWorld world, out TGroup group)
        {
            // Returns a copy of the group's units, and hands back the group itself so the runtime
            // can read its live list later.
            group = UnitListSelecter.GetGroup(world);
            return group.UnitList.CopyOfList();
        }

        public override bool IsValid(TWorld world, out string error)
        {
            // Base waypoint checks run first; a null selecter returns false with error keeping the
            // null the base set on success.
            return (
                base.IsValid(world, out error) &&
                UnitListSelecter != null && UnitListSelecter.IsValid(world, out error)
            );
        }
    }

    public class TRuntimeCmdPatrol : TRuntimeCmd, IOnKillableElementKilled, IOnTimer
    {
        /// <summary>
        /// Index into m_WayPointArray of the waypoint the next SendOrder targets; it wraps back to
        /// 0.
        /// </summary>
        int m_CurrentWayPointIndice;
        TVector2D[] m_WayPointArray;
        /// <summary>
        /// Parallel to m_WayPointArray; holds each tag's first string property and is used for log
        /// messages only.
        /// </summary>
        string[] m_WayPointName;

        /// <summary>
        /// Both lists are built with this runtime, which implements IOnKillableElementKilled, as
        /// their listener. m_OrderList holds the units' tracked first orders and m_UnitList holds
        /// the patrolling units.
        /// </summary>
        TKillableListWithEvent<TOrder> m_OrderList = null;
        TKillableListWithEvent<TUnit> m_UnitList = null;

        TTaskTimer m_TaskTimer;
        /// <summary>
        /// False while waiting for units to appear and true once orders are being sent; this flag
        /// switches what OnTimer does.
        /// </summary>
        bool m_Started;
        TWorld m_World;
        TGroup m_Group;

        public TRuntimeCmdPatrol(TCommand command)
            : base(command)
        {
            m_OrderList = new TKillableListWithEvent<TOrder>(this);
            m_UnitList = new TKillableListWithEvent<TUnit>(this);
        }

        public override void Run(global::Common.World.IContextGetter contextGetter)
        {
            m_World = contextGetter.World;
            TAbstractCommandPatrol command = Command as TAbstractCommandPatrol;

            m_WayPointArray = new TVector2D[command.WayPointList.Count];
            m_WayPointName = new string[command.WayPointList.Count];

            m_CurrentWayPointIndice = 0;

            m_OrderList = new TKillableListWithEvent<TOrder>(this);
            bool allWayPointsOnGround = true;
            // Waypoints are resolved in list order, so the patrol visits them in the order they
            // were listed.
            for (int i = 0; i < command.WayPointList.Count; i++)
            {
                int unitId = command.WayPointList[i];
                TUnit unit = contextGetter.World.UnitDico[unitId];
                if(unit.UnitType is TUnitTemplateBalise)
                {
                    m_WayPointArray[i] = unit.Position2D;
                    m_WayPointName[i] = (unit.FindProperty(unit.UnitType.PropertyList[0]) as TPropertyString).StringValue;
                }
                else
                {
                    // A single non-tag waypoint leaves its slots empty and stops the patrol from
                    // starting at all.
                    allWayPointsOnGround = false;
                }
            }
            if (allWayPointsOnGround)
            {
                m_UnitList.AddRange(command.GetUnitList_OrGroupIfEmpty(contextGetter.World, out m_Group));
                if (command.LogScriptOrNull != null)
                    command.LogScriptOrNull.Log(1, delegate() { return "Patrol Started."; });
                // With no units yet, the patrol polls until the group has units; the single unit
                // variant has no group, so its first poll ends the patrol.
                if (m_UnitList.Count > 0)
                {
                    m_Started = true;
                    SendOrder();
                }
                else
                    WaitUnitReady();
            }
            else
            {
                // With bad waypoints no units are taken, no timer runs and no order is sent.
                contextGetter.World.Log(-1, delegate() { return "Map Script error: bad waypoints"; });
            }
        }

        /// <summary>
        /// Starts polling for units; OnTimer handles these ticks while m_Started is false.
        /// </summary>
        void WaitUnitReady()
        {
            m_TaskTimer = new TTaskTimer(m_World.Scheduler.PhaseAI, this);
            m_TaskTimer.Run(m_World.Scheduler.GameTimeInSeconds);
        }
        void SendOrder()
        {
            TAbstractCommandPatrol command = Command as TAbstractCommandPatrol;

            if (m_UnitList.Count > 0)
            {
                if (command.LogScriptOrNull != null)
                {
                    string unitDebug;
                    if (m_UnitList.Count == 1)
                        unitDebug = "(" + m_UnitList[0].Log() + ")";
                    else
                        unitDebug = "(" + m_UnitList.Count + " units)";
                    // Logs the waypoint index before it is advanced below, so the message names
                    // the waypoint actually targeted.
                    command.LogScriptOrNull.Log(1, delegate() { return "Patrol " + unitDebug + " send order to go to waypoint " + m_CurrentWayPointIndice + " at position " + m_WayPointName[m_CurrentWayPointIndice]; });
                }

                // Tracked orders are dropped before the units' orders are killed, so those kills
                // no longer count against the tracked set.
                m_OrderList.Clear();
                foreach (TUnit unit in m_UnitList)
                {
                    if (unit.OrderListOrNull != null)
                        unit.OrderListOrNull.KillAllElements();
                }

                TUnit refUnit = m_UnitList[0];
                // A new order-sender unit is created at the first unit's position and people. It
                // is then prepared with a copy of the unit list and the target position before it
                // is started.
                TUnitTypeOrderSender orderSender = TODX.GetSingleton().ODXDatabase.GetObject<TUnitTypeOrderSender>((TString)"/UTV/OrderSender");

                TUnit senderUnit = orderSender.CreateUnit(refUnit.World, refUnit.People, refUnit.Position2D, new TVector2D(1, 0), 1, -1);
                orderSender.Prepare(senderUnit, m_UnitList.CopyOfList(), m_WayPointArray[m_CurrentWayPointIndice]);
                senderUnit.Start();

                // With three waypoints the index runs 0, 1, 2, 0, 1 and so on.
                m_CurrentWayPointIndice++;
                if (m_CurrentWayPointIndice == m_WayPointArray.Length)
                    m_CurrentWayPointIndice = 0;

                // Each send starts a fresh timer that polls until some unit has a first order.
                m_TaskTimer = new TTaskTimer(refUnit.World.Scheduler.PhaseAI, this);
                m_TaskTimer.Run(refUnit.World.Scheduler.GameTimeInSeconds);
            }
            else
            {
                if (command.LogScriptOrNull != null)
                    command.LogScriptOrNull.Log(1, delegate() { return "Patrol killed because no more units."; });
                Kill();
            }
        }

        /// <summary>
        /// Called when a tracked order or unit dies. With no units left, SendOrder ends the patrol.
        /// Otherwise nothing happens while the timer is still polling, and the next waypoint is
        /// sent once the tracked orders fall below 1 + units / 4. For 8 units that limit is 3, so
        /// the next order goes out when 2 tracked orders remain. For 1 to 3 units the limit is 1,
        /// so every tracked order must be gone.
        /// </summary>
        public void OnKillableElementKilled(TKillable killable, TKillableRefBase sender)
        {
            if (!Killed)
            {
                if (m_UnitList.Count == 0)
                {
                    SendOrder();
                }
                else if (m_TaskTimer == null)
                {                    
                    if (m_OrderList.Count < 1 + m_UnitList.Count / 4)
                    {
                        SendOrder();
                    }
                }
            }
        }

        public void OnTimer(bool isFirstTimer, out double waitingTime)
        {
            if (m_Started)
            {
                // Once sending has started, each tick collects every unit's first order for
                // tracking. Finding any stops the timer, which lets order deaths drive the next
                // send; otherwise the timer checks again in 0.2 seconds.
                foreach (TUnit unit in m_UnitList)
                {
                    if (unit.FirstOrder != null)
                        m_OrderList.Add(unit.FirstOrder);
                }

                if (m_OrderList.Count > 0)
                {
                    m_TaskTimer.Kill();
                    m_TaskTimer = null;
                    waitingTime = 0;
                }
                else
                {
                    waitingTime = 200 / 1000.0;
                }
            }
            else
            {
                if (m_Group == null || m_Group.UnitList.Count > 0)
                {
                    // The timer is killed and cleared before SendOrder, which starts a new timer
                    // of its own.
                    m_TaskTimer.Kill();
                    m_TaskTimer = null;
                    waitingTime = 0;
                    m_Started = true;
                    if (m_Group != null)
                        m_UnitList.AddRange(m_Group.UnitList);
                    SendOrder();
                }
                else
                {
                    waitingTime = 200 / 1000.0;
                }
            }
        }
        /// <summary>
        /// Stops any polling timer so no tick reaches a killed patrol.
        /// </summary>
        protected override void OnKilled()
        {
            base.OnKilled();
            if (m_TaskTimer != null)
                m_TaskTimer.Kill();
        }
    }
}
