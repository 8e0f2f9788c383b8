/*
 * Carries one user's ladder standing as plain fields: rank, score, and counts of victories, draws,
 * defeats and abandons.
 */
using Common;
using Common.Generic;
using Common.ODX;
using Common.World;
namespace Common . Game
{
    public class TMsgStructLadder : TSuper
    {
        #region Members

        [ODX]
        public int UserId ;
        [ODX]
        public int Rank ;
        [ODX]
        public int NbVictory ;
        [ODX]
        public int NbDraw ;
        [ODX]
        public int NbDefeat ;
        [ODX]
        public int NbAbandon ;
        [ODX]
        public int Score ;
        #endregion
    }
}
