/*
 * Immutable line of an XP breakdown: a category, its XP, a percent and a Best string, all set once
 * by the constructor.
 */
using Common.Base;
using Common.Generic;
using Common.Unit;

namespace Common.World
{
    public class TXPResultLine : TSuper
    {
        #region members
        public readonly string Category;
        public readonly int Percent;
        public readonly string Best;
        public readonly int XP;
        #endregion

        #region constructor
        public TXPResultLine(string category, int xp, int percent, string best)
        {
            Category = category;
            XP = xp;
            Percent = percent;
            Best = best;
        }
        #endregion
    }
}
