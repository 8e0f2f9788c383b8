/*
 * Xunit tests that each build their own input and check one behaviour of the Common library,
 * sharing only process-wide state: the TODX from TGameODX.Get, taken under a lock; the static
 * TSuper shared-buffer flag, which one test flips and restores in a finally block; and TPerf's
 * tick generator, set before path finding. Most checks compare a round trip, or a computed answer,
 * against values set up in the same test.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Common;
using Common.Compress;
using Common.CommandProtocol;
using Common.Delaunay;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.RealTime;
using Common.World;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of 003_Common: compression, ODX serialization, path finding on the Delaunay mesh,
    /// boolean conditions and the scheduler.
    /// </summary>
    public class CommonTests
    {
        /// <summary>
        /// Keeps callers of ODX in this class from interleaving the call to TGameODX.Get with the
        /// store into m_ODX.
        /// </summary>
        private static readonly object m_Lock = new object();
        private static TODX m_ODX;

        /// <summary>
        /// The TODX with Common's types, registered as SPageStart does.
        /// </summary>
        private static TODX ODX()
        {
            lock (m_Lock)
            {
                // TGameODX.Get is called on every use, not only the first; the field only keeps
                // the latest result.
                m_ODX = TGameODX.Get();
                return m_ODX;
            }
        }

        /// <summary>
        /// A type that no Register* call knows.
        /// </summary>
        public class TNotRegistered : TSuper
        {
            /// <summary>
            /// The marked field gives the serializer a member to write, yet the type stays
            /// unregistered.
            /// </summary>
            [ODX]
            public int Value;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CompressThenDecompressGivesTheInputBack(bool useSharedBuffers)
        {
            // The client sets USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM, which makes every compressor use
            // the static shared buffers.
            bool old = TSuper.USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM;
            // The flag is static, so it is saved first and put back in the finally block, even
            // when an assertion fails.
            TSuper.USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM = useSharedBuffers;
            try
            {
                // The 3000 repeated 'a' bytes make the 3025-byte input highly compressible, so the
                // output must be shorter; the text at the end checks that the tail survives.
                byte[] input = Encoding.UTF8.GetBytes(new string('a', 3000) + "the end of a long message");
                // Two separate TCompressor instances are used, so decompression cannot rely on
                // instance state left over from compressing.
                byte[] compressed = new TCompressor().Compress(input);
                Assert.True(compressed.Length > 0 && compressed.Length < input.Length);
                Assert.Equal(input, new TCompressor().DeCompress(compressed));
            }
            finally
            {
                TSuper.USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM = old;
            }
        }

        [Fact]
        public void RegisteredObjectReadsBackEqualAndUnregisteredTypeIsRefused()
        {
            TODX odx = ODX();
            // The constructor argument 12 is read back as UnitId further down.
            TCommandCreateOrder command = new TCommandCreateOrder(12);
            command.Position = new TVector2D(3.5, -2.25);
            command.OrderId = 7;
            command.ReceivedTime = 1.5;
            command.UseDestination = true;
            command.OtherUnitInOrderGroupOrNull_AsString = "4,5";

            // Serializes the command to bytes, then reads those bytes into a new object.
            TCommandCreateOrder readBack = odx.DeserializeFastBinary<TCommandCreateOrder>(odx.SerializeFastBinary(command));

            // A distinct instance ensures that AreClones compares contents, not identity.
            Assert.NotSame(command, readBack);
            Assert.True(odx.AreClones(command, readBack));
            Assert.Equal(12, readBack.UnitId);
            Assert.Equal("4,5", readBack.OtherUnitInOrderGroupOrNull_AsString);
            // Serializing an instance of the unknown type fails on the type lookup.
            Assert.Throws<KeyNotFoundException>(() => odx.SerializeFastBinary(new TNotRegistered()));
        }

        internal static TDelaunayPolygon Square(double xMin, double yMin, double xMax, double yMax)
        {
            TDelaunayPolygon polygon = new TDelaunayPolygon(true);
            polygon.Polygon.AddPoint(xMin, yMin);
            polygon.Polygon.AddPoint(xMin, yMax);
            polygon.Polygon.AddPoint(xMax, yMax);
            polygon.Polygon.AddPoint(xMax, yMin);
            // Closes the four-corner outline.
            polygon.Polygon.SetOpen(false);
            return polygon;
        }

        [Fact]
        public void PathGoesRoundAWallAndNoneLeadsIntoAClosedArea()
        {
            // TPerf gets its tick generator before any triangulation call.
            TPerf.Init_IFN(new TClientTickGenerator());
            TDelaunayConstraintTriangulation cdt = new TDelaunayConstraintTriangulation(0, 0, 100, 100, 1.0, 1E-7);
            // The wall spans x 45 to 55 and y 0 to 80, so it stands on the bottom edge and leaves
            // a gap from y 80 to 100.
            cdt.InsertPolygon(Square(45, 0, 55, 80), null);

            TVector2D begin = new TVector2D(20, 40);
            TVector2D end = new TVector2D(80, 40);
            // The straight line along y 40 from x 20 to x 80 crosses the wall between x 45 and 55.
            Assert.True(cdt.IsStraightPathBlockedByConstraint(begin, end, 1.0));
            TDelaunayPath path = cdt.FindPath(null, begin, end, 1.0, 1000);
            Assert.NotNull(path);
            // The way round the wall passes above it, near the corners (45,80) and (55,80).
            Assert.NotEmpty(path.Curve.TurnList);
            foreach (TDelaunayTurn turn in path.Curve.TurnList)
            {
                Assert.True(turn.Center.Y >= 79.0);
            }

            // The point (50,40) lies inside the wall, so FindPath gives null.
            Assert.Null(cdt.FindPath(null, begin, new TVector2D(50, 40), 1.0, 1000));
        }

        [Fact]
        public void BooleanConditionOnMapsIsParsedAndEvaluated()
        {
            TOperationBooleanParser parser = new TOperationBooleanParser();
            TOperationBoolean operation;
            string error;

            Assert.True(parser.Parse("1 & (2 | 3)", TOperationBooleanParser.IsInt, out operation, out error));
            // 1 true, and 3 true so (2 | 3) is true; the whole expression is true.
            Assert.True(operation.IsTrue(id => id == "1" || id == "3"));
            // 1 is false, so the & fails whatever 2 and 3 are.
            Assert.False(operation.IsTrue(id => id == "2" || id == "3"));

            // The | has no left operand, so Parse returns false and sets error.
            Assert.False(parser.Parse("1 & | 2", TOperationBooleanParser.IsInt, out operation, out error));
            Assert.NotNull(error);
        }

        /// <summary>
        /// Records the game time of each call after the first and waits FirstDelay after the first.
        /// </summary>
        private class TTimerRecorder : TSuper, IOnTimer
        {
            public string Name;
            public double FirstDelay;
            public TScheduler Scheduler;
            public List<string> Calls;

            /// <summary>
            /// The first call records nothing and asks to be called again after FirstDelay; later
            /// calls record the name and whether game time had reached FirstDelay, then ask for
            /// 1000 s, far past the test's 0.3 s, so each recorder records once.
            /// </summary>
            public void OnTimer(bool firstTimer, out double nbSecondsBeforeNextCall)
            {
                if (!firstTimer)
                {
                    Calls.Add(Name + "@" + (Scheduler.GameTimeInSeconds >= FirstDelay));
                }
                nbSecondsBeforeNextCall = firstTimer ? FirstDelay : 1000.0;
            }
        }

        [Fact]
        public void SchedulerRunsTimedTasksInTimeOrder()
        {
            TWorld world = new TWorld("test", true, false, 1, 0, null, null);
            TScheduler scheduler = world.Scheduler;
            List<string> calls = new List<string>();
            TTaskTimer late = new TTaskTimer(scheduler.PhaseAI, new TTimerRecorder { Name = "late", FirstDelay = 0.12, Scheduler = scheduler, Calls = calls });
            TTaskTimer early = new TTaskTimer(scheduler.PhaseAI, new TTimerRecorder { Name = "early", FirstDelay = 0.04, Scheduler = scheduler, Calls = calls });
            // Late is woken before early, so a result with early first shows time order, not wake
            // order.
            late.WakeUp();
            early.WakeUp();

            // Ticks, with short sleeps between them, until game time passes 0.3 s, beyond both
            // delays (0.04 and 0.12).
            while (scheduler.GameTimeInSeconds < 0.3)
            {
                Thread.Sleep(5);
                scheduler.Tick();
            }

            Assert.Equal(new[] { "early@True", "late@True" }, calls);
        }

        #region Mends of TKillable, TFuture, TOperationBooleanParser and ODX

        [Fact]
        public void KilledItemLeavesAListThatReplacedItsSingleCopyByTwo()
        {
            TKillable killable = new TKillable();
            TKillableList<TKillable> list = new TKillableList<TKillable>();
            list.Add(killable);
            TList<TKillable> twice = new TList<TKillable>();
            twice.Add(killable);
            twice.Add(killable);
            // The list's single copy is replaced by the same item twice.
            list.ReplaceBy(twice);

            killable.Kill();

            // A count of 0 means Kill removed both copies, not just one.
            Assert.Equal(0, list.Count);
        }

        [Fact]
        public void FutureWhoseDelegateThrowsPassesTheFailureToItsReader()
        {
            TFuture<int> future = new TFutureMultiThread<int>(() => { throw new System.InvalidOperationException("no path"); });

            // Reading the value through the implicit conversion to int must rethrow; ThrowsAny
            // accepts any exception type.
            Assert.ThrowsAny<System.Exception>(() => { int value = future; });
            Assert.True(future.IsFinished());
        }

        [Fact]
        public void BooleanConditionWithAGroupBeforeAnOperatorIsParsed()
        {
            TOperationBooleanParser parser = new TOperationBooleanParser();
            TOperationBoolean operation;
            string error;

            Assert.True(parser.Parse("1 & (2 | 3) & 4", TOperationBooleanParser.IsInt, out operation, out error));
            // 1, 3 and 4 true: the group is true and both & hold.
            Assert.True(operation.IsTrue(id => id == "1" || id == "3" || id == "4"));
            // 4 is false, so the & after the group fails.
            Assert.False(operation.IsTrue(id => id == "1" || id == "3"));
        }

        [Fact]
        public void ClonesNeedEqualByteArraysAndAReplacedObjectLosesItsName()
        {
            TODX odx = ODX();
            TMsgGroup group = new TMsgGroup();
            group.UnitIdList = new byte[] { 1, 2 };
            TMsgGroup longer = new TMsgGroup();
            longer.UnitIdList = new byte[] { 1, 2, 3 };
            // Arrays of lengths 2 and 3 that share a prefix must differ in both argument orders.
            Assert.False(odx.AreClones(group, longer));
            Assert.False(odx.AreClones(longer, group));

            TODXDatabase database = new TODXDatabase();
            TMsgGroup replaced = new TMsgGroup();
            database.AddObject("/Test/Group", replaced);
            // A second object under the same path replaces the first in the database.
            database.AddObject("/Test/Group", group);
            Assert.False(database.ContainsObject(replaced));
            Assert.True(database.ContainsObject(group));
        }

        #endregion
    }
}
