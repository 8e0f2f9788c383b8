/*
 * Visibility tests for a position or a bounding box, plus a flag for whether everything is visible
 * to the player.
 */
using Common.Generic;
using Common.Geom;
using Common.Unit;

namespace Common.World
{
    public interface IIsPositionVisible
    {
        bool IsPositionVisible(TVector2D position);
        bool IsPositionVisible(TBoundingBox2D boundingBox);
        bool IsAllVisibleForPlayer { get; }
    }
}
