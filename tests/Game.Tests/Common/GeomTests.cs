/*
 * Tests for geometry and for common game rules. The first class covers polygons, arc clipping,
 * child mobiles, path checks on a constrained Delaunay triangulation, circle tangents, matrix
 * rotation and trajectory joins. The second class covers equipment, interception, player colours
 * and the end of a game. Tests that clone typed game objects call TGameODX.Get() first.
 * Triangulation tests call TPerf.Init_IFN before building the triangulation.
 */
using System;
using System.Linq;
using Common.Avatar;
using Common.CommandIAClient;
using Common.CommandProtocol;
using Common.Delaunay;
using Common.Game;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.RealTime;
using Common.Unit;
using Common.World;
using UnitTemplate.ArtifactType;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Geometry rules that collision, path finding and display rest on.
    /// </summary>
    public class GeomTests
    {
        [Fact]
        public void ClosedPolygonHoldsItsInsideAndBlocksADiscTouchingASide()
        {
            TPolygon2D square = TPolygon2D.ConvertStringToPolygon("0|0:0|0:10|10:10|10:0");
            Assert.True(square.Contains(new TVector2D(5, 5)));
            Assert.False(square.Contains(new TVector2D(11, 5)));
            // Only the leading number differs from the square above, and with it the polygon no
            // longer contains (5, 5).
            Assert.False(TPolygon2D.ConvertStringToPolygon("1|0:0|0:10|10:10|10:0").Contains(new TVector2D(5, 5)));

            TVector2D closest;
            // (11, 5) is 1 from the side x = 10, within the distance 2. The closest point is the
            // foot of the perpendicular, (10, 5). (13, 5) is 3 away, so it is not near.
            Assert.True(square.IsPointNearPolygon(new TVector2D(11, 5), 2, 1E-7, true, out closest));
            Assert.True(closest.IsClose(new TVector2D(10, 5), 1E-9));
            Assert.False(square.IsPointNearPolygon(new TVector2D(13, 5), 2, 1E-7, true, out closest));
        }

        [Fact]
        public void ArcKeepsOnlyThePartOfAWallInsideItsCorner()
        {
            // The corner at the origin between +X and +Y, swept by a disc of radius 4.
            TArc2DWithRadius arc = new TArc2DWithRadius(TVector2D.Zero, new TVector2D(1, 0), new TVector2D(0, 1), 4);
            TVector2D pdown;
            TVector2D pup;
            // The segment at y = 1 enters the corner at x = 0, so only (0, 1) to (2, 1) is kept.
            Assert.True(THelperGeom.ClipSegmentByArc(arc.Arc, new TVector2D(-2, 1), new TVector2D(2, 1), out pdown, out pup));
            Assert.True(pdown.IsClose(new TVector2D(0, 1), 1E-9));
            Assert.True(pup.IsClose(new TVector2D(2, 1), 1E-9));
            // This segment lies entirely where x and y are both negative, outside the corner, so
            // nothing is kept.
            Assert.False(THelperGeom.ClipSegmentByArc(arc.Arc, new TVector2D(-2, -1), new TVector2D(-1, -3), out pdown, out pup));
            // A quarter disc of radius 4 from the origin spans 0 to 4 on both axes.
            Assert.True(arc.GetBoundingBox().IsEqual(new TBoundingBox2D(0, 0, 4, 4)));
        }

        [Fact]
        public void SonMobileFollowsItsParentAndDiesWithIt()
        {
            TMobile parent = new TMobile();
            parent.MatrixLocalToParent = TMatrix2D.CreateLocalToWorld(new TVector2D(10, 0), Math.PI / 2, 2);
            // The two flags decide whether a child takes the parent's rotation and scale. The
            // asserts below show both set and both unset.
            TMobile turning = parent.CreateSon(true, true);
            TMobile upright = parent.CreateSon(false, false);
            turning.MatrixLocalToParent = TMatrix2D.CreateTranslate(new TVector2D(1, 0));
            upright.MatrixLocalToParent = TMatrix2D.CreateTranslate(new TVector2D(1, 0));

            // (1, 0) turned a quarter and doubled lands at (10, 2); without rotation and scale at (11, 0).
            Assert.True(turning.MatrixLocalToWorld.ExtractTranslate().IsClose(new TVector2D(10, 2), 1E-9));
            Assert.True(upright.MatrixLocalToWorld.ExtractTranslate().IsClose(new TVector2D(11, 0), 1E-9));

            // Killing the parent kills both children.
            parent.Kill();
            Assert.True(turning.Killed && upright.Killed);
        }

        [Fact]
        public void StraightPathPassingAlongAWallCloserThanTheRadiusIsBlocked()
        {
            TPerf.Init_IFN(new TClientTickGenerator());
            TDelaunayConstraintTriangulation cdt = new TDelaunayConstraintTriangulation(0, 0, 100, 100, 1.0, 1E-7);
            // The wall spans x 45 to 55 and y 41.5 to 60.
            cdt.InsertPolygon(CommonTests.Square(45, 41.5, 55, 60), null);

            // The wall's lower side runs 1.5 above the path, within a radius of 2.
            Assert.True(cdt.IsStraightPathBlockedByConstraint(new TVector2D(20, 40), new TVector2D(80, 40), 2.0));
            // A path at y = 30 passes 11.5 below the wall, well beyond the radius of 2.
            Assert.False(cdt.IsStraightPathBlockedByConstraint(new TVector2D(20, 30), new TVector2D(80, 30), 2.0));
        }

        [Fact]
        public void FreePointSearchStaysWithinItsLimit()
        {
            TPerf.Init_IFN(new TClientTickGenerator());
            TDelaunayConstraintTriangulation cdt = new TDelaunayConstraintTriangulation(0, 0, 100, 100, 1.0, 1E-7);
            // A solid block from 20 to 60 on both axes, with (40, 40) at its centre.
            cdt.InsertPolygon(CommonTests.Square(20, 20, 60, 60), null);

            // From the middle of the block the nearest free point lies 21 away.
            TVector2D free;
            Assert.False(cdt.FindClosestPointOutsideConstraint(new TVector2D(40, 40), new TVector2D(90, 40), 1.0, 15.0, null, null, out free));
            Assert.True(cdt.FindClosestPointOutsideConstraint(new TVector2D(40, 40), new TVector2D(90, 40), 1.0, 25.0, null, null, out free));
            // Searching toward (90, 40), the free point lies past the side at x = 60 plus the
            // clearance of 1, so X is at least 61.
            Assert.InRange(free.X, 61.0, 65.0);
        }

        [Fact]
        public void OuterTangentsOfUnequalCirclesTouchBothCircles()
        {
            // Circles of radius 1 at (0, 0) and 3 at (10, 0), given in both orders.
            foreach (bool smallFirst in new[] { true, false })
            {
                TVector2D p1 = smallFirst ? new TVector2D(0, 0) : new TVector2D(10, 0);
                TVector2D p2 = smallFirst ? new TVector2D(10, 0) : new TVector2D(0, 0);
                double r1 = smallFirst ? 1 : 3;
                double r2 = smallFirst ? 3 : 1;
                TVector2D a1, a2, b1, b2, c1, c2, d1, d2;
                Assert.Equal(4, THelperGeom.TwoCircleTangent(p1, r1, p2, r2, out a1, out a2, out b1, out b2, out c1, out c2, out d1, out d2));
                AssertTangent(p1, r1, a1, p2, r2, a2);
                AssertTangent(p1, r1, b1, p2, r2, b2);

                TVector2D_F fa1, fa2, fb1, fb2, fc1, fc2, fd1, fd2;
                // The float version must give the same count. Its points are converted back to
                // doubles so the same checks apply, and three decimals leave room for float
                // precision.
                Assert.Equal(4, THelperGeom_F.TwoCircleTangent(p1, (float)r1, p2, (float)r2, out fa1, out fa2, out fb1, out fb2, out fc1, out fc2, out fd1, out fd2));
                AssertTangent(p1, r1, new TVector2D(fa1.X, fa1.Y), p2, r2, new TVector2D(fa2.X, fa2.Y));
                AssertTangent(p1, r1, new TVector2D(fb1.X, fb1.Y), p2, r2, new TVector2D(fb2.X, fb2.Y));
            }
        }

        /// <summary>
        /// t1 lies on circle 1, t2 on circle 2, and the line t1-t2 is square to both radii.
        /// </summary>
        private static void AssertTangent(TVector2D p1, double r1, TVector2D t1, TVector2D p2, double r2, TVector2D t2)
        {
            // A zero dot product between the unit tangent direction and each radius vector means
            // the line is perpendicular to both radii, which is what makes it a tangent.
            Assert.Equal(r1, THelperGeom.Distance2D(p1, t1), 3);
            Assert.Equal(r2, THelperGeom.Distance2D(p2, t2), 3);
            TVector2D line = t2.Remove(t1).Normalize();
            Assert.Equal(0, line.Multiply(t1.Remove(p1)), 3);
            Assert.Equal(0, line.Multiply(t2.Remove(p2)), 3);
        }

        [Fact]
        public void MatrixFacingWestGivesAHalfTurnInBothPrecisions()
        {
            // Facing (-1, 0) is a half turn; translation and scale leave the extracted rotation at
            // π. A half turn sits where angles can wrap between π and -π, so the sign is checked
            // in both precisions.
            TMatrix2D west = TMatrix2D.CreateLocalToWorld(new TVector2D(5, 5), new TVector2D(-1, 0), 2);
            Assert.Equal(Math.PI, west.ExtractRotate(), 6);
            Assert.Equal((float)Math.PI, ((TMatrix2D_F)west).ExtractRotate(), 5);
            // Facing east gives a rotation of 0 in float as well.
            Assert.Equal(0f, ((TMatrix2D_F)TMatrix2D.CreateLocalToWorld(new TVector2D(5, 5), new TVector2D(1, 0), 2)).ExtractRotate(), 5);
        }

        [Fact]
        public void JoinDuringAWaitKeepsTheWaitAlreadySpent()
        {
            // A push of 10 then a wait of 10, at speed 1; the new route is joined 4 into the wait.
            TTrajectory trajectory = new TTrajectory(new TVector2D(10, 0));
            trajectory.InitPuppet(0, 1, TVector2D.Zero, 10);
            trajectory.Join(new TDelaunayCurve(new TVector2D(10, 0), new TVector2D(10, 10), 0), 14, new TVector2D(0, 1), true, 1);

            TVector2D position, orientation;
            bool isFinished;
            // At the join time the unit is still at the end of the push.
            trajectory.CalculatePosition(14, false, out position, out orientation, out isFinished);
            Assert.True(position.IsClose(new TVector2D(10, 0), 1E-9));
            trajectory.CalculatePosition(19, false, out position, out orientation, out isFinished);
            // Reaching (10, 5) at 19 means 5 units covered at speed 1. The unit therefore moves
            // along the new curve from the join time 14.
            Assert.True(position.IsClose(new TVector2D(10, 5), 1E-9));
        }
    }

    /// <summary>
    /// Rules of 003_Common outside geometry: equipment, commands on units, games and end of game.
    /// </summary>
    public class CommonRulesTests
    {
        [Fact]
        public void SeveralArtifactsAddedAtOnceAllReachTheBag()
        {
            // Types are registered before equipment is cloned.
            TGameODX.Get();
            TArtifactPotion potion = new TArtifactPotion { Id = 7 };
            TEquipment equipment = new TEquipmentBasic().CloneAndAddArtifact(new TArtifactInstance(7), potion, 3);
            // Single() fails if the bag holds more than one entry, so the three potions must end
            // up as one entry with quantity 3.
            Assert.Equal(3, equipment.CurrentBag().Single().Quantity);
        }

        private class TUnitTypeRound : TUnitType
        {
            public override double RetrieveRadius()
            {
                return 1;
            }
        }

        /// <summary>
        /// A master world with a 100 × 100 size, the same set-up the fog helper uses.
        /// </summary>
        private static TWorld MasterWorld(string name)
        {
            TWorld world = new TWorld(name, true, false, 0, 2, null, null);
            world.Size = new TVector2D(100, 100);
            return world;
        }

        [Fact]
        public void InterceptionGoesOnTowardTheLastPositionOfAKilledTarget()
        {
            TWorld world = MasterWorld("Intercept");
            TPeople people = world.CreateNewPeople(1, 255, 0, 0, true);
            TUnit target = new TUnitTypeRound().CreateUnit(world, people, new TVector2D(20, 20), new TVector2D(1, 0), 1, -1);
            TCommandInterceptUnit intercept = new TCommandInterceptUnit();
            intercept.Unit = target;
            // The destination follows the target's current position, not the position it had when
            // the command was made.
            target.SetPositionOrientation(new TVector2D(30, 25), new TVector2D(1, 0));
            Assert.True(intercept.Destination.IsEqual(new TVector2D(30, 25)));

            target.Kill();
            // After the kill, the destination stays at the target's last position.
            Assert.True(intercept.Destination.IsEqual(new TVector2D(30, 25)));
        }

        /// <summary>
        /// Allows every game and user to be created, and ignores the other callbacks.
        /// </summary>
        private class TGameManagerTest : TGameManager
        {
            public TGameManagerTest(TWorld world) : base(world, null) { }
            public override bool CanCreateGame(int userId, TScenarioType scenarioType, out int gameId, out DateTime dateCreateUTC) { gameId = 0; dateCreateUTC = DateTime.UtcNow; return true; }
            public override bool CanCreateUser(int userId) { return true; }
            protected override void OnUserKilled(int userId) { }
            protected override void OnGameKilled(int userId) { }
            public override void InitUserStats(TUser user) { }
            public override void OnMapSelected(int idMapVer, TGame game) { }
        }

        [Fact]
        public void PlayersJoiningTogetherGetDistinctColours()
        {
            TGameODX.Get();
            TWorld world = MasterWorld("Colours");
            world.InitGameManager(new TGameManagerTest(world));
            TUser creator = new TUser(world, 1, "creator");
            TGame game = new TGame(null, world, 1, creator, DateTime.UtcNow);
            TKillableListWithEvent<TUser> players = new TKillableListWithEvent<TUser>(game);
            players.Add(new TUser(world, 2, "second"));
            players.Add(new TUser(world, 3, "third"));
            game.OtherPlayerList = players;

            // Three distinct colour indices means no two of the three players share a colour.
            Assert.Equal(3, new[] { creator.PeopleColorIndice, players[0].PeopleColorIndice, players[1].PeopleColorIndice }.Distinct().Count());
        }

        [Fact]
        public void WinnerIsNotListedAmongTheLosers()
        {
            TWorld world = new TWorld("End", false, false, 0, 2, null, null);
            TPeople stays = world.CreateNewPeople(1, 255, 0, 0, true);
            TPeople leaves = world.CreateNewPeople(2, 0, 0, 255, true);
            TCommandEndOfGame command = new TCommandEndOfGame();
            // The people whose game ended is listed as the loser, and the other people is listed
            // as the winner.
            command.EndedGamePeopleId = leaves.Id;
            command.ExecuteAtomic(world);

            // Assert.Equal compares the lists item by item, so each list must hold exactly that
            // one people.
            Assert.Equal(new[] { stays }, world.EndOfGameInfo.WinnerPeopleList);
            Assert.Equal(new[] { leaves }, world.EndOfGameInfo.LooserPeopleList);
        }
    }
}
