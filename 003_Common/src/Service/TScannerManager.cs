/*
 * Runs visibility and firing-range scans for units, either queued for a worker thread or
 * immediately on the caller's thread. AskScan queues a unit with its scanner memory at most once.
 * Each ThreadProc call takes one live queued unit under the world's reader lock and hands it to
 * Scan. Scan fills shared scratch lists through FillSeeList and FillShootList and sorts them by
 * distance. When the result is new or changed, Scan sends a TCommandUpdateScanner to the unit's AI
 * and stores the result with UpdateScanner. Every scan shares those scratch lists, so each Scan
 * call runs under the lock on m_ListEnemySeen, and queued units are only processed once Start has
 * created the worker.
 */
using System;
using System.Collections.Generic;
using Common.Lib;
using Common.Unit;
using Common.Geom;
using Common.World;
using Common.Generic;
using Common.Helper;
using Common.Filter;
using Common.RealTime;
using Common.CommandProtocol;
using System.Threading;
using Common.CommandIAClient;

namespace Common.Service
{
    public class TScannerManager : TSuper
    {
        #region Variables
        /// <summary>
        /// Worker thread whose body is ThreadProc; created by Start and dropped by Stop.
        /// </summary>
        TThreadHandle m_ThreadHandle;
        /// <summary>
        /// Recycled pairs with both fields nulled. AskScan reuses them before allocating, and
        /// ThreadProc puts back every pair it dequeues; guarded by the lock on m_UnitQueue.
        /// </summary>
        TList<TPair<TUnit, IScannerMemory>> m_FreePairList;
        TQueue<TPair<TUnit, IScannerMemory>> m_UnitQueue;
        /// <summary>
        /// Units currently waiting in m_UnitQueue, so AskScan can reject duplicates without walking
        /// the queue; kept in step with it under the same lock.
        /// </summary>
        TSet<TUnit> m_UnitInQueue;

        TWorld m_WorldSlave;

        /// <summary>
        /// Scratch results for one scan, filled and cleared within Scan. Because these instances
        /// are shared, the lock on m_ListEnemySeen serializes every Scan call, whether it comes
        /// from the worker thread or from ScanNow.
        /// </summary>
        TList<TUnit> m_ListEnemySeen;
        TList<TUnit> m_ListFriendSeen;
        TList<TUnit> m_ListEnemyShootDirect;
        TList<TUnit> m_ListEnemyShootNotDirect;
        TList<TUnit> m_ListFriendShootDirect;
        TList<TUnit> m_ListFriendShootNotDirect;
        TList<TUnit> m_ListNeutralShootDirect;
        TList<TUnit> m_ListNeutralShootNotDirect;
        TList<TUnit> m_ListNeutralSeen;
        /// <summary>
        /// Reused working data passed to every AreListEqual call in Scan.
        /// </summary>
        THelperUniqueIdListOptimData<TUnit> m_HelperUniqueIdListOptimData;
        /// <summary>
        /// One comparer is reused by all sorts; Scan moves its Center to the scanning unit before
        /// sorting.
        /// </summary>
        TUnitComparerDistanceToPosition m_UnitComparerDistanceToPosition;
        /// <summary>
        /// Collision space the ray tracer prepares per scan for the worker thread; ScanNow uses the
        /// separate instance below.
        /// </summary>
        IGIS_F<TPolygon2D_F> m_RestrictedCollisionSpace;
        IGIS_F<TPolygon2D_F> m_RestrictedCollisionSpaceForScanNow;
        /// <summary>
        /// Pool of empty temporary lists borrowed by FillSeeList and FillShootList, guarded by its
        /// own lock.
        /// </summary>
        TList<TList<TUnit>> m_Cache;
        /// <summary>
        /// Lets ThreadProc log the worker's managed thread id only for the first unit it scans.
        /// </summary>
        bool m_ThreadIdHasBeenDisplayed;
        #endregion

