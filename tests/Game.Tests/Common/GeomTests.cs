using System;
using Common.Geom;
using Common.Helper;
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
            Assert.False(TPolygon2D.ConvertStringToPolygon("1|0:0|0:10|10:10|10:0").Contains(new TVector2D(5, 5)));

            TVector2D closest;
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
            Assert.True(THelperGeom.ClipSegmentByArc(arc.Arc, new TVector2D(-2, 1), new TVector2D(2, 1), out pdown, out pup));
            Assert.True(pdown.IsClose(new TVector2D(0, 1), 1E-9));
            Assert.True(pup.IsClose(new TVector2D(2, 1), 1E-9));
            Assert.False(THelperGeom.ClipSegmentByArc(arc.Arc, new TVector2D(-2, -1), new TVector2D(-1, -3), out pdown, out pup));
            Assert.True(arc.GetBoundingBox().IsEqual(new TBoundingBox2D(0, 0, 4, 4)));
        }

        [Fact]
        public void SonMobileFollowsItsParentAndDiesWithIt()
        {
            TMobile parent = new TMobile();
            parent.MatrixLocalToParent = TMatrix2D.CreateLocalToWorld(new TVector2D(10, 0), Math.PI / 2, 2);
            TMobile turning = parent.CreateSon(true, true);
            TMobile upright = parent.CreateSon(false, false);
            turning.MatrixLocalToParent = TMatrix2D.CreateTranslate(new TVector2D(1, 0));
            upright.MatrixLocalToParent = TMatrix2D.CreateTranslate(new TVector2D(1, 0));

            // (1, 0) turned a quarter and doubled lands at (10, 2); without rotation and scale at (11, 0).
            Assert.True(turning.MatrixLocalToWorld.ExtractTranslate().IsClose(new TVector2D(10, 2), 1E-9));
            Assert.True(upright.MatrixLocalToWorld.ExtractTranslate().IsClose(new TVector2D(11, 0), 1E-9));

            parent.Kill();
            Assert.True(turning.Killed && upright.Killed);
        }
    }
}
