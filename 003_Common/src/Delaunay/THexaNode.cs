/*
 * Search node for states that carry a facing. It keeps the state, a string key that each
 * constructor computes once, the cost so far G, the estimate H, and a Previous link for walking a
 * path back. F adds G and H for ranking.
 */
namespace Common.Delaunay
{
    internal class THexaNode : TSuper
    {
        internal readonly THexaCoord HexaCoord;
        internal readonly string Hash;

        internal double G;
        internal double H;

        internal THexaNode Previous;

        internal double F
        {
            get { return G + H; }
        }


        internal THexaNode(THexaCoord hexaCoord)
        {
            HexaCoord = hexaCoord;
            Hash = HexaCoord.CalculateHash();
        }

        internal THexaNode(int positionX, int positionY, int orientation, bool isMoving)
        {
            HexaCoord = new THexaCoord(positionX, positionY, orientation, isMoving);
            Hash = HexaCoord.CalculateHash();
        }
    }
}
