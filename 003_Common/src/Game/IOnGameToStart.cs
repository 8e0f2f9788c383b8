/*
 * Callback handed the game when that game is about to start.
 */
namespace Common.Game
{
    public interface IOnGameToStart
    {
        void OnGameToStart(TGame game);
    }
}
