/*
 * Describes a hex-grid search state that has a facing and a moving flag, and lists the states
 * reachable from it with a cost for each step. A moving state can continue two cells ahead, turn
 * to either neighbouring facing, slow to a halt one cell ahead, or stop where it stands. A stopped
 * state can set off in any of the six directions. Each successor comes wrapped in
 * THexaCoordWithCost. CalculateHash turns a state into a string key that tells apart the same cell
 * by facing and motion.
 */
using System.Collections.Generic;

namespace Common.Delaunay
{
    internal struct THexaCoord
    {
        #region Constants

        /// <summary>
        /// Step costs that are added to a path's running cost. Moving and slowing cost 2 each and
        /// stopping in place costs 3, so halting and then setting off again costs 3 + 2 = 5, while
        /// turning on the move costs 2.
        /// </summary>
        private const int COST_MOVE = 2;
        private const int COST_SLOW = 2;
        private const int COST_STOP = 3;

        #endregion // Constants


        #region Datas

        /// <summary>
        /// Facing index from 0 to 5; NextNodes treats any value outside 0 to 4 as 5.
        /// </summary>
        internal readonly int HexaOrientation;
        /// <summary>
        /// Chooses which successor set NextNodes yields: the moving cases or the six start-up
        /// moves.
        /// </summary>
        internal readonly bool IsMoving;
        internal readonly THexaPosition HexaPosition;

        #endregion // Datas


        #region Constructors

        internal THexaCoord(int positionX, int positionY, int orientation, bool isMoving)
        {
            HexaPosition = new THexaPosition(positionX, positionY);
            HexaOrientation = orientation;
            IsMoving = isMoving;
        }

        #endregion // Constructors


        #region Methods

        /// <summary>
        /// Joins the position's own hash, the orientation and the moving flag with underscores, so
        /// one cell can give up to twelve keys: six facings, each moving or stopped.
        /// </summary>
        internal string CalculateHash()
        {
            return HexaPosition.CalculateHash() + "_" + HexaOrientation + "_" + IsMoving;
        }

        /// <summary>
        /// Yields successors lazily, so each state is built only when the caller's enumeration
        /// reaches it.
        /// </summary>
        internal IEnumerable<THexaCoordWithCost> NextNodes()
        {
            if (IsMoving)
            {
                // Each case yields a straight move two cells along the facing, two moves that turn
                // to the adjacent facings, and a slow-down that lands one cell ahead with IsMoving
                // false. For facing 0 at (0,0) these are (2,0), (1,1) facing 1, (2,-1) facing 5,
                // and (1,0) stopped.
                switch (HexaOrientation)
                {
                    case 0:
                        yield return new THexaCoordWithCost(HexaPosition.X + 2, HexaPosition.Y, 0, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X + 1, HexaPosition.Y + 1, 1, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X + 2, HexaPosition.Y - 1, 5, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X + 1, HexaPosition.Y, 0, false, COST_SLOW);
                        break;
                    case 1:
                        yield return new THexaCoordWithCost(HexaPosition.X, HexaPosition.Y + 2, 1, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X + 1, HexaPosition.Y + 1, 0, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X - 1, HexaPosition.Y + 2, 2, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X, HexaPosition.Y + 1, 1, false, COST_SLOW);
                        break;
                    case 2:
                        yield return new THexaCoordWithCost(HexaPosition.X - 2, HexaPosition.Y + 2, 2, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X - 2, HexaPosition.Y + 1, 3, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X - 1, HexaPosition.Y + 2, 1, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X - 1, HexaPosition.Y + 1, 2, false, COST_SLOW);
                        break;
                    case 3:
                        yield return new THexaCoordWithCost(HexaPosition.X - 2, HexaPosition.Y, 3, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X - 2, HexaPosition.Y + 1, 2, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X - 1, HexaPosition.Y - 1, 4, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X - 1, HexaPosition.Y, 3, false, COST_SLOW);
                        break;
                    case 4:
                        yield return new THexaCoordWithCost(HexaPosition.X, HexaPosition.Y - 2, 4, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X - 1, HexaPosition.Y - 1, 3, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X + 1, HexaPosition.Y - 2, 5, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X, HexaPosition.Y - 1, 4, false, COST_SLOW);
                        break;
                    default: // 5
                        yield return new THexaCoordWithCost(HexaPosition.X + 2, HexaPosition.Y - 2, 5, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X + 2, HexaPosition.Y - 1, 0, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X + 1, HexaPosition.Y - 2, 4, true, COST_MOVE);
                        yield return new THexaCoordWithCost(HexaPosition.X + 1, HexaPosition.Y - 1, 5, false, COST_SLOW);
                        break;
                }
                // Whatever the facing, a moving state can also stop on its own cell and keep its
                // facing, at the higher COST_STOP.
                yield return new THexaCoordWithCost(HexaPosition.X, HexaPosition.Y, HexaOrientation, false, COST_STOP);
            }
            else
            {
                // Offset i is the unit step for orientation i, the same offset the moving cases
                // apply once when slowing and twice when going straight.
                yield return new THexaCoordWithCost(HexaPosition.X + 1, HexaPosition.Y, 0, true, COST_MOVE); // 0
                yield return new THexaCoordWithCost(HexaPosition.X, HexaPosition.Y + 1, 1, true, COST_MOVE); // 1
                yield return new THexaCoordWithCost(HexaPosition.X - 1, HexaPosition.Y + 1, 2, true, COST_MOVE); // 2
                yield return new THexaCoordWithCost(HexaPosition.X - 1, HexaPosition.Y, 3, true, COST_MOVE); // 3
                yield return new THexaCoordWithCost(HexaPosition.X, HexaPosition.Y - 1, 4, true, COST_MOVE); // 4
                yield return new THexaCoordWithCost(HexaPosition.X + 1, HexaPosition.Y - 1, 5, true, COST_MOVE); // 5
            }
        }

        #endregion // Methods
    }
}
