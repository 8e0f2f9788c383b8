/*
 * Collision query taking a unit, two positions, a search-mode flag and a restricted collision
 * space, and returning whether a collision occurs.
 */
using Common.Geom;
using Common.Unit;
using Common.World;

namespace Common.Delaunay
{
    public interface ICollisionTester
    {
        /// <summary>
        /// Positions are ground position
        /// </summary>
        bool IsCollision(TUnit unit, TVector2D position1, TVector2D position2, bool isForSearch, TRestrictedCollisionSpace restrictedCollisionSpace);
    }
}
