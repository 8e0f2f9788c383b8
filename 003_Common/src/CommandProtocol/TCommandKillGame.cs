/*
 * Kills a game by id, but only while its PlayingWorldId is 0. An unknown GameId, or a game with a
 * nonzero PlayingWorldId, is left alone.
 */
using Common.CommandBase;
using Common.Game;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandKillGame : TCommandOnGame
    {
        [ODX]
        public int GameId;

        public TCommandKillGame()
            : base()
        {
        }

        protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated)
        {
            if (gameManager.GameDico.ContainsKey(GameId))
            {
                TGame game = gameManager.GameDico[GameId];
                if (game.PlayingWorldId == 0)
                {
                    game.Kill();
                }
            }
        }
    }
}
