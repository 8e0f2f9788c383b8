/*
 * Pairs a bare cell with the cost of stepping into it; the cell is readonly, while Cost can still
 * change after construction.
 */
namespace Common.Delaunay
{
    internal struct THexaCoordSimpleWithCost
    {
        internal readonly THexaCoordSimple HexaCoordSimple;
        internal int Cost;

        internal THexaCoordSimpleWithCost(int positionX, int positionY, int cost)
        {
            HexaCoordSimple = new THexaCoordSimple(positionX, positionY);
            Cost = cost;
        }
    }
}
