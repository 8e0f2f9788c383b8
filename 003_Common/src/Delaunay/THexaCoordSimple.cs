/*
 * Holds a bare cell position for the search without orientation, turns it into an integer key, and
 * appends its six neighbours, each at cost 1.
 */
namespace Common.Delaunay
{
    internal struct THexaCoordSimple
    {
        #region Datas

        internal readonly THexaPosition HexaPosition;

        #endregion // Datas

        #region Constructors

        internal THexaCoordSimple(int positionX, int positionY)
        {
            HexaPosition = new THexaPosition(positionX, positionY);
        }

        #endregion // Constructors


        #region Methods

        internal int CalculateHash()
        {
            // The key is X * 30000 + Y, so (2, -1) gives 59999. Positions get distinct keys while
            // Y stays within a span narrower than 30000 and the product fits in an int.
            return HexaPosition.X * 30000 + HexaPosition.Y;
        }

        /// <summary>
        /// Appends without clearing, so the caller must empty the list first. The six offsets
        /// follow the orientation order 0 to 5 used by THexaCoord.
        /// </summary>
        internal void FillNextNodeList(Common.Generic.TList<THexaCoordSimpleWithCost> nextNodeList)
        {
            nextNodeList.Add(new THexaCoordSimpleWithCost(HexaPosition.X + 1, HexaPosition.Y, 1));
            nextNodeList.Add(new THexaCoordSimpleWithCost(HexaPosition.X, HexaPosition.Y + 1, 1));
            nextNodeList.Add(new THexaCoordSimpleWithCost(HexaPosition.X - 1, HexaPosition.Y + 1, 1));
            nextNodeList.Add(new THexaCoordSimpleWithCost(HexaPosition.X - 1, HexaPosition.Y, 1));
            nextNodeList.Add(new THexaCoordSimpleWithCost(HexaPosition.X, HexaPosition.Y - 1, 1));
            nextNodeList.Add(new THexaCoordSimpleWithCost(HexaPosition.X + 1, HexaPosition.Y - 1, 1));
        }

        #endregion // Methods
    }
}
