/*
 * Pairs a state that has a facing and a moving-or-stopped flag with the cost of the step that
 * reaches it, as yielded by THexaCoord.NextNodes.
 */
namespace Common.Delaunay
{
    internal struct THexaCoordWithCost
    {
        internal readonly THexaCoord HexaCoord;
        internal int Cost;

        internal THexaCoordWithCost(int positionX, int positionY, int orientation, bool isMoving, int cost)
        {
            HexaCoord = new THexaCoord(positionX, positionY, orientation, isMoving);
            Cost = cost;
        }
    }
}