        public TScannerManager(TWorld worldSlave)
        {
            m_UnitQueue = new TQueue<TPair<TUnit, IScannerMemory>>();
            m_FreePairList = new TList<TPair<TUnit, IScannerMemory>>();
            m_UnitInQueue = new TSet<TUnit>();
            m_WorldSlave = worldSlave;
            m_Cache = new TList<TList<TUnit>>();
            m_ListEnemySeen = new TList<TUnit>();
            m_ListFriendSeen = new TList<TUnit>();
            m_ListEnemyShootDirect = new TList<TUnit>();
            m_ListEnemyShootNotDirect = new TList<TUnit>();
            m_ListFriendShootDirect = new TList<TUnit>();
            m_ListFriendShootNotDirect = new TList<TUnit>();
            m_ListNeutralShootDirect = new TList<TUnit>();
            m_ListNeutralShootNotDirect = new TList<TUnit>();
            m_ListNeutralSeen = new TList<TUnit>();
            m_HelperUniqueIdListOptimData = new THelperUniqueIdListOptimData<TUnit>();
            // Center starts at zero and is replaced by Scan before every sort.
            m_UnitComparerDistanceToPosition = new TUnitComparerDistanceToPosition(TVector2D.Zero);
            m_RestrictedCollisionSpace = new TBoundingBox2DTree_F<TPolygon2D_F>(0.1f);
            m_RestrictedCollisionSpaceForScanNow = new TBoundingBox2DTree_F<TPolygon2D_F>(0.1f);
        }

        /// <summary>
        /// Number of units waiting to be scanned, read under the queue lock so it agrees with
        /// AskScan and ThreadProc.
        /// </summary>
        public int QueueLength
        {
            get
            {
                lock (m_UnitQueue)
                {
                    return m_UnitQueue.Count;
                }
            }
        }

        public void Start()
        {
            // The thread name includes the world name, and ThreadProc is its body; each call of
            // ThreadProc handles at most one unit.
            m_ThreadHandle = TThreadScheduler.GetSingleton().CreateThread(m_WorldSlave.Name + " ScannerManager", ThreadProc);
            m_ThreadHandle.Start();
        }

        public void Stop()
        {
            // Waits for the worker to finish before clearing, so the queue and set are emptied
            // only once nothing can dequeue from them. Pooled pairs in m_FreePairList are kept for
            // reuse.
            m_ThreadHandle.AskShutdown();
            m_ThreadHandle.Join();
            m_ThreadHandle = null;
            m_UnitQueue.Clear();
            m_UnitInQueue.Clear();
            DecHeapCounter(typeof(System.Threading.Thread));
        }

