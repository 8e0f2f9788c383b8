/*
 * Starts a lobby game by giving it its playing world id and calling the manager's start callback.
 */
using Common.ODX;
using Common.Game;
using Common.World;

namespace Common.CommandProtocol {
	////////
	public class TCommandStartGame: TCommandOnGame {
		////////
		[Common.ODX.ODX] public int PlayingWorldId;
		[Common.ODX.ODX] public int GameId;
	
    	////////
		public TCommandStartGame(): base() {
		}

		////////
		protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated) {
			if (gameManager.GameDico.ContainsKey(GameId)) {
				TGame game = gameManager.GameDico[GameId];
				// Setting a nonzero PlayingWorldId also shuts off the lobby commands that require
				// it to be 0. A second start is ignored.
				if (game.PlayingWorldId == 0) {
					game.PlayingWorldId = PlayingWorldId;
					gameManager.OnGameToStart.OnGameToStart(game);
				}
			}
		}
	}
}
