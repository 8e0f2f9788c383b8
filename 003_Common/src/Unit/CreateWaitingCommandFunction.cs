/*
 * Factory delegate that builds a TCommand for a unit, given the seconds already elapsed.
 */
using Common.CommandBase;
using Common.World;

namespace Common.Unit
{
    public delegate TCommand CreateWaitingCommandFunction(TUnit unit, double nbSecondAlreadyElapsed);
}
