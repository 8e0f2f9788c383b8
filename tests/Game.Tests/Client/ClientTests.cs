/*
 * Tests for the client layer. Each test builds its objects directly and checks what comes out.
 * Small local subclasses stand in for the web layer, a network channel, the resource loader, image
 * loading and a world's client data. Two pieces of state are shared across tests: the TODX
 * registry, reached through ODX() under a lock, and the TThreadScheduler singleton. Tests reset
 * the scheduler to a single-threaded one and drive it by calling Tick. ODX() must run before
 * anything that serializes, because the queue and channel code read TODX.GetSingleton().
 */
using System;
using System.Reflection;
using Client;
using Client.Bitmap;
using Client.CommandRendering;
using Client.Loader;
using Client.Misc;
using Client.Particle;
using Client.Protocol;
using Client.Rendering;
using Client.Service;
using Client.View;
using Common.Compress;
using Common.CommandBase;
using Common.CommandIAClient;
using Common.Generic;
using Common.Geom;
using Common.Lib;
using Common.ODX;
using Common.RealTime;
using Common.Protocol;
using Common.Server;
using Common.Unit;
using Common.World;
using Message.Animation;
using Message.Common;
using Message.User;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of 001_Client as the client joins them: its types registered after Common's and
    /// Message's, a query carried to its answer, particles, shortcuts and animation frames.
    /// </summary>
    public class ClientTests
    {
        /// <summary>
        /// xUnit can run test classes in parallel, so this lock keeps two threads from building the
        /// registry at the same moment.
        /// </summary>
        private static readonly object m_Lock = new object();
        /// <summary>
        /// Holds the registry most recently returned by ODX(); each call overwrites it.
        /// </summary>
        private static TODX m_ODX;

        /// <summary>
        /// One TODX with Common's, Message's and Client's types, in SPageStart's order; built again
        /// when another test class made its own, since the game code reads TODX.GetSingleton().
        /// </summary>
        private static TODX ODX()
        {
            lock (m_Lock)
            {
                // TGameODX.Get() runs on every call, and m_ODX only records what it returned.
                m_ODX = TGameODX.Get();
                return m_ODX;
            }
        }

        /// <summary>
        /// Pins where Client's type ids start and checks that Client types survive an ODX text
        /// round trip.
        /// </summary>
        [Fact]
        public void RegisterAllNumbersClientTypesFrom1100AndTheyReadBackEqual()
        {
            TODX odx = ODX();
            // The abstract base takes 1100 and its concrete subclass takes 1101. Registering any
            // other Client type ahead of them would move both ids and fail these asserts.
            Assert.Equal(1100, odx.GetTypeData(typeof(TAbstractCommandPlayAnimationTime)).TypeId);
            Assert.Equal(1101, odx.GetTypeData(typeof(TCommandPlayAnimationTime)).TypeId);

            // Fields are set away from their defaults so that a round trip which dropped one of
            // them would fail AreClones.
            TParticleTypeEllipse ellipse = new TParticleTypeEllipse();
            ellipse.MaxRadiusX = 3;
            ellipse.MaxColor = new TColor(255, 10, 20, 30);
            ellipse.IsFilled = true;
            TCommandIconInGUI icon = new TCommandIconInGUI();
            icon.Image = 42;
            icon.DisplayCountdown = true;
            // FX come from the server as ODX text.
            foreach (TSuper super in new TSuper[] { ellipse, icon })
            {
                TList<string> errorList;
                // Each object is written alone and read back as a list, so it comes back as
                // element 0. Any problem the reader reports lands in errorList, which must stay
                // empty.
                TList<TSuper> back = odx.DeserializeObjectListFromString(odx.SerializeObjectToString(super), out errorList);
                Assert.Empty(errorList);
                // back[0] is whatever the reader built, so equality is judged field by field with
                // AreClones rather than by reference.
                Assert.True(odx.AreClones(super, back[0]));
            }
        }

        /// <summary>
        /// Runs every action at once on the calling thread and ignores forceAsyncIfMainThread. As a
        /// result, callbacks finish before the call that triggered them returns, and the test can
        /// assert on the next line.
        /// </summary>
        private class TImmediateDispatcher : IUIThreadDispatcher
        {
            public void Dispatch(bool forceAsyncIfMainThread, Action action)
            {
                action();
            }
        }

        /// <summary>
        /// Keeps only the last message it was given. It stays null until a response reaches it.
        /// </summary>
        private class TCallback : IOnMessageReceived
        {
            public TMessage Received;

            public void OnMessageReceived(TMessage message)
            {
                Received = message;
            }
        }

        /// <summary>
        /// Stands for the web layer: it keeps the packet the queue hands it and lets the test
        /// answer it the way the server does.
        /// </summary>
        private class TQueryQueueTest : TQueryQueue
        {
            /// <summary>
            /// Set on every send. ReadSentPaquet and Answer both read it, so they always refer to
            /// the most recent packet.
            /// </summary>
            public TQuerySent LastQuerySent;

            /// <summary>
            /// No request goes out. The uri and packet cookie are only recorded, and the test later
            /// reads the uri back through HttpWebRequest.
            /// </summary>
            protected override TQuerySent CreateWebQuery(int paquetCookie, int nbAttempt, Uri uri)
            {
                LastQuerySent = new TQuerySent(uri, paquetCookie);
                return LastQuerySent;
            }

            public TPaquetQueryList ReadSentPaquet()
            {
                int length;
                // Only the first length bytes of the returned buffer belong to the packet, so they
                // are copied into an exact-size array before decompression.
                byte[] bytes = GetPaquetToSend(LastQuerySent.Cookie, out length);
                byte[] paquet = new byte[length];
                Array.Copy(bytes, paquet, length);
                // Undoes the send path: decompress, deserialize with the global registry in fast
                // binary, then take the first object as the query list. ODX() must have run first.
                return TODX.GetSingleton().DeserializeFastBinary(new TCompressor().DeCompress(paquet))[0] as TPaquetQueryList;
            }

            public void Answer(TPaquetResponseList paquetResponseList)
            {
                // Packs the reply the same way the send side packs: fast-binary serialize,
                // compress, then Base64 encode. The result is paired with the last query sent.
                ReceiveResponse(Convert.ToBase64String(new TCompressor().Compress(TODX.GetSingleton().SerializeFastBinary(paquetResponseList))), LastQuerySent);
            }
        }

        /// <summary>
        /// One version query goes through the whole queue: enqueue, send, check the packet's
        /// address and content, answer with matching cookies, then see the reply reach the callback
        /// and the counters drop to zero.
        /// </summary>
        [Fact]
        public void QueryQueueCarriesAQueryToItsAnswerAndFreesTheWayForTheNextPaquet()
        {
            ODX();
            TQueryQueueTest queue = new TQueryQueueTest();
            // The server uri ends with a slash; the asserted address is that uri with the handler
            // name appended.
            queue.SetServerUri(new Uri("http://localhost:3001/"));
            // The dispatcher is the argument that matters here, because it makes the callback run
            // synchronously inside Answer.
            queue.Init(null, new TImmediateDispatcher(), null, null, "build", null);
            TCallback callback = new TCallback();
            TQueryMessage query = new TQueryMessage();
            query.Message = new TMessageGetVersion();
            queue.Enqueue(query, callback, new TMsgStructUserAuth(23, null));
            // Send_IFP builds the packet from the queued query and calls CreateWebQuery, which
            // fills LastQuerySent.
            queue.Send_IFP();

            Assert.Equal("http://localhost:3001/QueryQueue.ashx", (queue.LastQuerySent.HttpWebRequest as Uri).AbsoluteUri);
            TPaquetQueryList sent = queue.ReadSentPaquet();
            // Once sent but not yet answered, the query still counts as pending.
            Assert.Equal(1, queue.NbPendingQueries);
            TMessageGetVersion reply = new TMessageGetVersion();
            reply.MinimalClientVersion = 1;
            TResponse response = new TResponse();
            // Both cookies are copied from the sent packet, so the answer refers to that query and
            // that packet.
            response.Cookie = sent.List[0].Cookie;
            response.Message = reply;
            TPaquetResponseList answer = new TPaquetResponseList();
            answer.PaquetCookie = sent.PaquetCookie;
            answer.List = new TList<TResponse>();
            answer.List.Add(response);
            queue.Answer(answer);

            // IsType checks the type and casts in one step. The value 1 is the one set on the
            // reply above, which shows the reply object itself reached the callback.
            Assert.Equal(1, Assert.IsType<TMessageGetVersion>(callback.Received).MinimalClientVersion);
            // With nothing pending and no callback waiting, the queue is free for the next packet.
            Assert.Equal(0, queue.NbPendingQueries);
            Assert.Equal(0, queue.NbWaitingCallback);
        }

        /// <summary>
        /// A channel that only takes packets in, the way a network one hands them to TChannel.
        /// </summary>
        private class TChannelTest : TChannel
        {
            /// <summary>
            /// The admin action is handed to TChannel unchanged; the test uses it to count the
            /// answers in a packet. Every other dependency is null or 0.
            /// </summary>
            public TChannelTest(Action<TList<TCommandAnswer>> actionAdminOnCommandReceived) : base("Test", null, new TImmediateDispatcher(), 0, actionAdminOnCommandReceived, null) { }
            /// <summary>
            /// Never reports a connection, and its SendPaquet reports zero bytes sent, so nothing
            /// leaves the process.
            /// </summary>
            public override bool IsConnected { get { return false; } }
            public override bool CanDisconnect { get { return true; } }
            protected override void SendPaquet(TCommandServer commandServer, int worldId, bool needAPersonalAnswer, bool forceFlush, out int sendBytes) { sendBytes = 0; }

            /// <summary>
            /// Wraps the raw bytes in a packet taken from the cache, sized to the whole array, and
            /// feeds it in as a network channel would.
            /// </summary>
            public void Receive(byte[] bytes)
            {
                TChannelPaquet channelPaquet = TChannelPaquet.GetFromCacheOrCreate();
                channelPaquet.Init(bytes, bytes.Length);
                PaquetReceived(channelPaquet);
            }
        }

        /// <summary>
        /// A packet holding one serialized world-state answer is received, and the admin callback
        /// must see exactly one answer.
        /// </summary>
        [Fact]
        public void ChannelShowsTheAdminTheAnswersOfAReceivedPaquet()
        {
            TODX odx = ODX();
            // The scheduler is replaced with a single-threaded one, so only this test's work runs
            // when Tick is called.
            TThreadScheduler.InitSingleton(new TThreadSchedulerMonoThread(null));
            // -1 means the callback never ran, which keeps that case apart from a call with an
            // empty list.
            int answerCount = -1;
            TChannelTest channel = new TChannelTest(commandList => answerCount = commandList.Count);
            channel.Connect();
            // A world state is the one answer kept while the channel waits for its first world.
            channel.Receive(odx.SerializeFastBinary(new TCommandAnswerWorldState()));
            // The count is read only after this Tick, which runs the work the received packet
            // queued.
            TThreadScheduler.GetSingleton().Tick();

            Assert.Equal(1, answerCount);
            // Disconnects the channel before the test ends.
            channel.Disconnect(true);
        }

        /// <summary>
        /// A particle moving at (10, 0) under gravity (0, 100) is stepped once and checked, then
        /// stepped again past its life.
        /// </summary>
        [Fact]
        public void ParticleMovesUnderGravityWhileAliveAndIsDroppedAtItsEndTime()
        {
            TParticleTypeEllipse ellipse = new TParticleTypeEllipse();
            ellipse.MinRadiusX = ellipse.MaxRadiusX = 2;
            ellipse.MinRadiusY = ellipse.MaxRadiusY = 2;
            TParticleSystem particleSystem = new TParticleSystem(1);
            // The ellipse has radius 2 on both axes, so the particle's bounding box is centred on
            // its position.
            particleSystem.AddParticle(ellipse.CreateParticule_IFP(0, 1, 0, new TVector2D_F(0, 0), new TVector2D_F(10, 0), 0));

            // The position moves with the speed after gravity has been added: (10, 10) × 0.1 gives
            // (1, 1). Moving with the starting speed would give (1, 0).
            particleSystem.Run(0.1, new TVector2D_F(0, 100));
            Assert.Equal(1, particleSystem.Count);
            // One 0.1 s step: speed (10, 10), so the particle stands at (1, 1).
            Assert.Equal(1f, particleSystem.BoundingBox.Center.X, 3);
            Assert.Equal(1f, particleSystem.BoundingBox.Center.Y, 3);

            // A further 1.0 s brings the total to 1.1 s, which is past the particle's end. Run
            // removes it and Count drops to zero.
            particleSystem.Run(1.0, new TVector2D_F(0, 100));
            Assert.Equal(0, particleSystem.Count);
        }

        /// <summary>
        /// Default bindings, lookups in both directions, and duplicate detection.
        /// </summary>
        [Fact]
        public void ShortcutsMapKeysToUnitGroupsAndRejectAKeyBoundTwice()
        {
            ODX();
            TKeyboardShortcuts shortcuts = new TKeyboardShortcuts();
            shortcuts.ResetToDefault();
            // Group indices are zero-based. With the defaults, D3 is group 2 and D0 is group 9,
            // the tenth group.
            Assert.Equal(2, shortcuts.GetUnitGroup("D3"));
            Assert.Equal("D0", shortcuts.GetUnitGroupKey(9));
            // A key that is not bound to any group gives -1.
            Assert.Equal(-1, shortcuts.GetUnitGroup("Q"));
            Assert.True(shortcuts.IsValid());

            // The default set already uses A for some other shortcut. Binding group 1 to it makes
            // IsValid fail and report A as the clashing key.
            shortcuts.UnitGroup1 = "A";
            string duplicateKey;
            Assert.False(shortcuts.IsValid(out duplicateKey));
            Assert.Equal("A", duplicateKey);
        }

        /// <summary>
        /// Resource loader that only knows one animation; every other call returns the default.
        /// </summary>
        public class TRessourceLoaderProxy : DispatchProxy
        {
            /// <summary>
            /// While this is null, the getters act as if the animation has not arrived yet. The
            /// second animation test relies on that.
            /// </summary>
            public TAnimationCacheElement Animation;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == "GetAnimationKeyList_IFP")
                {
                    return Animation;
                }
                return targetMethod.ReturnType.IsValueType ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }

        /// <summary>
        /// Reports every image as already loaded and returns "image" plus its id, so a test can
        /// read which frame was picked as a plain string.
        /// </summary>
        private class TImageLoader : IImageLoader<string>
        {
            public string GetOrCreateBitmapSourceGetter(int idImageVer, int limitPixelSize, TColorTransform colorTransform, TColor peopleColor, out bool isAlreadyLoaded) { isAlreadyLoaded = true; return "image" + idImageVer; }
            public string GetMinimap(int idMapVer) { return null; }
            public string GetOrCreateBitmapSourceGetter(int idImageVer, TColorTransform colorTransform, TColor peopleColor, out bool isAlreadyLoaded) { isAlreadyLoaded = true; return "image" + idImageVer; }
            public string GetOrCreateBitmapSourceGetter(int idImageVer, out bool isAlreadyLoaded) { isAlreadyLoaded = true; return "image" + idImageVer; }
            public string GetOrCreateBitmapSourceGetterWithLimitPixel(int idImageVer, int limitPixelSize, out bool isAlreadyLoaded) { isAlreadyLoaded = true; return "image" + idImageVer; }
        }

        /// <summary>
        /// Builds a key naming the image idImageVer and the point of the cycle where that image
        /// starts.
        /// </summary>
        private static TMsgStructAnimationKey Key(int idImageVer, double key)
        {
            TMessageIdVerIdVer idVer = new TMessageIdVerIdVer();
            idVer.IdVer = idImageVer;
            return new TMsgStructAnimationKey(idVer, key);
        }

        /// <summary>
        /// Key values are fractions of the 2 s cycle, and the wait is in seconds. At 0.4 s the
        /// cycle is 0.2 through, so image 10 shows and the key at 0.5, reached at 1.0 s, is 0.6 s
        /// away.
        /// </summary>
        [Fact]
        public void AnimationComputerGivesTheFrameOfTheKeyReachedAndTheWaitToTheNextOne()
        {
            TList<TMsgStructAnimationKey> keys = new TList<TMsgStructAnimationKey>();
            // Keys are given out of order. The frames asserted below show they are taken by key
            // value, not by list position.
            keys.Add(Key(11, 0.5));
            keys.Add(Key(10, 0));
            IRessourceLoaderClient ressourceLoader = DispatchProxy.Create<IRessourceLoaderClient, TRessourceLoaderProxy>();
            (ressourceLoader as TRessourceLoaderProxy).Animation = new TAnimationCacheElement(7, 7, 1, keys, "walk", "", 0, false);
            TAnimationGetter<string> getter = new TAnimationGetter<string>(new TImageLoader(), ressourceLoader, 7);
            // A 2 s loop with no random spread.
            TAnimationComputerTime<string> computer = new TAnimationComputerTime<string>(new TAnimationGetterGetterWithDirection1<string>(getter), 2, 0, 0, true);
            DateTime start = DateTime.UtcNow;

            double wait;
            Assert.Equal("image10", computer.GetBitmapImage(start.AddSeconds(0.4), new TVector2D(0, 0), new TVector2D(1, 0), null, TColor.White, 1, out wait));
            Assert.Equal(0.6, wait, 1);
            // 1.5 s is past key 0.5 of the first cycle; 2.5 s is back before it in the second.
            Assert.Equal("image11", computer.GetBitmapImage(start.AddSeconds(1.5), new TVector2D(0, 0), new TVector2D(1, 0), null, TColor.White, 1, out wait));
            Assert.Equal("image10", computer.GetBitmapImage(start.AddSeconds(2.5), new TVector2D(0, 0), new TVector2D(1, 0), null, TColor.White, 1, out wait));
        }

        /// <summary>
        /// Sprites built before their animation loads must draw nothing, then pick up the frames
        /// once the loader has the keys.
        /// </summary>
        [Fact]
        public void AnimationNotYetLoadedDrawsNothingAndShowsItsFramesOnceItsKeysArrive()
        {
            TList<TMsgStructAnimationKey> keys = new TList<TMsgStructAnimationKey>();
            keys.Add(Key(11, 0.5));
            keys.Add(Key(10, 0));
            IRessourceLoaderClient ressourceLoader = DispatchProxy.Create<IRessourceLoaderClient, TRessourceLoaderProxy>();
            // The animation is still on its way from the server when the sprite is made.
            TAnimationGetter<string> getter = new TAnimationGetter<string>(new TImageLoader(), ressourceLoader, 7);
            TAnimationGetterGetterWithDirection1<string> getterGetter = new TAnimationGetterGetterWithDirection1<string>(getter);
            TAnimationComputerTime<string> time = new TAnimationComputerTime<string>(getterGetter, 2, 0, 0, true);
            // The time and move computers share one getter, so filling the proxy's Animation later
            // reaches both of them.
            TAnimationComputerMove<string> move = new TAnimationComputerMove<string>(getterGetter, 10, time);
            DateTime start = DateTime.UtcNow;

            double wait;
            // With no animation yet, the result is null rather than an exception, so the sprite
            // simply draws nothing.
            Assert.Null(time.GetBitmapImage(start.AddSeconds(0.4), new TVector2D(0, 0), new TVector2D(1, 0), null, TColor.White, 1, out wait));
            Assert.Null(move.GetBitmapImage(start.AddSeconds(0.4), new TVector2D(1, 1), new TVector2D(1, 0), null, TColor.White, 1, out wait));
            Assert.Null(move.GetBitmapImage(start.AddSeconds(0.5), new TVector2D(2, 1), new TVector2D(1, 0), null, TColor.White, 1, out wait));

            (ressourceLoader as TRessourceLoaderProxy).Animation = new TAnimationCacheElement(7, 7, 1, keys, "walk", "", 0, false);
            // 1.5 s is 0.75 of the cycle, past the key at 0.5, so image 11 shows.
            Assert.Equal("image11", time.GetBitmapImage(start.AddSeconds(1.5), new TVector2D(0, 0), new TVector2D(1, 0), null, TColor.White, 1, out wait));
            // Standing still shows the time frame; one unit moved is a tenth of the walk cycle.
            Assert.Equal("image11", move.GetBitmapImage(start.AddSeconds(1.6), new TVector2D(3, 1), new TVector2D(1, 0), null, TColor.White, 1, out wait));
            Assert.Equal("image10", move.GetBitmapImage(start.AddSeconds(1.7), new TVector2D(4, 1), new TVector2D(1, 0), null, TColor.White, 1, out wait));
        }

        /// <summary>
        /// Each heading picks the getter whose 45-degree sector contains it.
        /// </summary>
        [Fact]
        public void EightFacingAnimationGivesEachFacingItsEighthOfTheCircle()
        {
            IRessourceLoaderClient ressourceLoader = DispatchProxy.Create<IRessourceLoaderClient, TRessourceLoaderProxy>();
            TAnimationGetter<string>[] getters = new TAnimationGetter<string>[8];
            for (int i = 0; i < 8; i++)
            {
                getters[i] = new TAnimationGetter<string>(new TImageLoader(), ressourceLoader, i);
            }
            // N, S, NW, SW, NE, SE, E, W; Y grows southwards.
            TAnimationGetterGetterWithDirection8<string> getterGetter = new TAnimationGetterGetterWithDirection8<string>(getters[0], getters[1], getters[2], getters[3], getters[4], getters[5], getters[6], getters[7]);
            // Converts degrees to a unit vector. Because Y grows southwards, positive angles turn
            // from east toward south.
            Func<double, TAnimationGetter<string>> facing = degrees => getterGetter.GetGetter(new TVector2D(Math.Cos(degrees * Math.PI / 180), Math.Sin(degrees * Math.PI / 180)));

            // 20 degrees is within 22.5 of east at 0. 60 degrees is within 22.5 of south-east at
            // 45.
            Assert.Same(getters[6], facing(20));
            Assert.Same(getters[5], facing(60));
            // 70 and 110 degrees lie within 22.5 degrees of south, -70 of north.
            Assert.Same(getters[1], facing(70));
            Assert.Same(getters[1], facing(110));
            Assert.Same(getters[0], facing(-70));
            // 120 degrees is 15 from south-west at 135. 170 degrees is 10 from west at 180.
            Assert.Same(getters[3], facing(120));
            Assert.Same(getters[7], facing(170));
        }

        /// <summary>
        /// Checks that a halo stays local to opaque pixels and that the people transform clamps
        /// brightness and recolours.
        /// </summary>
        [Fact]
        public void ColourTransformsKeepTheBackgroundClearAndBrightPixelsBright()
        {
            // A wide halo around one opaque pixel: its far corners lie past every halo distance.
            TBitmapInMemory source = new TBitmapInMemory(600, 600);
            source.SetPixel(300, 300, TColor.White);
            TBitmapInMemory target = new TBitmapInMemory(600, 600);
            new TColorTransformHalo(TColor.Orange, 50, false).Transform(target, source, TColor.White);
            // The pixel right beside the opaque one must receive some halo.
            Assert.NotEqual(0, target.GetPixelAlpha(301, 300));
            Assert.Equal(0, target.GetPixelAlpha(0, 0));
            Assert.Equal(0, target.GetPixelAlpha(599, 599));

            // A bright red pixel (brightness 0.9) made 0.3 brighter stays at full brightness.
            TColorTransformPeople people = new TColorTransformPeople();
            people.ColorToChange = new TColor(255, 255, 0, 0);
            people.HueDistance = 30;
            people.BrightnessToAdd = 0.3;
            TColor pixel = new TColor(255, 230, 20, 20);
            // Red 230 is within the 30-degree hue distance of the pure red being replaced. A black
            // people colour has no hue, so the result is gray, and at full brightness R and B both
            // read 255.
            TColor gray = people.TransformPixel(0, 0, pixel, new TColor(255, 0, 0, 0));
            Assert.Equal(255, gray.R);
            Assert.Equal(255, gray.B);
            // A blue people colour replaces the hue: B is at full brightness and R stays below 40.
            TColor blue = people.TransformPixel(0, 0, pixel, new TColor(255, 0, 0, 255));
            Assert.Equal(255, blue.B);
            Assert.True(blue.R < 40);
        }

        /// <summary>
        /// A buffer shows its init colour until it is changed, and shows it again after Reset.
        /// </summary>
        [Fact]
        public void PixelBufferShowsItsInitColourFirstAndAgainAfterReset()
        {
            TBitmapInMemory bitmap = new TBitmapInMemory(2, 2);
            TImagePixelBuffer buffer = new TImagePixelBuffer(TColor.Black, bitmap);
            buffer.Render(null);
            Assert.True(bitmap.GetPixel(1, 1).IsEqual(TColor.Black));

            // The white pixel is written and then cleared by Reset before any Render, so it never
            // reaches the bitmap.
            buffer.SetPixel(1, 1, THelperColor.ColorToUInt(TColor.White));
            buffer.Reset();
            buffer.Render(null);
            Assert.True(bitmap.GetPixel(1, 1).IsEqual(TColor.Black));
        }

        /// <summary>
        /// A unit type whose units see 10 world units around them, through obstacles.
        /// </summary>
        private class TUnitTypeEye : TUnitType
        {
            public override double RetrieveRadius()
            {
                return 1;
            }

            public override double RetrieveVisionRadius(TUnit unit, out bool isStopByObstacles)
            {
                // False means vision ignores obstacles, so the fog tests need no obstacle data in
                // the world.
                isStopByObstacles = false;
                return 10;
            }
        }

        /// <summary>
        /// Client data for a world with no view: it has zero ping, ignores FX, blips and messages,
        /// and returns null for them. The fog tests use only its VisionUnitList.
        /// </summary>
        private class TWorldClientDataTest : TWorldClientData
        {
            public TWorldClientDataTest(TWorld worldSlave) : base(false, worldSlave, 0, null) { }
            public override TSuper ViewAsSuper { get { return null; } }
            public override double MinHalfPing { get { return 0; } }
            public override TMeanTimeCalculator MeanTimeCalculatorHalfPingOrNull { get { return null; } }
            public override void AddPing(double halfPingMs, bool isReal) { }
            public override TRuntimeCmd PlayFX_IFP(TCommand command, TVector2D position2D, TVector2D orientation2D, double scale, TVector2D defaultSize, TPeople launcherPeople, bool launchEvenIfInvisible) { return null; }
            public override TKillable PlayMinimapBlip_IFP(TMinimapBlip minimapBlip, TVector2D position2D, TPeople launcherPeople) { return null; }
            public override void DisplayTextMessage(string translatedText, TColor color, TVector2D positionOnMapOrZero) { }
        }

        /// <summary>
        /// 100 world units over 50 pixels is 2 units per pixel.
        /// </summary>
        [Fact]
        public void FogOfWarShowsAndExploresTheZoneAroundAUnitAndNothingElse()
        {
            TThreadScheduler.InitSingleton(new TThreadSchedulerMonoThread(null));
            // 50 x 50 pixels over a 100 x 100 world: the unit stands on pixel (10, 10) and sees 5 pixels around.
            byte[] exploredZone = null;
            TFogOfWarManager fogOfWarManager = FogOfWarAfterOnePass(new TVector2D(100, 100), new TVector2D(20, 20), data => exploredZone = data);

            Assert.True(fogOfWarManager.IsPositionVisible(new TVector2D(20, 20)));
            // (27, 20) is 7 units from the eye, inside 10. (40, 20) is 20 units away, outside.
            Assert.True(fogOfWarManager.IsPositionVisible(new TVector2D(27, 20)));
            Assert.False(fogOfWarManager.IsPositionVisible(new TVector2D(40, 20)));
            Assert.False(fogOfWarManager.IsPositionVisible(new TVector2D(80, 80)));
            // One bit per pixel, row by row: explored around the unit only.
            TBitStreamReader bitStream = new TBitStreamReader(new TCompressor().DeCompress(exploredZone));
            bool[] explored = new bool[50 * 50];
            for (int i = 0; i < explored.Length; i++)
            {
                explored[i] = bitStream.ReadBit();
            }
            // Pixels are indexed as row × 50 + column. Column 13 is 3 pixels (6 units) from the
            // eye's column 10; column 20 is 10 pixels (20 units) away.
            Assert.True(explored[10 * 50 + 10]);
            Assert.True(explored[10 * 50 + 13]);
            Assert.False(explored[10 * 50 + 20]);
            Assert.False(explored[40 * 50 + 40]);
            // Stopped before the test returns.
            fogOfWarManager.Stop();
        }

        /// <summary>
        /// A started fog over a world of the given size, 50 x 50 pixels, with one 10-unit eye at
        /// unitPosition, after one pass; onExplored gets the explored zone.
        /// </summary>
        private static TFogOfWarManager FogOfWarAfterOnePass(TVector2D size, TVector2D unitPosition, OnExploredZoneChanged onExplored)
        {
            // A master world, so the unit needs no client data of its own to be placed.
            TWorld world = new TWorld("Fog", true, false, 0, 2, null, null);
            // The world's size is set before the manager is built, since the manager's pixels are
            // mapped onto that size; the scale test depends on this.
            world.Size = size;
            // The client data is attached before the unit is created. The eye is added to its
            // VisionUnitList, which is the list the fog reads.
            world.WorldClientData = new TWorldClientDataTest(world);
            TPeople people = world.CreateNewPeople(1, 255, 0, 0, true);
            world.WorldClientData.VisionUnitList.Add(new TUnitTypeEye().CreateUnit(world, people, unitPosition, new TVector2D(1, 0), 1, -1));
            TFogOfWarManager fogOfWarManager = new TFogOfWarManager(world, 50, 50, null, EFogOfWarType.Black);
            // The explored-zone callback is hooked up before Start.
            fogOfWarManager.InitExplorerZone(onExplored, null);
            TImagePixelBuffer target = new TImagePixelBuffer(TColor.Black, new TBitmapInMemory(50, 50));
            // The target buffer is registered before Start and rendered once, so it holds its
            // black init colour.
            fogOfWarManager.AddTarget(target);
            target.Render(null);
            fogOfWarManager.Start();
            // One Tick runs the first pass; callers read visibility and the explored zone after
            // it.
            TThreadScheduler.GetSingleton().Tick();
            return fogOfWarManager;
        }

        [Fact]
        public void FogOfWarOfAWorldAtAnotherScaleShowsItsOwnVisionZone()
        {
            TThreadScheduler.InitSingleton(new TThreadSchedulerMonoThread(null));
            // Both worlds give the eye 5 pixels each way: at 1.8 world units per pixel, then at 1.8 by 1.9.
            FogOfWarAfterOnePass(new TVector2D(90, 90), new TVector2D(20, 20), data => { }).Stop();
            TFogOfWarManager fogOfWarManager = FogOfWarAfterOnePass(new TVector2D(90, 95), new TVector2D(45, 47.5), data => { });

            // Pixel (30, 26) is 5 right and 1 down of the eye's pixel (25, 25), 9.2 world units away.
            Assert.True(fogOfWarManager.IsPositionVisible(new TVector2D(54.9, 50.35)));
            fogOfWarManager.Stop();
        }
    }
}
