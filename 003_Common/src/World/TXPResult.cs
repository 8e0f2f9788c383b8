/*
 * Holds the XP and diamonds a game awards, read-only from outside; both start at 0 and are set
 * through SetXP and SetDiamondWon, the latter callable only within the assembly.
 */
using Common.Base;
using Common.Generic;
using Common.Unit;

namespace Common.World
{
    public class TXPResult : TSuper
    {
        #region members
        int m_XP;
        int m_DiamondWon;
        #endregion

        #region properties
        public int XP
        {
            get { return m_XP;}
        }
        public int DiamondWon
        {
            get { return m_DiamondWon;}
        }
        #endregion

        #region constructor
        public TXPResult(){}
        #endregion

        #region methods
        public void SetXP(int xp)
        {
            m_XP = xp ;
        }

        internal void SetDiamondWon(int diamondWon)
        {
            m_DiamondWon = diamondWon;
        }
        #endregion
    }
}
