/*
 * Search node for bare cells, recycled through a static pool rather than allocated anew for each
 * search. The private constructor leaves GetOrCreateFreeHexaNodeSimple as the only way to get a
 * node: it takes the last pooled node or makes a new one, then resets position, key, G, H and
 * Previous. Release puts a node back for later reuse.
 */
namespace Common.Delaunay
{
    internal class THexaNodeSimple : TSuper
    {
        internal THexaCoordSimple HexaCoordSimple;
        internal int Hash;

        internal double G;
        internal double H;

        internal THexaNodeSimple Previous = null;

        internal double F
        {
            get { return G + H; }
        }

        /// <summary>
        /// Pool shared by every search on any thread; each access to it is taken under a lock on
        /// the list itself.
        /// </summary>
        private static Common.Generic.TList<THexaNodeSimple> m_Cache = new Common.Generic.TList<THexaNodeSimple>();

        private THexaNodeSimple()
        {
        }

        /// <summary>
        /// Nothing checks whether the node is already pooled, so a node must be released once and
        /// not touched afterwards; otherwise two owners share it.
        /// </summary>
        internal static void Release(THexaNodeSimple hexaNodeSimple)
        {
            lock (m_Cache)
            {
                m_Cache.Add(hexaNodeSimple);
            }
        }

        internal static THexaNodeSimple GetOrCreateFreeHexaNodeSimple(THexaCoordSimple hexaCoord)
        {
            THexaNodeSimple hexa;
            lock (m_Cache)
            {
                if (m_Cache.Count > 0)
                {
                    hexa = m_Cache.RemoveLastAndReturnIt();
                }
                else
                {
                    hexa = new THexaNodeSimple();
                }
            }
            // The reset runs outside the lock because the node now belongs only to this caller. It
            // clears whatever an earlier search left behind.
            hexa.HexaCoordSimple = hexaCoord;
            hexa.Hash = hexaCoord.CalculateHash();
            hexa.G = 0;
            hexa.H = 0;
            hexa.Previous = null;
            return hexa;
        }

        internal static THexaNodeSimple GetOrCreateFreeHexaNodeSimple(int positionX, int positionY)
        {
            THexaNodeSimple hexa;
            lock (m_Cache)
            {
                if (m_Cache.Count > 0)
                {
                    hexa = m_Cache.RemoveLastAndReturnIt();
                }
                else
                {
                    hexa = new THexaNodeSimple();
                }
            }
            hexa.HexaCoordSimple = new THexaCoordSimple(positionX, positionY);
            hexa.Hash = hexa.HexaCoordSimple.CalculateHash();
            hexa.G = 0;
            hexa.H = 0;
            hexa.Previous = null;
            return hexa;
        }
    }
}
