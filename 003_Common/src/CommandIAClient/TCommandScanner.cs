/*
 * Periodically asks the world's scanner manager to scan around the unit, handing it this command's
 * scanner memory of filters and the seen-enemy list. A scan is requested only when the unit is
 * mastered here, but the timer keeps rescheduling either way. The delay before the next scan
 * depends on how relevant the unit is to the player: whether it is visible, whether it is an
 * avatar, whether it has shootable units, and whether it is on or near the screen.
 */
namespace Common.CommandIAClient
{
    using System;
    using Common.CommandBase;
    using Common.Filter;
    using Common.RealTime;
    using Common.Service;
    using Common.Unit;
    using Common.World;

    /// <summary>
    /// Memory handed to AskScan on every tick; the four filters are built once for the unit when
    /// the command starts and are reused for every scan.
    /// </summary>
    public class TCommandScanner_State : TKillable, IScannerMemory
    {
        private TKillableList<TUnit> m_EnemyUnitISeeList;
        private TUnitFilterBase m_UnitFilterEnemy;
        private TUnitFilterBase m_UnitFilterEnemySeenByMyPeople;
        private TUnitFilterBase m_UnitFilterFriend;
        private TUnitFilterBase m_UnitFilterNeutral;

        public TCommandScanner_State(TUnit unit)
        {
            this.m_UnitFilterNeutral = new TUnitFilterNeutral(unit);
            this.m_UnitFilterFriend = new TUnitFilterFriend(unit);
            this.m_UnitFilterEnemy = new TUnitFilterEnemy(unit);
            this.m_UnitFilterEnemySeenByMyPeople = new TUnitFilterEnemySeenByMyPeople(unit);
            // Filled and read by the scanner manager rather than by this command.
            this.m_EnemyUnitISeeList = new TKillableList<TUnit>();
        }

        public TKillableList<TUnit> EnemyUnitISeeList =>
            this.m_EnemyUnitISeeList;

        public TUnitFilterBase UnitFilterEnemy =>
            this.m_UnitFilterEnemy;

        public TUnitFilterBase UnitFilterEnemySeenByMyPeople =>
            this.m_UnitFilterEnemySeenByMyPeople;

        public TUnitFilterBase UnitFilterFriend =>
            this.m_UnitFilterFriend;

        public TUnitFilterBase UnitFilterNeutral =>
            this.m_UnitFilterNeutral;
    }

    public class TCommandScanner : TCommandWithTimer<TCommandScanner_State>
    {
        public override TCommandScanner_State InitUserData(IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandScanner_State> runtimeCmdWithTimer) =>
            new TCommandScanner_State(contextGetter.Unit);

        public override double OnTimerReturnWaitingTime(bool isFirstTimer, IContextGetter contextGetter, TRuntimeCmdWithTimer<TCommandScanner_State> runtimeCmdWithTimer)
        {
            if (contextGetter.World.WorldClientData.IsUnitMasteredHere(contextGetter.Unit))
            {
                // Units not mastered here still run the timer but never request a scan.
                contextGetter.World.WorldClientData.ScannerManager.AskScan(contextGetter.Unit, runtimeCmdWithTimer.UserData);
            }
            // Delays: a visible avatar waits 0.1 to 0.2 s, a visible unit with shootable units 0.4
            // to 0.6 s, any other visible unit 0.1 to 0.2 s, a unit on or near the screen 0.4 to
            // 0.6 s, and any other unit 1.5 to 2.0 s.
            if (contextGetter.Unit.UnitClientData.IsVisibleForPlayer(true))
            {
                if (contextGetter.Unit.UnitType.IsAvatar())
                {
                    return (0.1 + (TSuper.RandomDoubleBetweenZeroAndOne() *  0.1));
                }
                // A visible unit that already has direct targets, enemy or friend, rescans less
                // often than one with none.
                if ((contextGetter.Unit.Scanner != null) && ( (contextGetter.Unit.Scanner.EnemyUnitListICanShootDirect.Count +  contextGetter.Unit.Scanner.FriendUnitListICanShootDirect.Count) > 0))
                {
                    return (0.4 + (TSuper.RandomDoubleBetweenZeroAndOne() *  0.2));
                }
                return (0.1 + (TSuper.RandomDoubleBetweenZeroAndOne() *  0.1));
            }
            // The bounding box is tested, so units just off screen still get the shorter delay.
            if (contextGetter.Unit.World.WorldClientData.IsInScreen.IsInScreenOrClose(contextGetter.Unit.BoundingBox()))
            {
                return (0.4 + (TSuper.RandomDoubleBetweenZeroAndOne() *  0.2));
            }
            // The random part varies the interval from one tick to the next.
            return (1.5 + (TSuper.RandomDoubleBetweenZeroAndOne() *  0.5));
        }

        public override TSchedulerPhase SchedulerPhase(IContextGetter contextGetter) =>
            contextGetter.World.Scheduler.PhaseScanner;
    }
}
