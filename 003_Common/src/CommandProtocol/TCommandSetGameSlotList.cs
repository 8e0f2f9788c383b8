/*
 * Replaces a game's slot list with a clone of the carried list and notifies listeners.
 */
using Common.ODX;
using Common.Game;
using Common.World;
using Common.Generic;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetGameSlotList: TCommandOnGame {
		////////
		[Common.ODX.ODX] public int GameId;
		[Common.ODX.ODX] public TList<TGameSlot> GameSlotList;

    	////////
		public TCommandSetGameSlotList(): base() {
		}

		////////
		protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated) {
			if (gameManager.GameDico.ContainsKey(GameId)) {
				TGame game = gameManager.GameDico[GameId];
				// This is done whether or not PlayingWorldId is 0. Cloning keeps the command's own
				// list from being shared with the game.
				game.GameSlotList = TODX.GetSingleton().CloneList<TGameSlot>(GameSlotList);
				if (onGameUpdated != null) {
					onGameUpdated.OnGameUpdated(game);
				}
			}
		}
	}
}
