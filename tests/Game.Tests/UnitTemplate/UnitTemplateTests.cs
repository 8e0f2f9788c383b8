using System.Threading;
using Common;
using Common.Avatar;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Delaunay;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.ODX;
using Common.Protocol;
using Common.Unit;
using Common.World;
using Message.User;
using UnitTemplate.Achievement;
using UnitTemplate.CommandScript;
using UnitTemplate.Common;
using UnitTemplate.ScenarioType;
using UnitTemplate.Skill;
using UnitTemplate.UnitType;
using Xunit;

// Each test class builds its own TODX, and the newest one becomes the process-wide singleton that
// the game code reads (TODX.GetSingleton), so test classes must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The unit templates of 006_UnitTemplate in a master TWorld, as the game runs them. The unit
    /// types read the process-wide TODX singleton, so the tests of this class run one at a time.
    /// </summary>
    [Collection("TODX")]
    public class UnitTemplateTests
    {
        private static TODX m_ODX;

        /// <summary>
        /// Sent progress messages are kept, where the game would send them to the server.
        /// </summary>
        private class TRecordingMessageSender : TMessageSender
        {
            public readonly TList<TMessage> MessageList = new TList<TMessage>();
            public override void FireMessageAsync(TMessage message) { MessageList.Add(message); }
            public override void OnMessageReceived(TMessage message) { }
        }

        /// <summary>
        /// One TODX with Common's, Message's and UnitTemplate's types and global objects, as
        /// SPageStart builds it; built again if another TODX took the singleton.
        /// </summary>
        private static TODX ODX()
        {
            m_ODX = TGameODX.Get();
            return m_ODX;
        }

        /// <summary>
        /// A 40x40 master world, loaded from a save like a map. A tick advances the game by at most
        /// 0.2 s times the game speed.
        /// </summary>
        private static TWorld World(double gameSpeed)
        {
            ODX();
            TWorld world = new TWorld("test", true, false, 1, 2, null, new TConstTuning());
            TSaveWorld saveWorld = new TSaveWorld();
            saveWorld.Size = new TVector2D(40, 40);
            saveWorld.WorldData = new TWorldData();
            world.LoadSavedWorld(saveWorld);
            world.Scheduler.SetGameSpeed(gameSpeed);
            return world;
        }

        /// <summary>
        /// Ticks until the condition holds, for at most 1000 ticks.
        /// </summary>
        private static void TickUntil(TWorld world, System.Func<bool> condition)
        {
            for (int i = 0; i < 1000 && !condition(); i++)
            {
                Thread.Sleep(5);
                world.Scheduler.Tick();
            }
        }

        private static TUnit CreateMover(TWorld world, TPeople people, int idUnitTypeVer, TVector2D position)
        {
            TUnitTemplateDataMover data = new TUnitTemplateDataMover();
            data.IdUnitTypeVer = idUnitTypeVer;
            data.DefaultSize = new TVector2D(1, 1);
            data.Speed = 2;
            data.LifePoints = 12;
            data.VisionRadius = 5;
            data.ReactionRadius = 5;
            TUnitType unitType = data.GetOrCreateUnitType(null, true, false, new TDictionary<int, TTimeInterval>(), idUnitTypeVer, idUnitTypeVer);
            TUnit unit = unitType.CreateUnit(world, people, position, new TVector2D(1, 0), 1.0, -1);
            unit.Start();
            return unit;
        }

        [Fact]
        public void RegisterAllAndCreateGlobalObjectsStoreTheScenarioTypesAndSpecialUnitTypes()
        {
            TODX odx = ODX();
            Assert.IsType<TScenarioTypeDuel>(odx.ODXDatabase.GetObject("/ScenarioType/1"));
            Assert.IsType<TScenarioTypeSearchExitWithoutRandomUnit>(odx.ODXDatabase.GetObject("/ScenarioType/15"));
            Assert.IsType<TUnitTypePolygon>(odx.ODXDatabase.GetObject("/UTV/Polygon"));
            Assert.IsType<TUnitTemplateArtifact>(odx.ODXDatabase.GetObject("/UTV/Artifact"));
        }

        /// <summary>
        /// The path the client world finds (a straight line here) comes back to the master as a
        /// TCommandSetTrajectory, as TCommandFly sends it.
        /// </summary>
        [Fact]
        public void MoverOrderedToADestinationMovesThereOverTicksThenRests()
        {
            TWorld world = World(10);
            TUnit unit = CreateMover(world, world.CreateNewPeople(1, 255, 0, 0, true), 9001, new TVector2D(5, 5));
            TVector2D destination = new TVector2D(15, 5);
            TCommandCreateOrder createOrder = new TCommandCreateOrder(unit.Id);
            createOrder.OrderType = TAIConst.OrderMoveWithDestination;
            createOrder.SetDestination(destination);
            world.ExecuteWithinWriterLock(() => createOrder.ExecuteAtomic(world));
            Assert.True(((TStateParamPosition)unit.State.StateParam).Position.IsClose(destination, 0.01));

            TDelaunayCurve curve = new TDelaunayCurve(unit.Position2D, destination, 0);
            TTrajectory trajectory = new TTrajectory(destination);
            trajectory.Init(curve, world.Scheduler.GameTimeInSeconds, unit.UnitType.RetrieveSpeed(unit), unit.Orientation2D, true, unit.UnitType.RetrieveRadius());
            TCommandSetTrajectory commandSetTrajectory = new TCommandSetTrajectory();
            commandSetTrajectory.SetTrajectory = true;
            commandSetTrajectory.UnitId = unit.Id;
            commandSetTrajectory.Trajectory = trajectory.Save();
            world.ExecuteWithinWriterLock(() => commandSetTrajectory.ExecuteAtomic(world));

            // One tick moves it at most 2 s * speed 2 = 4.
            TickUntil(world, () => unit.Position2D.X > 5);
            Assert.InRange(unit.Position2D.X, 5, 9.01);
            Assert.Equal("M", unit.State.StateType.Mnemonic);
            TickUntil(world, () => unit.FirstOrder == null);
            // The order ends once the unit is within its own radius of the destination.
            Assert.True(unit.Position2D.IsClose(destination, unit.UnitType.RetrieveRadius()));
            Assert.Null(unit.FirstOrder);
            Assert.Equal("Z", unit.State.StateType.Mnemonic);
        }

        /// <summary>
        /// The enemy in range comes to the master as the client's scanner reports it
        /// (TCommandUpdateScanner calls UpdateScanner).
        /// </summary>
        [Fact]
        public void ShooterWeaponDamagesAnEnemyUntilItDies()
        {
            TWorld world = World(1.5);
            TUnit target = CreateMover(world, world.CreateNewPeople(2, 0, 0, 255, false), 9002, new TVector2D(7, 5));
            TUnitTemplateDataMoverShooter data = new TUnitTemplateDataMoverShooter();
            data.IdUnitTypeVer = 9003;
            data.DefaultSize = new TVector2D(1, 1);
            data.Speed = 1;
            data.LifePoints = 10;
            data.VisionRadius = 6;
            data.ReactionRadius = 6;
            data.ShootFX = new TShootFX_FXAndProportion { ShootFX = 77, Proportion = 0.5 };
            data.Weapon = new TWeapon_Melee { Damage = 5, ShootRadius = 3, ImpactLocation = new TWeaponImpactLocationCenterOfTarget(), XPCategory = new TWeaponXPCategoryMelee() };
            TDictionary<int, TTimeInterval> dicoFXToTimeInterval = new TDictionary<int, TTimeInterval>();
            dicoFXToTimeInterval[77] = TTimeInterval.CreateInterval(0.4, 0.4);
            TUnitType shooterType = data.GetOrCreateUnitType(null, true, false, dicoFXToTimeInterval, 9003, 9003);
            TUnit shooter = shooterType.CreateUnit(world, world.CreateNewPeople(1, 255, 0, 0, true), new TVector2D(5, 5), new TVector2D(1, 0), 1.0, -1);
            shooter.Start();
            TList<TUnit> enemyList = new TList<TUnit>();
            enemyList.Add(target);
            world.ExecuteWithinWriterLock(() => shooter.UpdateScanner(enemyList, enemyList, null, false, null, null, null, null, null, null, false, false, TVector2D.Zero));
            TCommandCreateOrder createOrder = new TCommandCreateOrder(shooter.Id);
            createOrder.OrderType = TAIConst.OrderAttackUnit;
            createOrder.UnitRefId = target.Id;
            world.ExecuteWithinWriterLock(() => createOrder.ExecuteAtomic(world));

            // A tick lasts at most 0.3 s of game, less than one 0.4 s shot.
            TickUntil(world, () => THelperPV.GetPV(target) != 12);
            Assert.Equal(7, THelperPV.GetPV(target));
            TickUntil(world, () => target.Killed);
            Assert.True(target.Killed);
        }

        [Fact]
        public void CharmChangesTheStatItNamesAndEndsWhenItsTimeIsOver()
        {
            TWorld world = World(4);
            TUnit unit = CreateMover(world, world.CreateNewPeople(1, 255, 0, 0, true), 9004, new TVector2D(5, 5));
            TCharmTypeDexterityBonus charmType = new TCharmTypeDexterityBonus(2.0, 0, 3, null);
            world.ExecuteWithinWriterLock(() => unit.LaunchCharm(charmType, 0, false, null));
            Assert.Equal(13, TCharmTypeDexterityBonus.ApplyCharmDexterityBonus(10, unit, null));
            // A tick lasts at most 0.8 s of game.
            TickUntil(world, () => world.Scheduler.GameTimeInSeconds >= 1.0);
            Assert.Equal(13, TCharmTypeDexterityBonus.ApplyCharmDexterityBonus(10, unit, null));
            TickUntil(world, () => world.Scheduler.GameTimeInSeconds >= 2.5);
            Assert.Equal(10, TCharmTypeDexterityBonus.ApplyCharmDexterityBonus(10, unit, null));
            Assert.Empty(unit.CharmListOrNull);
        }

        /// <summary>
        /// The skill buttons ask every skill state whether it runs, also for units with no order
        /// or with a plain move order.
        /// </summary>
        [Fact]
        public void VisualSkillStateIsNotRunningWithoutASkillOrder()
        {
            TWorld world = World(1);
            TUnit unit = CreateMover(world, world.CreateNewPeople(1, 255, 0, 0, true), 9005, new TVector2D(5, 5));
            TStateDescriptorOnlyVisual stateDescriptor = new TStateDescriptorOnlyVisual();
            TSkill skill = new TSkill { StateOfUnit = stateDescriptor };
            double remainingTime;
            Assert.False(stateDescriptor.IsRunning(skill, unit, out remainingTime));

            TCommandCreateOrder createOrder = new TCommandCreateOrder(unit.Id);
            createOrder.OrderType = TAIConst.OrderMoveWithDestination;
            createOrder.SetDestination(new TVector2D(15, 5));
            world.ExecuteWithinWriterLock(() => createOrder.ExecuteAtomic(world));
            Assert.NotNull(unit.FirstOrder);
            Assert.False(stateDescriptor.IsRunning(skill, unit, out remainingTime));
        }

        /// <summary>
        /// A patrol of one unit that is gone when the script starts it ends on its first poll.
        /// </summary>
        [Fact]
        public void PatrolOfAUnitThatIsGoneEndsOnItsFirstPoll()
        {
            TWorld world = World(1);
            TPeople people = world.CreateNewPeople(1, 255, 0, 0, true);
            TUnitTemplateDataBalise data = new TUnitTemplateDataBalise();
            data.IdUnitTypeVer = 9006;
            data.DefaultSize = new TVector2D(1, 1);
            TUnitType baliseType = data.GetOrCreateUnitType(null, true, false, new TDictionary<int, TTimeInterval>(), 9006, 9006);
            TCommandPatrol patrol = new TCommandPatrol();
            patrol.UnitId = 999;
            patrol.WayPointList = new TList<int>();
            foreach (TVector2D position in new[] { new TVector2D(5, 5), new TVector2D(15, 5) })
            {
                TUnit balise = baliseType.CreateUnit(world, people, position, new TVector2D(1, 0), 1.0, -1);
                balise.Start();
                patrol.WayPointList.Add(balise.Id);
            }
            TRuntimeCmd runtime = patrol.CreateRuntimeCmd();
            world.ExecuteWithinWriterLock(() => runtime.Run(world));

            TickUntil(world, () => runtime.Killed);
            Assert.True(runtime.Killed);
        }

        /// <summary>
        /// A chest opened with two avatars beside it drops its item once.
        /// </summary>
        [Fact]
        public void ChestBesideTwoAvatarsDropsItsItemOnce()
        {
            TWorld world = World(1);
            TPeople people = world.CreateNewPeople(1, 255, 0, 0, true);
            TUnitTemplateDataAvatar avatarData = new TUnitTemplateDataAvatar();
            avatarData.IdUnitTypeVer = 9007;
            avatarData.DefaultSize = new TVector2D(1, 1);
            avatarData.Speed = 2;
            avatarData.LifePoints = 12;
            avatarData.VisionRadius = 5;
            avatarData.ReactionRadius = 5;
            TUnitType avatarType = avatarData.GetOrCreateUnitType(null, true, false, new TDictionary<int, TTimeInterval>(), 9007, 9007);
            // An avatar reads its weapon from a per-frame cache, which frame 0 leaves empty.
            world.Scheduler.Tick();
            foreach (TVector2D position in new[] { new TVector2D(5, 5), new TVector2D(5.5, 5) })
            {
                TUnit avatar = avatarType.CreateUnit(world, people, position, new TVector2D(1, 0), 1.0, -1);
                (avatar.FindProperty(((TUnitTemplateAvatar)avatarType).PropertyTypeEquipment) as TPropertyObject).ObjectValue = new TEquipmentBasic();
                (avatar.FindProperty(((TUnitTemplateAvatar)avatarType).PropertyTypeCaracteristics) as TPropertyObject).ObjectValue = new TCaracteristics();
                avatar.Start();
            }

            // The plain pickup that the chest drops, made ready as FinishGlobalObjects does.
            TUnitTemplateArtifact pickupType = ODX().ODXDatabase.GetObject<TUnitTemplateArtifact>("/UTV/Artifact");
            if (pickupType.PropertyList == null)
                pickupType.Init(null);
            TUnitTemplateDataArtifact chestData = new TUnitTemplateDataArtifact();
            chestData.IdUnitTypeVer = 9008;
            chestData.DefaultSize = new TVector2D(1, 1);
            chestData.IsInABox = true;
            TUnitTemplateArtifact chestType = (TUnitTemplateArtifact)chestData.GetOrCreateUnitType(null, true, false, new TDictionary<int, TTimeInterval>(), 9008, 9008);
            TUnit chest = chestType.CreateUnit(world, world.CreateNewPeople(2, 0, 0, 255, false), new TVector2D(5.2, 5.5), new TVector2D(1, 0), 1.0, -1);
            // Opened: the brain goes on to PreShoot, which hands the item out.
            (chest.FindProperty(chestType.PropertyTypeArtifactInstance) as TPropertyObject).ObjectValue = new TArtifactInstance(7);
            chestType.SetState(chest, 1);
            chest.Start();

            TickUntil(world, () => chest.Killed);
            Assert.True(chest.Killed);
            // The dropped item comes through a spawner unit.
            Assert.Single(world.UnitList, u => u.UnitType is TUnitTypeSpawner);
        }

        /// <summary>
        /// An enemy-only trap set off by an enemy spares the friend moving in its surface too.
        /// </summary>
        [Fact]
        public void EnemyOnlyTrapHitsTheEnemyAndSparesTheFriendInItsSurface()
        {
            TWorld world = World(4);
            // People 1 is the neutral side, which has no enemies.
            TPeople people = world.CreateNewPeople(2, 255, 0, 0, true);
            TUnit friend = CreateMover(world, people, 9009, new TVector2D(5, 5));
            TUnit enemy = CreateMover(world, world.CreateNewPeople(3, 0, 0, 255, false), 9010, new TVector2D(5.5, 5));
            TUnitTemplateDataDestructibleOneShotTrap data = new TUnitTemplateDataDestructibleOneShotTrap();
            data.IdUnitTypeVer = 9011;
            data.DefaultSize = new TVector2D(1, 1);
            data.LifePoints = 10;
            data.ShootFX = new TShootFX_PreAndPostFX { PreShootFX = 78, PostShootFX = 78 };
            data.TrappedSurface = new TSurface_Circle { Radius = 2 };
            data.TrapOnlyEnemyUnits = true;
            data.ActionOnUnit = new TActionOnUnit_Damage { Damage = 5 };
            TDictionary<int, TTimeInterval> dicoFXToTimeInterval = new TDictionary<int, TTimeInterval>();
            dicoFXToTimeInterval[78] = TTimeInterval.CreateInterval(0.4, 0.4);
            TUnitType trapType = data.GetOrCreateUnitType(null, true, false, dicoFXToTimeInterval, 9011, 9011);
            TUnit trap = trapType.CreateUnit(world, people, new TVector2D(5.2, 5), new TVector2D(1, 0), 1.0, -1);
            trap.Start();

            TickUntil(world, () => trap.Killed);
            Assert.True(trap.Killed);
            Assert.Equal(7, THelperPV.GetPV(enemy));
            Assert.Equal(12, THelperPV.GetPV(friend));
        }

        [Fact]
        public void AchievementIsMetWhenItsConditionHoldsAndNotBefore()
        {
            TRecordingMessageSender messageSender = new TRecordingMessageSender();
            TAchievementEngine achievementEngine = new TAchievementEngine();
            TList<TAchievement> achievementList = new TList<TAchievement>();
            achievementList.Add(new TAchievementKillUnits { Id = 4, NumberOfUnitToKill = 2 });
            achievementEngine.InitAchievements(achievementList, new TList<TAchievement>());
            TAchievementUserData achievementUserData = new TAchievementUserData();

            achievementEngine.OnUnitKilled(achievementUserData, null, null);
            Assert.Empty(achievementUserData.CompletedList);
            achievementEngine.OnUnitKilled(achievementUserData, null, null);
            Assert.Equal(4, Assert.Single(achievementUserData.CompletedList).IdAchievement);
            Assert.Equal(2, messageSender.MessageList.Count);
            Assert.Equal(4, ((TMessageSendAchievementValueAsync)messageSender.MessageList[0]).IdAchievement);
        }
    }
}
