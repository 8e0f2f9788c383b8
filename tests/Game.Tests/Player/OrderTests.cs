/*
 * Runs the solo map loop with no engine and no network. Loaders, the query queue, the log and the
 * dispatcher are replaced by small classes that return null or run at once. A map handler holds
 * the master world and one client world, joined over a local channel, with a 50 by 50 fog of war
 * drawn into an in-memory bitmap. StartMap installs the constants and singletons, loads the map
 * and hands the map message to the resource loader; TickUntil then drives the scheduler, the
 * handler and the fog render. The tests send orders through the order trees on the handler's
 * channel, then check positions, hit points and orders on the master world and visibility on the
 * client world.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Client.Bitmap;
using Client.Loader;
using Client.Protocol;
using Client.Rendering;
using Client.Service;
using Client.View;
using Common;
using Common.Avatar;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.Lib;
using Common.ODX;
using Common.Protocol;
using Common.RealTime;
using Common.Unit;
using Common.World;
using Message.DataPack;
using Message.Map;
using Message.Ressource;
using Message.Unit;
using Player;
using Player.Loader;
using Player.Map;
using Player.OrderTree;
using Player.UnitType;
using UnitTemplate.Common;
using UnitTemplate.UnitType;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The solo map as TSceneSolo plays it, without the engine: the map handler's master world, a
    /// client world over a local channel, orders of the selected unit sent through the order tree
    /// the scene uses, and the fog of war of the client world.
    /// </summary>
    public class OrderTests
    {
        #region The engine side (002_Controls), without a screen

        /// <summary>
        /// Installed as the TQueryQueue singleton by StartMap; it answers every request with a null
        /// web query.
        /// </summary>
        private class TQueryQueueNone : TQueryQueue
        {
            protected override TQuerySent CreateWebQuery(int paquetCookie, int nbAttempt, Uri uri) { return null; }
        }

        /// <summary>
        /// Given to the resource loader in StartMap: the minimap, group and single image queries
        /// all give null, and data packs are left as they are.
        /// </summary>
        private class TImageLoaderNone : TImageLoader<object, object>
        {
            public override object GetMinimap(int idMapVer) { return null; }
            public override void FillDataPack(TDataPack dataPack, TImageDetailLoader imageDetailLoader) { }
            public override void LoadDataPack(TDataPack dataPack, TImageDetailLoader imageDetailLoader, int indiceToLoad, int nbIndiceToLoad) { }
            protected override object SendQueryGroup(string idsAsString, string limitSizePixelAsString) { return null; }
            protected override object SendQueryAndCreateBitmapImage(TImageKey key, int idImageVer, int limitSizePixel) { return null; }
        }

        private class TSoundNone : TSoundCacheElement
        {
            /// <summary>
            /// The base sound element is built over null.
            /// </summary>
            public TSoundNone() : base(null) { }
        }

        private class TSoundLoaderNone : TSoundLoader<object, TSoundNone>
        {
            /// <summary>
            /// Every sound id gives a null sound.
            /// </summary>
            protected override TSoundNone SendQueryAndCreateSound(int idSoundVer) { return null; }
        }

        private class TUnitTypeLoaderNone : TUnitTypeLoader
        {
            /// <summary>
            /// No cache element comes from here; the tests' unit types are built from template data
            /// by UnitType, through GetOrCreateUnitType.
            /// </summary>
            public override TUnitTypeCacheElement CreateUnitTypeCacheElement(TMsgStructUnitTemplate msgStructUnitTemplate, TMessageGetUnitType messageGetUnitType, IRessourceLoaderClient ressourceLoaderClient) { return null; }
            public override void LoadDataPack(TDataPack dataPack, TFXLoader fxLoader, IRessourceLoaderClient ressourceLoaderClient) { }
        }

        /// <summary>
        /// Level 0 and plain log lines are dropped, but every logged exception is thrown again,
        /// wrapped with its message, so an error the map handler or master world only logs makes
        /// the thread that logged it throw.
        /// </summary>
        private class TLogThrow : ILog
        {
            public int Level { get { return 0; } }
            public void Log(int logLevel, Func<string> messageFunc) { }
            public void LogException(Exception e, Func<string> messageFunc) { throw new Exception(messageFunc(), e); }
            public void AddOnExceptionLogged(OnExceptionLogged onExceptionLogged) { }
        }

        private class TDispatchNow : IUIThreadDispatcher
        {
            /// <summary>
            /// Runs the action on the calling thread at once, whatever forceAsyncIfMainThread says,
            /// so dispatched work is done before Dispatch returns.
            /// </summary>
            public void Dispatch(bool forceAsyncIfMainThread, Action action) { action(); }
        }

        /// <summary>The client data of TWorldClientDataUnity, with nothing to draw.</summary>
        private class TWorldClientDataNone : TWorldClientData
        {
            public TWorldClientDataNone(TWorld world, int playerPeopleIndice, ILog logger) : base(false, world, playerPeopleIndice, logger) { }
            public override TSuper ViewAsSuper { get { return null; } }
            public override double MinHalfPing { get { return 0; } }
            public override TMeanTimeCalculator MeanTimeCalculatorHalfPingOrNull { get { return null; } }
            public override void AddPing(double halfPingMs, bool isReal) { }
            public override TRuntimeCmd PlayFX_IFP(TCommand command, TVector2D position2D, TVector2D orientation2D, double scale, TVector2D defaultSize, TPeople launcherPeople, bool launchEvenIfInvisible) { return null; }
            public override TKillable PlayMinimapBlip_IFP(Common.CommandIAClient.TMinimapBlip minimapBlip, TVector2D position2D, TPeople launcherPeople) { return null; }
            public override void DisplayTextMessage(string translatedText, TColor color, TVector2D positionOnMapOrZero) { }
        }

        /// <summary>A screen that shows the whole world.</summary>
        private class TScreenAll : IIsInScreen
        {
            /// <summary>
            /// Every position and box counts as on screen; AddWorldClient gives this to the client
            /// world through SetIsInScreen.
            /// </summary>
            public bool IsInScreen(TVector2D position) { return true; }
            public bool IsInScreen(TBoundingBox2D boundingBox) { return true; }
            public bool IsInScreenOrClose(TBoundingBox2D boundingBox) { return true; }
        }

        /// <summary>The client world of TWorldClientUnity, with nothing to draw.</summary>
        private class TWorldClientNone : TWorldClientCommon
        {
            public TWorldClientNone(TChannel channel) : base(channel, false) { }

            protected override TUnitClientData CreateUnitClientData(TUnit unit, ISendAIRequest sendAIRequest, bool isMovingUnit, bool isScanningUnit, bool isScannableUnit)
            {
                // Each unit gets the common client data, with null as its last argument.
                return new TUnitClientDataCommon(unit, sendAIRequest, isMovingUnit, isScanningUnit, isScannableUnit, null);
            }

            public override void OnEndOfFrame() { }

            public override void OnMapStarted() { }

            public override void Init(string name, ILog log, int playerPeopleIndice, int idCampaign, TAchievementEngine achievementEngine)
            {
                base.Init(name, log, playerPeopleIndice, idCampaign, achievementEngine);
                // base.Init creates WorldSlave, so its client data can only be replaced after that
                // call; the new data is started at once.
                WorldSlave.WorldClientData = new TWorldClientDataNone(WorldSlave, playerPeopleIndice, log);
                WorldSlave.WorldClientData.Start();
            }
        }

        /// <summary>The map handler of TSceneSolo (TStandaloneMapHandlerUnity): one client world, with a black fog of war.</summary>
        private class TMapHandler : TStandaloneMapHandler
        {
            /// <summary>
            /// All four are null until AddWorldClient sets them.
            /// </summary>
            public TChannelLocal Channel;
            public TWorld WorldSlave;
            public TFogOfWarManager FogOfWar;
            public TImagePixelBuffer FogImage;

            public TMapHandler(IRessourceLoaderClient ressourceLoaderClient)
                : base("Test", new TLogThrow(), false, () => { }, (background, limit, minimap) => { }, ressourceLoaderClient, new TDispatchNow())
            {
                // The master world gets a throwing logger as well, so its logged exceptions also
                // throw.
                WorldMaster.Logger = new TLogThrow();
            }

            /// <summary>
            /// The order matters: the channel needs the master world, the client world is
            /// initialised before Channel.Init binds the two, and the fog manager must exist before
            /// the client data takes it as its visibility test. Connect comes last, once the
            /// channel and client world are in the handler's lists.
            /// </summary>
            public void AddWorldClient()
            {
                Channel = new TChannelLocal(Logger, "Client", WorldMaster, UIThreadDispatcher, false);
                TWorldClientCommon worldClient = new TWorldClientNone(Channel);
                worldClient.Init("Client", Logger, 0, TStorageSingleton.GetSingleton().IdCampaign, TStorageSingleton.GetSingleton().AchievementEngine);
                Channel.Init(worldClient, this);
                WorldSlave = worldClient.WorldSlave;
                FogOfWar = new TFogOfWarManager(WorldSlave, 50, 50, Logger, EFogOfWarType.Black);
                // The fog draws into a 50 by 50 in-memory bitmap that starts black; TickUntil
                // renders it on every frame.
                FogImage = new TImagePixelBuffer(TColor.Black, new TBitmapInMemory(50, 50));
                FogOfWar.AddTarget(FogImage);
                WorldSlave.WorldClientData.SetIsPositionVisible(FogOfWar);
                FogOfWar.Start();
                WorldSlave.WorldClientData.SetIsInScreen(new TScreenAll());
                ChannelList.Add(Channel);
                WorldClientList.Add(worldClient);
                Channel.Connect();
            }
        }

        #endregion

        private static TUnitType UnitType(TUnitTemplateDataMoverBase data, int idUnitTypeVer)
        {
            // The unit types are kept in the TODX's database: it must exist when this test class runs first.
            TGameODX.Get();
            // Every unit type here is 1 by 1, has speed 3 and 10 life points, and sees 6 units
            // around itself.
            data.IdUnitTypeVer = idUnitTypeVer;
            data.DefaultSize = new TVector2D(1, 1);
            data.Speed = 3;
            data.LifePoints = 10;
            data.VisionRadius = 6;
            TDictionary<int, TTimeInterval> dicoFXToTimeInterval = new TDictionary<int, TTimeInterval>();
            // FX 77 is the shoot FX of MeleeShooter; it is given a fixed 0.4 to 0.4 interval.
            dicoFXToTimeInterval[77] = TTimeInterval.CreateInterval(0.4, 0.4);
            // The id is passed twice, in both id arguments.
            return data.GetOrCreateUnitType(null, true, false, dicoFXToTimeInterval, idUnitTypeVer, idUnitTypeVer);
        }

        /// <summary>
        /// The map of a 100 by 20 world: a melee shooter of the player's side at (5, 10), which
        /// does not attack by itself, and a plain mover of the enemy's side at (40, 10).
        /// </summary>
        private static TMessageGetMap Map()
        {
            TWorld source = new TWorld("source", true, true, 1, 0, null, new TConstTuning());
            source.Size = new TVector2D(100, 20);
            TUnitTemplateDataMoverShooter shooter = MeleeShooter();
            // The player's side is people 2 (blue, true); its shooter at (5, 10) sees up to x 11,
            // so the enemy at (40, 10), people 3, starts in the fog.
            UnitType(shooter, 9301).CreateUnit(source, source.CreateNewPeople(2, 0, 0, 255, true), new TVector2D(5, 10), new TVector2D(1, 0), 1.0, -1).Start();
            UnitType(new TUnitTemplateDataMover(), 9302).CreateUnit(source, source.CreateNewPeople(3, 255, 0, 0, false), new TVector2D(40, 10), new TVector2D(1, 0), 1.0, -1).Start();
            return MapOf(source, 501);
        }

        /// <summary>A melee shooter that does not attack by itself.</summary>
        private static TUnitTemplateDataMoverShooter MeleeShooter()
        {
            TUnitTemplateDataMoverShooter shooter = new TUnitTemplateDataMoverShooter();
            // A reaction radius of 0 keeps the shooter from attacking enemies on its own; the
            // first test relies on this when the enemy comes into sight.
            shooter.ReactionRadius = 0;
            shooter.ShootFX = new TShootFX_FXAndProportion { ShootFX = 77, Proportion = 0.5 };
            // The melee weapon hits for 3 out of the target's 10 life points within 2 units, so
            // one hit is enough for the hit point checks.
            shooter.Weapon = new TWeapon_Melee { Damage = 3, ShootRadius = 2, ImpactLocation = new TWeaponImpactLocationCenterOfTarget(), XPCategory = new TWeaponXPCategoryMelee() };
            return shooter;
        }

        /// <summary>The map message of a world, as the server sends it.</summary>
        private static TMessageGetMap MapOf(TWorld source, int idMapVer)
        {
            TMessageGetMap map = new TMessageGetMap();
            map.IdMapVer = idMapVer;
            map.Size = source.Size;
            // The saved world is serialized compressed and split into its main and neutral parts,
            // which fill the message's two fields.
            source.Save().SerializeCompressedSplit(out map.CompressedSavedWorldMain, out map.CompressedSavedWorldNeutral);
            // The message lists no used unit types.
            map.UsedUnitTypesIdVer = new TList<Message.Common.TMsgStructInt>();
            map.IdScenarioType = 1;
            return map;
        }

        /// <summary>
        /// The map of a 100 by 20 world: a melee shooter of the player's side at (30, 10), which
        /// does not attack by itself, a plain mover of the player's side at (30, 13), and a plain
        /// mover of the enemy's side at (34, 10), in the shooter's sight.
        /// </summary>
        private static TMessageGetMap MapOfAGroup()
        {
            TWorld source = new TWorld("source", true, true, 1, 0, null, new TConstTuning());
            source.Size = new TVector2D(100, 20);
            TUnitTemplateDataMoverShooter shooter = MeleeShooter();
            TPeople mine = source.CreateNewPeople(2, 0, 0, 255, true);
            // The enemy at (34, 10) is 4 units from the shooter: inside its vision of 6 but
            // outside its shoot radius of 2, so the shooter has to close in before it can hit.
            UnitType(shooter, 9311).CreateUnit(source, mine, new TVector2D(30, 10), new TVector2D(1, 0), 1.0, -1).Start();
            // The second unit of the player's side at (30, 13) has no weapon, so only the shooter
            // can deal damage.
            UnitType(new TUnitTemplateDataMover(), 9312).CreateUnit(source, mine, new TVector2D(30, 13), new TVector2D(1, 0), 1.0, -1).Start();
            UnitType(new TUnitTemplateDataMover(), 9313).CreateUnit(source, source.CreateNewPeople(3, 255, 0, 0, false), new TVector2D(34, 10), new TVector2D(1, 0), 1.0, -1).Start();
            return MapOf(source, 502);
        }

        /// <summary>The frames of the game: the threads (map handler, fog of war), the scene's update (TSceneSolo.DoOnUpdate), the fog drawn.</summary>
        private static void TickUntil(TMapHandler handler, Func<bool> condition)
        {
            // At most 1000 rounds of about 5 ms, so a condition that is never met returns after
            // about 5 s without failing; the asserts that follow the wait are what fail. Each
            // round ticks the scheduler, then the handler, then renders the fog.
            for (int i = 0; i < 1000 && !condition(); i++)
            {
                Thread.Sleep(5);
                TThreadScheduler.GetSingleton().Tick();
                handler.Tick();
                handler.FogImage.Render(null);
            }
        }

        /// <summary>
        /// Loads the map into a master world and a client world, and runs it at game speed 5.
        /// </summary>
        private static TMapHandler StartMap(int idMapVer, TMessageGetMap map, out TRessourceLoader<object, object, TSoundNone> loader)
        {
            TGameODX.Get();
            // The constants carry empty FX and tuning sections, and both campaigns share the same
            // section.
            TConst constants = new TConst();
            constants.FX = new TConstFX();
            constants.Campaign1 = new TConstCampaign();
            constants.Campaign1.Tuning = new TConstTuning();
            constants.Campaign2 = constants.Campaign1;
            TConst.Init(constants);
            // The singletons are replaced on each call, so every test runs on its own query queue
            // and a single-threaded scheduler.
            TQueryQueue.InitSingleton(new TQueryQueueNone());
            TThreadScheduler.InitSingleton(new TThreadSchedulerMonoThread(null));
            TPerf.Init_IFN(new Misc.TUnityTickGenerator());
            loader = new TRessourceLoader<object, object, TSoundNone>(null, null);
            loader.Init(null, new TUnitTypeLoaderNone(), new TAnimationLoader(), new TImageLoaderNone(), new TSoundLoaderNone(), null, () => null);
            TMapHandler handler = new TMapHandler(loader);
            handler.AddWorldClient();
            handler.Start();
            // The map is asked for first; the map message then goes to the loader between two
            // loader frames, in the place of the server's answer.
            handler.LoadMap(idMapVer, null, true, null, new TWorldPersistentData(), EMapDifficulty.Normal);
            loader.OnFrame();
            loader.OnMessageReceived(map);
            loader.OnFrame();
            // Game speed 5 shortens the waits for moves and attacks.
            handler.WorldMaster.Scheduler.SetGameSpeed(5);
            return handler;
        }

        /// <summary>
        /// Returns the first unit of the given people, or null; in these maps the player is people
        /// 2 and the enemy people 3.
        /// </summary>
        private static TUnit UnitOf(TWorld world, int idPeople)
        {
            foreach (TUnit unit in world.UnitList)
            {
                if (unit.People.Id == idPeople)
                {
                    return unit;
                }
            }
            return null;
        }

        [Fact]
        public void OrdersOfTheSelectedUnitMoveItMakeItAttackAndHoldItAndItsSightOpensTheFog()
        {
            TRessourceLoader<object, object, TSoundNone> loader;
            TMapHandler handler = StartMap(501, Map(), out loader);
            // The units reach the client world only through the channel, so the test waits until
            // both are there.
            TickUntil(handler, () => handler.WorldSlave.UnitList.Count == 2);
            TUnit mine = UnitOf(handler.WorldSlave, 2);
            TUnit enemy = UnitOf(handler.WorldSlave, 3);
            TUnit enemyOnMaster = UnitOf(handler.WorldMaster, 3);
            Assert.NotNull(mine);
            Assert.NotNull(enemy);

            // The player's unit sees around itself only.
            TickUntil(handler, () => handler.FogOfWar.IsPositionVisible(new TVector2D(5, 10)));
            Assert.True(handler.FogOfWar.IsPositionVisible(new TVector2D(5, 10)));
            // With vision 6 from (5, 10), the point (40, 10) is 35 units away and stays dark.
            Assert.False(handler.FogOfWar.IsPositionVisible(new TVector2D(40, 10)));
            Assert.False(enemy.UnitClientData.IsVisibleForPlayer(true));

            // A tap on the ground, as TOrderManager sends it for the selection.
            TKillableList<TUnit> selection = new TKillableList<TUnit>();
            selection.Add(mine);
            // The view is created without running a constructor; only its FX source field is set,
            // to the loader, and every other field keeps its default.
            TView view = (TView)RuntimeHelpers.GetUninitializedObject(typeof(TView));
            typeof(TView).GetField("m_GetFX_IFP", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, loader);
            TOrderTree orderTree = new TOrderTreeHackAndSlash();
            // No target unit is given, only the point (36, 10), so the order is a move.
            Assert.True(orderTree.SendOrder(handler.Channel, selection, selection, null, new TVector2D(36, 10), EFormationType.Line, view, loader, false));
            // An empty FirstOrder means the move is finished, not just under way.
            TickUntil(handler, () => mine.Position2D.X > 34 && mine.FirstOrder == null);
            // The master world's unit must have stopped within 2 units of the target x of 36.
            Assert.InRange(UnitOf(handler.WorldMaster, 2).Position2D.X, 34, 38);
            // Its sight went with it, and it did not attack by itself.
            TickUntil(handler, () => handler.FogOfWar.IsPositionVisible(new TVector2D(40, 10)));
            Assert.True(handler.FogOfWar.IsPositionVisible(new TVector2D(40, 10)));
            Assert.True(enemy.UnitClientData.IsVisibleForPlayer(true));
            // The enemy is in sight yet still at full hit points, so the shooter did not attack on
            // its own.
            Assert.Equal(THelperPV.GetPVMax(enemyOnMaster), THelperPV.GetPV(enemyOnMaster));

            // A tap on the enemy.
            Assert.True(orderTree.SendOrder(handler.Channel, selection, selection, enemy, enemy.Position2D, EFormationType.Line, view, loader, false));
            TickUntil(handler, () => THelperPV.GetPV(enemyOnMaster) < THelperPV.GetPVMax(enemyOnMaster));
            Assert.True(THelperPV.GetPV(enemyOnMaster) < THelperPV.GetPVMax(enemyOnMaster));

            // A move far away, then, out of the enemy's reach, hold position (TOrderTreeStop): the
            // unit stays where it was.
            TUnit mineOnMaster = UnitOf(handler.WorldMaster, 2);
            Assert.True(orderTree.SendOrder(handler.Channel, selection, selection, null, new TVector2D(90, 10), EFormationType.Line, view, loader, false));
            // Past x 46 the unit is more than 6 units beyond the enemy's starting x of 40.
            TickUntil(handler, () => mine.Position2D.X > 46);
            // The stop order tree is built with null arguments and sent at the unit's current
            // position.
            Assert.True(new TOrderTreeStop(null, null).SendOrder(handler.Channel, selection, selection, null, mine.Position2D, EFormationType.Line, view, loader, false));
            // The wait is on the master world's order, which is the one that moves the unit.
            TickUntil(handler, () => mineOnMaster.FirstOrder != null && mineOnMaster.FirstOrder.OrderType == TAIConst.OrderHoldPosition);
            double x = mineOnMaster.Position2D.X;
            int frames = 0;
            // 100 more rounds with nothing sent; the unit must still hold and stay within 1 unit
            // of the x noted above.
            TickUntil(handler, () => ++frames > 100);
            Assert.Equal(TAIConst.OrderHoldPosition, mineOnMaster.FirstOrder?.OrderType);
            Assert.InRange(mineOnMaster.Position2D.X, x - 1, x + 1);
            // Stops the map handler.
            handler.Stop();
        }

        /// <summary>
        /// A tap on an enemy with a shooter and a plain mover selected: the mover walks there, the
        /// shooter attacks (its attack is not overridden by the mover's walk).
        /// </summary>
        [Fact]
        public void TapOnAnEnemyWithAShooterAndAMoverSelected_TheShooterAttacks()
        {
            TRessourceLoader<object, object, TSoundNone> loader;
            TMapHandler handler = StartMap(502, MapOfAGroup(), out loader);
            TickUntil(handler, () => handler.WorldSlave.UnitList.Count == 3);
            TKillableList<TUnit> selection = new TKillableList<TUnit>();
            foreach (TUnit unit in handler.WorldSlave.UnitList)
            {
                // Both units of people 2 go into the selection: the shooter and the plain mover.
                if (unit.People.Id == 2)
                {
                    selection.Add(unit);
                }
            }
            TUnit enemy = UnitOf(handler.WorldSlave, 3);
            TUnit enemyOnMaster = UnitOf(handler.WorldMaster, 3);
            Assert.Equal(2, selection.Count);
            // The enemy is 4 units from the shooter, within its vision of 6, so it becomes visible
            // with no move needed.
            TickUntil(handler, () => enemy.UnitClientData.IsVisibleForPlayer(true));

            TView view = (TView)RuntimeHelpers.GetUninitializedObject(typeof(TView));
            typeof(TView).GetField("m_GetFX_IFP", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, loader);
            Assert.True(new TOrderTreeHackAndSlash().SendOrder(handler.Channel, selection, selection, enemy, enemy.Position2D, EFormationType.Line, view, loader, false));
            TUnit shooterOnMaster = null;
            foreach (TUnit unit in handler.WorldMaster.UnitList)
            {
                // The shooter is found on the master world by its template data type; in this map
                // it is the only unit with shooter template data.
                if (Player.Helper.THelperUnitType.GetUnitTemplateDataOrNull(unit.UnitType) is TUnitTemplateDataMoverShooter)
                {
                    shooterOnMaster = unit;
                }
            }
            // The test waits until the order has reached the master world's shooter before
            // checking its type.
            TickUntil(handler, () => shooterOnMaster.FirstOrder != null);
            // A one-shot attack, or a lasting one in arcade mode (TStorageSingleton, set by other runs).
            Assert.Contains(shooterOnMaster.FirstOrder?.OrderType, new[] { TAIConst.OrderAttackUnitOnce, TAIConst.OrderAttackUnit });
            // Damage can only come from the shooter, since the mover has no weapon.
            TickUntil(handler, () => THelperPV.GetPV(enemyOnMaster) < THelperPV.GetPVMax(enemyOnMaster));
            Assert.True(THelperPV.GetPV(enemyOnMaster) < THelperPV.GetPVMax(enemyOnMaster));
            handler.Stop();
        }
    }
}