        /// <summary>
        /// Handles at most one queued unit per call and returns 5 when no live unit was taken, 0
        /// once a scan began, even if it threw. The world's reader lock is held across both the
        /// dequeue and the scan.
        /// </summary>
        int ThreadProc()
        {
            bool busy = false;
            TPair<TUnit, IScannerMemory> pair = null;
            try
            {
                m_WorldSlave.WorldReaderWriterLock.AcquireReaderLock();
                lock (m_UnitQueue)
                {
                    // Units killed while waiting are skipped: their pair is emptied and recycled,
                    // and the loop continues until a live unit is found or the queue is empty.
                    // Removing the unit from m_UnitInQueue at dequeue lets AskScan queue it again
                    // while it is being scanned.
                    while (m_UnitQueue.Count > 0 && pair == null)
                    {
                        pair = m_UnitQueue.Dequeue();
                        m_UnitInQueue.Remove(pair.First);
                        if (pair.First.Killed)
                        {
                            pair.First = null;
                            pair.Second = null;
                            m_FreePairList.Add(pair);
                            pair = null;
                        }
                    }
                }
                if (pair != null)
                {
                    if (!m_ThreadIdHasBeenDisplayed)
                    {
                        m_WorldSlave.Log(2, () => "TScannerManager threadId = " + Thread.CurrentThread.ManagedThreadId);
                        m_ThreadIdHasBeenDisplayed = true;
                    }
                    busy = true;
                    TVector2D targetPositionToScanOrNull;
                    // The unit type decides whether a target position is scanned; when it answers
                    // no, the out value is discarded and Null is passed, which Scan treats as no
                    // target.
                    bool shouldScanTargetPosition = pair.First.UnitType.ShouldScanTargetPosition(pair.First, out targetPositionToScanOrNull);
                    if (!shouldScanTargetPosition)
                    {
                        targetPositionToScanOrNull = TVector2D.Null;
                    }
                    lock (m_ListEnemySeen)
                    {
                        // The friend flag is asked of the unit type on every scan; the lock keeps
                        // ScanNow off the shared scratch lists meanwhile.
                        Scan(pair.First, pair.Second, pair.First.UnitType.ShouldScanFriendUnits(pair.First), targetPositionToScanOrNull, m_RestrictedCollisionSpace);
                    }
                    // Fields are nulled before the pair goes back to the pool, so the pooled pair
                    // holds no reference to the unit or its memory.
                    pair.First = null;
                    pair.Second = null;
                    lock (m_UnitQueue)
                    {
                        m_FreePairList.Add(pair);
                    }
                }
            }
            catch (Exception e)
            {
                m_WorldSlave.LogException(e, () => "TScannerManager.ThreadProc");
            }
            finally
            {
                m_WorldSlave.WorldReaderWriterLock.ReleaseReaderLock();
            }

            if (!busy)
            {
                return 5;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Queues a unit for the worker thread. A null unit is ignored, and so is a unit already
        /// waiting; in that case the new scannerMemory is dropped and the scan uses the memory
        /// given when the unit was first queued.
        /// </summary>
        public void AskScan(TUnit unit, IScannerMemory scannerMemory)
        {
            lock (m_UnitQueue)
            {
                if (!m_UnitInQueue.Contains(unit) && unit != null)
                {
                    TPair<TUnit, IScannerMemory> pair;
                    if (m_FreePairList.Count > 0)
                    {
                        pair = m_FreePairList.RemoveLastAndReturnIt();
                    }
                    else
                    {
                        pair = new TPair<TUnit, IScannerMemory>();
                    }
                    pair.First = unit;
                    pair.Second = scannerMemory;
                    m_UnitQueue.Enqueue(pair);
                    m_UnitInQueue.Add(unit);
                }
            }
        }

        /// <summary>
        /// Scans a unit synchronously on the caller's thread, with the friend flag and target
        /// position supplied by the caller instead of by the unit type. A fresh
        /// TCommandScanner_State built from the unit serves as scanner memory, and exceptions are
        /// logged, not rethrown.
        /// </summary>
        public void ScanNow(TUnit unit, bool shouldScanFriendUnits, TVector2D targetPositionToScanOrNull)
        {
            try
            {
                unit.World.WorldReaderWriterLock.AcquireReaderLock();
                TCommandScanner_State scanner = new TCommandScanner_State(unit);
                lock (m_ListEnemySeen)
                {
                    // Uses the ScanNow collision space, not the worker's.
                    Scan(unit, scanner, shouldScanFriendUnits, targetPositionToScanOrNull, m_RestrictedCollisionSpaceForScanNow);
                }
            }
            catch (Exception e)
            {
                unit.World.LogException(e, () => "TScannerManager.ScanNow");
            }
            finally
            {
                unit.World.WorldReaderWriterLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Builds the unit's current seen and shootable lists for enemies, friends and neutrals,
        /// checks the target position, and publishes the result only when it is new or differs from
        /// unit.Scanner. Both callers hold the lock on m_ListEnemySeen, because every list filled
        /// here is shared, and a world reader lock while positions and the ray tracer are read.
        /// </summary>
        void Scan(TUnit unit, IScannerMemory scannerMemory, bool shouldScanFriendUnits, TVector2D targetPositionToScanOrNull, IGIS_F<TPolygon2D_F> restrictedCollisionSpace)
        {
            TPerf.Start("Scanner");
            bool targetPositionIsShootDirect = false;
            bool targetPositionIsShootNotDirect = false;

            bool hasBeenSuccessfullyHandShakedToAi;
            double visionRadius = unit.UnitType.RetrieveVisionRadius(unit, out hasBeenSuccessfullyHandShakedToAi);
            double shootRadiusExtra;
            double maxShootRadius = unit.UnitType.RetrieveMaxShootRadius(unit, out shootRadiusExtra);

            bool activatedForDebug = unit.UnitClientData.ActivatedForDebug;
            // Besides filling the three seen lists, this makes scannerMemory.EnemyUnitISeeList
            // match the enemies seen now.
            FillSeeList(unit, visionRadius, m_ListEnemySeen, m_ListFriendSeen, m_ListNeutralSeen, scannerMemory.UnitFilterEnemy, scannerMemory.UnitFilterFriend, scannerMemory.UnitFilterNeutral, scannerMemory.EnemyUnitISeeList, restrictedCollisionSpace);
            // Enemy shoot candidates are the units passing UnitFilterEnemySeenByMyPeople, not only
            // those this unit sees itself; friends are considered only when shouldScanFriendUnits
            // is true.
            FillShootList(unit, m_ListEnemySeen, maxShootRadius, m_ListEnemyShootDirect, m_ListEnemyShootNotDirect, scannerMemory.UnitFilterEnemySeenByMyPeople);
            if (shouldScanFriendUnits)
            {
                FillShootList(unit, m_ListFriendSeen, maxShootRadius, m_ListFriendShootDirect, m_ListFriendShootNotDirect, scannerMemory.UnitFilterFriend);
            }
            FillShootList(unit, m_ListNeutralSeen, maxShootRadius, m_ListNeutralShootDirect, m_ListNeutralShootNotDirect, scannerMemory.UnitFilterNeutral);

            // The target counts only when set and within maxShootRadius; it is then direct if the
            // ray tracer finds a clear line to it, otherwise not direct. Example: with the unit at
            // (0,0) and maxShootRadius 50, a target at (30,40) lies at distance 50 and is tested,
            // while (30,41) lies at about 50.8 and is not.
            if (!targetPositionToScanOrNull.IsNull() && THelperGeom.Distance2D(unit.Position2D, targetPositionToScanOrNull) <= maxShootRadius)
            {
                TVector2D_F hitPosition;
                TVector2D_F p1 = unit.Position2D;
                TVector2D_F p2 = targetPositionToScanOrNull;
                if (unit.World.WorldClientData.RayTracer.IsPointCanSeePoint(unit, p1, p2, p2.Remove(p1).NormalizeOrSetToDefault(), out hitPosition))
                {
                    targetPositionIsShootDirect = true;
                }
                else
                {
                    targetPositionIsShootNotDirect = true;
                }
            }
            else
            {
                // An absent or out-of-range target becomes Zero, so the stored TargetPosition and
                // the distance comparison below work on a concrete point.
                targetPositionToScanOrNull = TVector2D.Zero;
            }

            // sort
            m_UnitComparerDistanceToPosition.Center = unit.Position2D;
            // Every list is sorted nearest-first from the unit's position, giving a consistent
            // order for the AreListEqual comparisons and for whoever receives the update.
            m_ListEnemySeen.Sort(m_UnitComparerDistanceToPosition);
            m_ListEnemyShootDirect.Sort(m_UnitComparerDistanceToPosition);
            m_ListEnemyShootNotDirect.Sort(m_UnitComparerDistanceToPosition);
            m_ListFriendSeen.Sort(m_UnitComparerDistanceToPosition);
            m_ListFriendShootDirect.Sort(m_UnitComparerDistanceToPosition);
            m_ListFriendShootNotDirect.Sort(m_UnitComparerDistanceToPosition);
            m_ListNeutralSeen.Sort(m_UnitComparerDistanceToPosition);
            m_ListNeutralShootDirect.Sort(m_UnitComparerDistanceToPosition);
            m_ListNeutralShootNotDirect.Sort(m_UnitComparerDistanceToPosition);

            // copy if needed
            if (unit.Scanner == null)
            {
                // With no scanner yet, an update is sent only if something was found or the target
                // was tested; an empty first result sends nothing and UpdateScanner is not called.
                if (m_ListEnemySeen.Count + m_ListEnemyShootDirect.Count + m_ListEnemyShootNotDirect.Count
                + m_ListFriendSeen.Count + m_ListFriendShootDirect.Count + m_ListFriendShootNotDirect.Count
                + m_ListNeutralSeen.Count + m_ListNeutralShootDirect.Count + m_ListNeutralShootNotDirect.Count > 0
                || targetPositionIsShootDirect || targetPositionIsShootNotDirect)
                {
                    // Empty lists are left unset on the command instead of being sent empty; the
                    // fields that are set refer to the scratch list instances themselves.
                    TCommandUpdateScanner cmd = new TCommandUpdateScanner();
                    cmd.UnitId = unit.Id;

                    if (m_ListEnemyShootDirect.Count > 0) { cmd.EnemyUnitListICanShootDirect = m_ListEnemyShootDirect; }
                    if (m_ListEnemyShootNotDirect.Count > 0) { cmd.EnemyUnitListICanShootNotDirect = m_ListEnemyShootNotDirect; }
                    if (m_ListEnemySeen.Count > 0) { cmd.EnemyUnitListISee = m_ListEnemySeen; }
                    // Whether any enemy sees this unit comes from its client data, not from this
                    // scan.
                    cmd.AmISeenByEnemy = unit.UnitClientData.EnemyUnitWhoSeeMeList.Count > 0;

                    if (m_ListFriendShootDirect.Count > 0) { cmd.FriendUnitListICanShootDirect = m_ListFriendShootDirect; }
                    if (m_ListFriendShootNotDirect.Count > 0) { cmd.FriendUnitListICanShootNotDirect = m_ListFriendShootNotDirect; }
                    if (m_ListFriendSeen.Count > 0) { cmd.FriendUnitListISee = m_ListFriendSeen; }

                    if (m_ListNeutralShootDirect.Count > 0) { cmd.NeutralUnitListICanShootDirect = m_ListNeutralShootDirect; }
                    if (m_ListNeutralShootNotDirect.Count > 0) { cmd.NeutralUnitListICanShootNotDirect = m_ListNeutralShootNotDirect; }
                    if (m_ListNeutralSeen.Count > 0) { cmd.NeutralUnitListISee = m_ListNeutralSeen; }

                    if (targetPositionIsShootDirect || targetPositionIsShootNotDirect)
                    {
                        cmd.TargetPositionIsShootDirect = targetPositionIsShootDirect;
                        cmd.TargetPositionIsShootNotDirect = targetPositionIsShootNotDirect;
                        cmd.TargetPosition = targetPositionToScanOrNull;
                    }

                    unit.UnitClientData.SendAIRequest(cmd);
                    unit.UpdateScanner(
                        m_ListEnemySeen, m_ListEnemyShootDirect, m_ListEnemyShootNotDirect, unit.UnitClientData.EnemyUnitWhoSeeMeList.Count > 0,
                        m_ListFriendSeen, m_ListFriendShootDirect, m_ListFriendShootNotDirect,
                        m_ListNeutralSeen, m_ListNeutralShootDirect, m_ListNeutralShootNotDirect,
                        targetPositionIsShootDirect, targetPositionIsShootNotDirect, targetPositionToScanOrNull);
                }
            }
            else if (unit.UnitClientData.EnemyUnitWhoSeeMeList.Count > 0 != unit.Scanner.AmISeenByEnemy
                || unit.Scanner.TargetPositionIsShootDirect != targetPositionIsShootDirect
                || unit.Scanner.TargetPositionIsShootNotDirect != targetPositionIsShootNotDirect
                || THelperGeom.Distance2D(unit.Scanner.TargetPosition, targetPositionToScanOrNull) > 1.0
                || !THelperUnitList.AreListEqual(m_ListEnemySeen, unit.Scanner.EnemyUnitListISee, true, true, m_HelperUniqueIdListOptimData)
                || !THelperUnitList.AreListEqual(m_ListEnemyShootDirect, unit.Scanner.EnemyUnitListICanShootDirect, true, true, m_HelperUniqueIdListOptimData)
                || !THelperUnitList.AreListEqual(m_ListEnemyShootNotDirect, unit.Scanner.EnemyUnitListICanShootNotDirect, true, true, m_HelperUniqueIdListOptimData)
                || !THelperUnitList.AreListEqual(m_ListFriendSeen, unit.Scanner.FriendUnitListISee, true, true, m_HelperUniqueIdListOptimData)
                || !THelperUnitList.AreListEqual(m_ListFriendShootDirect, unit.Scanner.FriendUnitListICanShootDirect, true, true, m_HelperUniqueIdListOptimData)
                || !THelperUnitList.AreListEqual(m_ListFriendShootNotDirect, unit.Scanner.FriendUnitListICanShootNotDirect, true, true, m_HelperUniqueIdListOptimData)
                || !THelperUnitList.AreListEqual(m_ListNeutralSeen, unit.Scanner.NeutralUnitListISee, true, true, m_HelperUniqueIdListOptimData)
                || !THelperUnitList.AreListEqual(m_ListNeutralShootDirect, unit.Scanner.NeutralUnitListICanShootDirect, true, true, m_HelperUniqueIdListOptimData)
                || !THelperUnitList.AreListEqual(m_ListNeutralShootNotDirect, unit.Scanner.NeutralUnitListICanShootNotDirect, true, true, m_HelperUniqueIdListOptimData)
                )
            {
                // Reached when a scanner exists and anything differs: the seen-by-enemy flag,
                // either target flag, a target move beyond 1.0, or any list. Example: a stored
                // target at (10,0) and a new one at (10.5,0) are 0.5 apart, so only a list or flag
                // change would trigger this update.
                TCommandUpdateScanner cmd = new TCommandUpdateScanner();
                cmd.UnitId = unit.Id;

                if (m_ListEnemyShootDirect.Count > 0) { cmd.EnemyUnitListICanShootDirect = m_ListEnemyShootDirect; }
                if (m_ListEnemyShootNotDirect.Count > 0) { cmd.EnemyUnitListICanShootNotDirect = m_ListEnemyShootNotDirect; }
                if (m_ListEnemySeen.Count > 0) { cmd.EnemyUnitListISee = m_ListEnemySeen; }
                cmd.AmISeenByEnemy = unit.UnitClientData.EnemyUnitWhoSeeMeList.Count > 0;

                if (m_ListFriendShootDirect.Count > 0) { cmd.FriendUnitListICanShootDirect = m_ListFriendShootDirect; }
                if (m_ListFriendShootNotDirect.Count > 0) { cmd.FriendUnitListICanShootNotDirect = m_ListFriendShootNotDirect; }
                if (m_ListFriendSeen.Count > 0) { cmd.FriendUnitListISee = m_ListFriendSeen; }

                if (m_ListNeutralShootDirect.Count > 0) { cmd.NeutralUnitListICanShootDirect = m_ListNeutralShootDirect; }
                if (m_ListNeutralShootNotDirect.Count > 0) { cmd.NeutralUnitListICanShootNotDirect = m_ListNeutralShootNotDirect; }
                if (m_ListNeutralSeen.Count > 0) { cmd.NeutralUnitListISee = m_ListNeutralSeen; }

                if (targetPositionIsShootDirect || targetPositionIsShootNotDirect)
                {
                    cmd.TargetPositionIsShootDirect = targetPositionIsShootDirect;
                    cmd.TargetPositionIsShootNotDirect = targetPositionIsShootNotDirect;
                    cmd.TargetPosition = targetPositionToScanOrNull;
                }

                // The AI request and UpdateScanner both receive the scratch lists, which are
                // cleared at the end of this method.
                unit.UnitClientData.SendAIRequest(cmd);
                unit.UpdateScanner(
                    m_ListEnemySeen, m_ListEnemyShootDirect, m_ListEnemyShootNotDirect, unit.UnitClientData.EnemyUnitWhoSeeMeList.Count > 0,
                    m_ListFriendSeen, m_ListFriendShootDirect, m_ListFriendShootNotDirect,
                    m_ListNeutralSeen, m_ListNeutralShootDirect, m_ListNeutralShootNotDirect,
                    targetPositionIsShootDirect, targetPositionIsShootNotDirect, targetPositionToScanOrNull);
            }

            // Clears the shared lists so the next Scan starts empty; the same instances were
            // handed to the command and UpdateScanner above when an update was sent.
            m_ListEnemySeen.Clear();
            m_ListFriendSeen.Clear();
            m_ListEnemyShootDirect.Clear();
            m_ListEnemyShootNotDirect.Clear();
            m_ListFriendShootDirect.Clear();
            m_ListFriendShootNotDirect.Clear();
            m_ListNeutralShootDirect.Clear();
            m_ListNeutralShootNotDirect.Clear();
            m_ListNeutralSeen.Clear();

            // Records the scan time in game seconds whether or not an update was sent.
            unit.UnitClientData.DateLastScan = unit.World.Scheduler.GameTimeInSeconds;

            TPerf.Stop("Scanner");
        }

        /// <summary>
        /// Collects the units within visionRadius that the ray tracer says the shooter can see,
        /// using both units' scaled radii. Each is classed as friend, enemy or neutral by the
        /// filters in that order; a unit matching none is dropped. Afterwards enemyUnitListISee is
        /// made to match listEnemySeen.
        /// </summary>
        void FillSeeList(
            TUnit shooter, double visionRadius, TList<TUnit> listEnemySeen, TList<TUnit> listFriendSeen, TList<TUnit> listNeutralSeen, TUnitFilterBase unitFilterEnemy, TUnitFilterBase unitFilterFriend, TUnitFilterBase unitFilterNeutral,
            TKillableList<TUnit> enemyUnitListISee, IGIS_F<TPolygon2D_F> restrictedCollisionSpace)
        {
            TList<TUnit> list;
            lock (m_Cache)
            {
                if (m_Cache.Count > 0)
                {
                    list = m_Cache.RemoveLastAndReturnIt();
                }
                else
                {
                    list = new TList<TUnit>();
                }
            }
            // A null filter gathers every unit in the radius; classification happens only after
            // the sight test.
            shooter.World.WorldClientData.FillWithAllUnitInRadius(list, shooter.Position2D, visionRadius, null);
            if (list.Count > 0)
            {
                // The collision space is prepared only when there is a candidate, for the area
                // around the shooter bounded by visionRadius. It is cleared after the loop so the
                // next scan prepares it afresh.
                shooter.World.WorldClientData.RayTracer.PrepareRestrictedCollisionSpace(restrictedCollisionSpace, new TBoundingBox2D_F(shooter.Position2D, (float)visionRadius));
                for (int i1 = 0; i1 < list.Count; i1++)
                {
                    TUnit target = list[i1];
                    if (shooter.World.WorldClientData.RayTracer.IsShooterCanSeeTarget(shooter, target, shooter.Position2D, (float)(shooter.UnitType.RetrieveRadius() * shooter.Scale), target.Position2D, (float)(target.UnitType.RetrieveRadius() * target.Scale), restrictedCollisionSpace))
                    {
                        // Friend is tested first, so a unit passing both the friend and enemy
                        // filters counts as friend. When friends are not scanned, or the target is
                        // the shooter itself, the unit is skipped and never classed as enemy or
                        // neutral.
                        if (unitFilterFriend.KeepUnit(target))
                        {
                            if (target != shooter && shooter.UnitType.ShouldScanFriendUnits(shooter))
                            {
                                listFriendSeen.Add(target);
                            }
                        }
                        else if (unitFilterEnemy.KeepUnit(target))
                        {
                            listEnemySeen.Add(target);
                        }
                        else if (unitFilterNeutral.KeepUnit(target))
                        {
                            listNeutralSeen.Add(target);
                        }
                    }
                }
                restrictedCollisionSpace.Clear();
            }

            // optim seen by me and see by me before not anymore
            TListStruct10<TUnit> enemyUnitRemove = new TListStruct10<TUnit>();
            // Additions and removals are collected first and applied afterwards, so
            // enemyUnitListISee is not modified while the removal loop walks it. Example: holding
            // {A,B} while {B,C} is seen now adds C and removes A, giving {B,C}.
            TListStruct10<TUnit> enemyUnitAdd = new TListStruct10<TUnit>();
            for (int i1 = 0; i1 < listEnemySeen.Count; i1++)
            {
                TUnit unit = listEnemySeen[i1];
                if (!enemyUnitListISee.Contains(unit))
                {
                    enemyUnitAdd.Add(unit);
                }
            }
            for (int i2 = 0; i2 < enemyUnitListISee.Count; i2++)
            {
                TUnit unit = enemyUnitListISee[i2];
                if (!listEnemySeen.Contains(unit))
                {
                    enemyUnitRemove.Add(unit);
                }
            }
            if (enemyUnitAdd.Count > 0)
            {
                for (int i = 0; i < enemyUnitAdd.Count; i++)
                {
                    TUnit unit = enemyUnitAdd[i];
                    enemyUnitListISee.Add(unit);
                }
            }
            if (enemyUnitRemove.Count > 0)
            {
                for (int i = 0; i < enemyUnitRemove.Count; i++)
                {
                    TUnit unit = enemyUnitRemove[i];
                    enemyUnitListISee.Remove(unit);
                }
            }

            // The borrowed list is emptied before it returns to the pool, so the next borrower
            // starts from an empty list.
            list.Clear();
            lock (m_Cache)
            {
                m_Cache.Add(list);
            }
        }

        /// <summary>
        /// Splits the units within maxRadiusShoot + 5 that pass unitFilter into direct and
        /// not-direct lists. Nothing is added when maxRadiusShoot is 0 or less, and the shooter
        /// itself is never added.
        /// </summary>
        void FillShootList(TUnit shooter, TList<TUnit> listSeen, double maxRadiusShoot, TList<TUnit> listShootDirect, TList<TUnit> listShootNotDirect, TUnitFilterBase unitFilter)
        {
            if (maxRadiusShoot > 0)
            {
                double shooterRadiusScale = shooter.UnitType.RetrieveRadius() * shooter.Scale;
                TList<TUnit> list;
                lock (m_Cache)
                {
                    if (m_Cache.Count > 0)
                    {
                        list = m_Cache.RemoveLastAndReturnIt();
                    }
                    else
                    {
                        list = new TList<TUnit>();
                    }
                }
                shooter.World.WorldClientData.FillWithAllUnitInRadius(list, shooter.Position2D, maxRadiusShoot + 5, unitFilter);
                for (int i1 = 0; i1 < list.Count; i1++)
                {
                    TUnit target = list[i1];
                    if (target != shooter)
                    {
                        // Units already in the seen list count as direct without another ray test.
                        // Others get a ray test with no restricted collision space, and a failed
                        // test makes them not direct. The search reaches 5 past maxRadiusShoot, so
                        // units slightly beyond it are included.
                        if (listSeen.Contains(target))
                        {
                            listShootDirect.Add(target);
                        }
                        else if (shooter.World.WorldClientData.RayTracer.IsShooterCanSeeTarget(shooter, target, shooter.Position2D, (float)shooterRadiusScale, target.Position2D, (float)(target.UnitType.RetrieveRadius() * target.Scale), null))
                        {
                            listShootDirect.Add(target);
                        }
                        else
                        {
                            listShootNotDirect.Add(target);
                        }
                    }
                }

                list.Clear();
                lock (m_Cache)
                {
                    m_Cache.Add(list);
                }
            }
        }
    }
}
