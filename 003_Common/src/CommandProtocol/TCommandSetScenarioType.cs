/*
 * Sets a lobby game's scenario type and notifies listeners. This happens only while PlayingWorldId
 * is 0.
 */
using Common.ODX;
using Common.Game;
using Common.World;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetScenarioType: TCommandOnGame {
		////////
		[Common.ODX.ODX] public int GameId;
		[Common.ODX.ODX] public TScenarioType ScenarioType;
	
    	////////
		public TCommandSetScenarioType(): base() {
		}

		////////
		protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated) {
			if (gameManager.GameDico.ContainsKey(GameId)) {
				TGame game = gameManager.GameDico[GameId];
				// Once a world is playing, the command does nothing and sends no notification.
				if (game.PlayingWorldId == 0) {
					game.ScenarioType = ScenarioType;
					if (onGameUpdated != null) {
						onGameUpdated.OnGameUpdated(game);
					}
				}
			}
		}
	}
}
