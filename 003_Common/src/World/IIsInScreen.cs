/*
 * Screen tests for a point or a bounding box, plus a looser test for a box that is in the screen
 * or close to it.
 */
using Common.Generic;
using Common.Geom;
using Common.Unit;

namespace Common.World
{
    public interface IIsInScreen
    {
        bool IsInScreen(TVector2D position);
        bool IsInScreen(TBoundingBox2D boundingBox);
        bool IsInScreenOrClose(TBoundingBox2D boundingBox);
    }
}
