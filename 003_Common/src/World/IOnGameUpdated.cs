/*
 * Callback handed a game after that game is updated.
 */
using Common.Game;

namespace Common.World
{
    public interface IOnGameUpdated
    {
        void OnGameUpdated(TGame game);
    }
}
