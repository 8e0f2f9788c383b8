/*
 * Runs player-side job code against doubles: a query queue that keeps its queries, loaders that
 * build nothing, a logger that rethrows logged exceptions and a dispatcher that runs actions
 * inline. ODX() sets up the shared object database and the constants before the map test installs
 * its singletons. The map test saves a small world into a map message, feeds it through the
 * resource loader to the solo map handler, then moves the loaded unit by ticking the scheduler.
 * Other tests check empty dealer offers under a time limit, diamond reloads over real sleeps, and
 * one image query per id with later callers served from the cache.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Client.Loader;
using Client.Protocol;
using Client.View;
using Common;
using Common.Avatar;
using Common.CommandBase;
using Common.CommandProtocol;
using Common.Delaunay;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Lib;
using Common.ODX;
using Common.Protocol;
using Common.Server;
using Common.Unit;
using Common.World;
using Message.Common;
using Message.DataPack;
using Message.Image;
using Message.Map;
using Message.Ressource;
using Message.Unit;
using Message.User;
using Message.Avatar;
using Player.Avatar;
using Player.Loader;
using Player.Map;
using Player.OrderTree;
using Player.User;
using UnitTemplate.ArtifactType;
using UnitTemplate.UnitType;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of 005_Player: the resource loader and its cache, the order trees and the solo map
    /// handler.
    /// </summary>
    public class PlayerTests
    {
        #region Doubles for the engine side (002_Controls) and the server

        /// <summary>
        /// Keeps every query it is given; nothing goes to a server.
        /// </summary>
        private class TQueryQueueKept : TQueryQueue
        {
            /// <summary>
            /// Copies the First of each pair in m_QueryQueue into a new list, so tests can count
            /// what was queued without changing the queue.
            /// </summary>
            public TList<TQuery> Queries()
            {
                TList<TQuery> result = new TList<TQuery>();
                foreach (var pair in m_QueryQueue)
                {
                    result.Add(pair.First);
                }
                return result;
            }

            /// <summary>
            /// Hands back no sent-query object for any cookie, attempt count or URI.
            /// </summary>
            protected override TQuerySent CreateWebQuery(int paquetCookie, int nbAttempt, Uri uri) { return null; }
        }

        /// <summary>
        /// Every override returns null or does nothing, so no minimap, data pack or bitmap is ever
        /// produced.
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
            /// The base constructor gets null.
            /// </summary>
            public TSoundNone() : base(null) { }
        }

        private class TSoundLoaderNone : TSoundLoader<object, TSoundNone>
        {
            /// <summary>
            /// Creates no sound for any id.
            /// </summary>
            protected override TSoundNone SendQueryAndCreateSound(int idSoundVer) { return null; }
        }

        private class TUnitTypeLoaderNone : TUnitTypeLoader
        {
            /// <summary>
            /// No cache element is made for any unit type, and data pack loading does nothing.
            /// </summary>
            public override TUnitTypeCacheElement CreateUnitTypeCacheElement(TMsgStructUnitTemplate msgStructUnitTemplate, TMessageGetUnitType messageGetUnitType, IRessourceLoaderClient ressourceLoaderClient) { return null; }
            public override void LoadDataPack(TDataPack dataPack, TFXLoader fxLoader, IRessourceLoaderClient ressourceLoaderClient) { }
        }

        private class TImageDetailListener : IOnImageDetailLoaded
        {
            /// <summary>
            /// Counts OnImageLoaded calls; the loader test expects exactly 1 per waiting listener
            /// after a single reply.
            /// </summary>
            public int NbCalls;

            public void OnImageLoaded(int idImageVer)
            {
                NbCalls++;
            }
        }

        /// <summary>
        /// Lets a logged exception fail the test.
        /// </summary>
        private class TLogThrow : Common.Interface.ILog
        {
            public int Level { get { return 0; } }
            public void Log(int logLevel, Func<string> messageFunc) { }
            /// <summary>
            /// Wraps e in a new exception carrying messageFunc's text; Log discards everything and
            /// Level is 0.
            /// </summary>
            public void LogException(Exception e, Func<string> messageFunc) { throw new Exception(messageFunc(), e); }
            public void AddOnExceptionLogged(Common.Interface.OnExceptionLogged onExceptionLogged) { }
        }

        private class TMapHandler : TStandaloneMapHandler
        {
            /// <summary>
            /// The base gets null as its first argument, false, an empty action and TDispatchNow,
            /// so dispatched callbacks run synchronously on the test thread.
            /// </summary>
            public TMapHandler(Common.Interface.ILog logger, OnMapLoadingEnded onMapLoadingEnded, IRessourceLoaderClient ressourceLoaderClient)
                : base(null, logger, false, () => { }, onMapLoadingEnded, ressourceLoaderClient, new TDispatchNow())
            {
            }
        }

        /// <summary>
        /// Runs a dispatched action at once, on the calling thread.
        /// </summary>
        private class TDispatchNow : IUIThreadDispatcher
        {
            /// <summary>
            /// forceAsyncIfMainThread is ignored; the action always runs before Dispatch returns.
            /// </summary>
            public void Dispatch(bool forceAsyncIfMainThread, Action action) { action(); }
        }

        /// <summary>
        /// Artifacts by id, as the resource loader gives them once loaded.
        /// </summary>
        private class TArtifacts : IGetArtifactById
        {
            public TDictionary<int, TArtifact> Dico = new TDictionary<int, TArtifact>();
            /// <summary>
            /// Unknown ids give null rather than throwing; GetArtifact_IFP does the same lookup.
            /// </summary>
            public TArtifact GetArtifact(int idArtifact) { return Dico.ContainsKey(idArtifact) ? Dico[idArtifact] : null; }
            public TArtifact GetArtifact_IFP(int idArtifact) { return GetArtifact(idArtifact); }
        }

        #endregion

        private static readonly object m_Lock = new object();
        private static TODX m_ODX;

        /// <summary>
        /// One TODX with every part's types and the global objects, as SPageStart builds it, and
        /// the constants the order trees read.
        /// </summary>
        private static TODX ODX()
        {
            // The lock keeps two callers from interleaving the fetch of the database and
            // TConst.Init.
            lock (m_Lock)
            {
                m_ODX = TGameODX.Get();
                TConst constants = new TConst();
                constants.FX = new TConstFX();
                constants.Campaign1 = new TConstCampaign();
                constants.Campaign1.Tuning = new TConstTuning();
                // Campaign2 is the same object as Campaign1, so any change to one shows through
                // the other.
                constants.Campaign2 = constants.Campaign1;
                // Runs on every call, installing a fresh TConst each time.
                TConst.Init(constants);
                return m_ODX;
            }
        }

        private static TRessourceLoader<object, object, TSoundNone> Loader()
        {
            TRessourceLoader<object, object, TSoundNone> loader = new TRessourceLoader<object, object, TSoundNone>(null, null);
            // Init gets the no-op unit type, image and sound loaders and a real TAnimationLoader;
            // the other slots get null or a delegate returning null.
            loader.Init(null, new TUnitTypeLoaderNone(), new TAnimationLoader(), new TImageLoaderNone(), new TSoundLoaderNone(), null, () => null);
            return loader;
        }

        [Fact]
        public void MapHandlerBuildsTheWorldOfAMapAndItsUnitsRunUnderTheWorldTicks()
        {
            // The database and constants come first, then a query queue that keeps queries and a
            // single-thread scheduler as singletons; later Tick calls go through this scheduler.
            ODX();
            TQueryQueue.InitSingleton(new TQueryQueueKept());
            TThreadScheduler.InitSingleton(new TThreadSchedulerMonoThread(null));
            // The map: a saved 40 by 40 world holding one mover of the player side.
            TWorld source = new TWorld("source", true, true, 1, 0, null, new TConstTuning());
            source.Size = new TVector2D(40, 40);
            TPeople people = source.CreateNewPeople(2, 0, 0, 255, true);
            TUnitTemplateDataMover data = new TUnitTemplateDataMover();
            data.IdUnitTypeVer = 9200;
            data.DefaultSize = new TVector2D(1, 1);
            data.Speed = 2;
            data.LifePoints = 10;
            TUnitType unitType = data.GetOrCreateUnitType(null, true, false, new TDictionary<int, TTimeInterval>(), 9200, 9200);
            unitType.CreateUnit(source, people, new TVector2D(5, 5), new TVector2D(1, 0), 1.0, -1).Start();
            TMessageGetMap map = new TMessageGetMap();
            map.IdMapVer = 500;
            map.Size = new TVector2D(40, 40);
            // The saved world is split into main and neutral compressed parts, filling the map
            // message as a server reply would.
            source.Save().SerializeCompressedSplit(out map.CompressedSavedWorldMain, out map.CompressedSavedWorldNeutral);
            map.UsedUnitTypesIdVer = new TList<TMsgStructInt>();
            map.IdScenarioType = 1;

            TRessourceLoader<object, object, TSoundNone> loader = Loader();
            int nbLoadingEnded = 0;
            // Each loading-ended callback bumps the counter; exactly one is expected.
            TMapHandler handler = new TMapHandler(new TLogThrow(), (background, limit, minimap) => nbLoadingEnded++, loader);
            handler.WorldMaster.Logger = new TLogThrow();
            handler.Start();
            handler.LoadMap(500, null, true, null, new TWorldPersistentData(), EMapDifficulty.Normal);
            // The loader's request cycle: a frame after LoadMap, the reply for id 500 (matching
            // map.IdMapVer), another frame, then a scheduler tick; only after it are the
            // loading-ended call and the saved unit at (5, 5) expected.
            loader.OnFrame();
            loader.OnMessageReceived(map);
            loader.OnFrame();
            TThreadScheduler.GetSingleton().Tick();

            Assert.Equal(1, nbLoadingEnded);
            TUnit unit = Assert.Single(handler.WorldMaster.UnitList);
            Assert.True(unit.Position2D.IsClose(new TVector2D(5, 5), 0.01));
            // A move order and its path, as the client's order tree sends them.
            TWorld world = handler.WorldMaster;
            TVector2D destination = new TVector2D(15, 5);
            TCommandCreateOrder order = new TCommandCreateOrder(unit.Id);
            order.OrderType = TAIConst.OrderMoveWithDestination;
            order.SetDestination(destination);
            TTrajectory trajectory = new TTrajectory(destination);
            // A straight curve from the unit to the destination, timed from the current game time
            // with the unit's speed, orientation and radius.
            trajectory.Init(new TDelaunayCurve(unit.Position2D, destination, 0), world.Scheduler.GameTimeInSeconds, unit.UnitType.RetrieveSpeed(unit), unit.Orientation2D, true, unit.UnitType.RetrieveRadius());
            TCommandSetTrajectory path = new TCommandSetTrajectory();
            path.SetTrajectory = true;
            path.UnitId = unit.Id;
            path.Trajectory = trajectory.Save();
            // Both commands run in one writer-lock section, the order before the path.
            world.ExecuteWithinWriterLock(() => { order.ExecuteAtomic(world); path.ExecuteAtomic(world); });
            // Speed 10 with 60 ticks of about 5 ms each gives the unit time to move; the check
            // only needs X past 6, one unit beyond the start at 5.
            handler.WorldMaster.Scheduler.SetGameSpeed(10);
            for (int i = 0; i < 60; i++)
            {
                System.Threading.Thread.Sleep(5);
                TThreadScheduler.GetSingleton().Tick();
            }
            Assert.True(unit.Position2D.X > 6);
            // Stops the handler at the end of the test.
            handler.Stop();
        }

        /// <summary>
        /// The special offers of dealers 3 to 5 (Lists.json: no price list), and of a dealer whose
        /// only item can never be rare, come back empty; the Shop tab asks for 3+3+3 of them.
        /// </summary>
        [Fact]
        public void DealerWithNothingToOfferGivesNoSpecialOffers()
        {
            TArtifacts artifacts = new TArtifacts();
            // The only artifact is flagged CantBeUncommonRareEpic.
            artifacts.Dico[100] = new TArtifactArmor { CantBeUncommonRareEpic = true };
            TAvatarContainer avatarContainer = new TAvatarContainer(new TAvatar(1, "Knight", DateTime.Now, 1, 0, new TAvatarStaticInfo()));
            // Two runs: nbItems 0 sends an empty price list, nbItems 1 a list holding only
            // artifact 100 at price 50.
            foreach (int nbItems in new[] { 0, 1 })
            {
                TDealerData dealer = new TDealerData(artifacts);
                // Reflection puts an empty action into the private m_ActionOnLoaded field before
                // the price list arrives; renaming that field breaks this test at run time, not at
                // compile time.
                typeof(TDealerData).GetField("m_ActionOnLoaded", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dealer, (Action)(() => { }));
                TMessageGetDealerPriceList message = new TMessageGetDealerPriceList { IdDealer = 3, RandomNumber = 5, RandomList = new TList<TMsgStructDealerRandom>() };
                message.PriceList = new TList<TMsgStructArtifactPrice>();
                if (nbItems == 1)
                {
                    message.PriceList.Add(new TMsgStructArtifactPrice { IdArtifact = 100, PriceCommon = 50 });
                }
                dealer.OnMessageReceived(message);

                // Running on a task with a 5 s wait turns a call that never returns into a failed
                // assert instead of a hung test run.
                System.Threading.Tasks.Task<TList<TPair<TArtifactInstance, int>>> offers = System.Threading.Tasks.Task.Run(() => dealer.GetSpecialOfferList(3, 3, 3, avatarContainer));
                Assert.True(offers.Wait(TimeSpan.FromSeconds(5)), "GetSpecialOfferList does not return");
                Assert.Empty(offers.Result);
            }
        }

        /// <summary>
        /// One reload keeps asking every 5 s: the anonymous user's count, set by a reply after the
        /// first ask, is back to 0 after the second.
        /// </summary>
        [Fact]
        public void DiamondReloadKeepsAskingEveryFiveSeconds()
        {
            TUserData userData = new TUserData();
            userData.ReLoadDiamond();
            // 6 s puts the reply after the first ask; the next 5 s covers the second ask, so this
            // test takes about 11 s of wall-clock time.
            System.Threading.Thread.Sleep(6000);
            userData.OnMessageReceived(new TMessageGetUserDiamond { Diamond = 5 });
            System.Threading.Thread.Sleep(5000);
            Assert.Equal(0, userData.Diamond);
        }

        private static int NbImageDetailQueries(TQueryQueueKept queue, int imageVerId)
        {
            int nb = 0;
            foreach (TQuery query in queue.Queries())
            {
                // Only image-detail messages for the given id count; other message types give null
                // from the as-cast and are skipped.
                TMessageGetImageDetail message = (query as TQueryMessage).Message as TMessageGetImageDetail;
                if (message != null && message.ImageVerId == imageVerId)
                {
                    nb++;
                }
            }
            return nb;
        }

        [Fact]
        public void RessourceLoaderAsksOnceAndAnswersLaterCallersFromItsCache()
        {
            TQueryQueueKept queue = new TQueryQueueKept();
            TQueryQueue.InitSingleton(queue);
            TRessourceLoader<object, object, TSoundNone> loader = Loader();
            TImageDetailListener first = new TImageDetailListener();
            TImageDetailListener second = new TImageDetailListener();

            // Both callers get null while id 7 is not cached; two frames later there must still be
            // just one query for it.
            Assert.Null(loader.GetImageDetail_IFP(7, first));
            Assert.Null(loader.GetImageDetail_IFP(7, second));
            loader.OnFrame();
            loader.OnFrame();
            Assert.Equal(1, NbImageDetailQueries(queue, 7));

            TMessageGetImageDetail answer = new TMessageGetImageDetail();
            answer.ImageVerId = 7;
            answer.SizeX = 32;
            answer.SizeY = 16;
            // The reply for id 7 plus one frame notifies each waiting listener once.
            loader.OnMessageReceived(answer);
            loader.OnFrame();

            Assert.Equal(1, first.NbCalls);
            Assert.Equal(1, second.NbCalls);
            // A third caller is served from the cache: non-null, with SizeX 32 from the reply.
            TImageCacheElement cached = loader.GetImageDetail_IFP(7, new TImageDetailListener());
            Assert.NotNull(cached);
            Assert.Equal(32, cached.SizeX);
            loader.OnFrame();
            // One more frame adds no query, so the cached entry needs no second ask.
            Assert.Equal(1, NbImageDetailQueries(queue, 7));
            // Nothing is left loading once the only request has been answered.
            Assert.False(loader.IsDuringLoading(true, false));
        }
    }
}
