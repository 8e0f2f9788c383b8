/*
 * Sets the map of a lobby game from version ids, a name string and i18n keys, then notifies
 * listeners.
 */
using Common.ODX;
using Common.Game;
using Common.World;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetGameMap: TCommandOnGame {
		////////
		[Common.ODX.ODX] public int GameId;
		[Common.ODX.ODX] public int IdMapVer;
		[Common.ODX.ODX] public int IdImageVer;
		[Common.ODX.ODX] public string NameAsString;
		[Common.ODX.ODX] public int NameI18NKey;
		[Common.ODX.ODX] public int DescriptionI18NKey;

    	////////
		public TCommandSetGameMap(): base() {
		}

		////////
		protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated) {
			if (gameManager.GameDico.ContainsKey(GameId)) {
				TGame game = gameManager.GameDico[GameId];
				// Map changes are accepted only before the game starts, while PlayingWorldId is 0;
				// once a world is playing, the command is ignored.
				if (game.PlayingWorldId == 0) {
					// All five map fields go to SetMap in one call, so none of them can be set
					// alone.
					game.SetMap(IdMapVer, IdImageVer, NameAsString, NameI18NKey, DescriptionI18NKey);
					if (onGameUpdated != null) {
						onGameUpdated.OnGameUpdated(game);
					}
				}
			}
		}
	}
}
