/*
 * Removes one user from a lobby game's other-player list, but only while the game's PlayingWorldId
 * is still 0. The game and the user are looked up by id, and any missing one ends the command with
 * no change. A notification is sent only when a removal really happens.
 */
using System;
using System.Collections.Generic;
using Common.ODX;
using Common.Game;
using Common.World;
using Common.Generic;

namespace Common.CommandProtocol {
	////////
	public class TCommandQuitGame: TCommandOnGame {
		////////
		[Common.ODX.ODX] public int UserId;
		[Common.ODX.ODX] public int GameId;

    	////////
		public TCommandQuitGame(): base() {
		}

		////////
		protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated) {
			if (gameManager.GameDico.ContainsKey(GameId)) {
				TGame game = gameManager.GameDico[GameId];
				if (game.PlayingWorldId == 0) {
					if (gameManager.UserDico.ContainsKey(UserId)) {
						TUser user = gameManager.UserDico[UserId];
						if (game.OtherPlayerList.Contains(user)) {
							// The game receives a new list through its setter rather than an edit
							// of the current list in place.
							TKillableListWithEvent<TUser> newOtherPlayerList = new TKillableListWithEvent<TUser>(game);
							newOtherPlayerList.AddRange(game.OtherPlayerList);
							newOtherPlayerList.Remove(user);
							game.OtherPlayerList = newOtherPlayerList;
							// onGameUpdated is optional, so a null listener just skips the
							// notification.
							if (game != null && onGameUpdated != null) {
								onGameUpdated.OnGameUpdated(game);
							}
						}
						
					}
				}
			}
		}
	}
}
