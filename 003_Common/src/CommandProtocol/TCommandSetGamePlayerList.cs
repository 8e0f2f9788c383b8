/*
 * Replaces a lobby game's whole other-player list with the users named in a string of ids. This
 * happens only before the game starts, and listeners are notified afterwards.
 */
using Common.ODX;
using Common.Helper;
using Common.Game;
using Common.World;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetGamePlayerList: TCommandOnGame {
		////////
		[Common.ODX.ODX] public int GameId;
		[Common.ODX.ODX] public string PlayerList;

    	////////
		public TCommandSetGamePlayerList(): base() {
		}

		////////
		protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated) {
			if (gameManager.GameDico.ContainsKey(GameId)) {
				TGame game = gameManager.GameDico[GameId];
				if (game.PlayingWorldId == 0) {
					TKillableListWithEvent<TUser> newOtherPlayerList = new TKillableListWithEvent<TUser>(game);
					// Ids parsed from PlayerList are kept in string order, and an id missing from
					// UserDico is dropped without error.
					foreach (int userId in THelperIntList.ConvertToIntList(PlayerList)) {
						if (gameManager.UserDico.ContainsKey(userId)) {
							TUser user = gameManager.UserDico[userId];
							newOtherPlayerList.Add(user);
						}
					}
					// The list is replaced, not merged, so any current player not named in
					// PlayerList is no longer in it.
					game.OtherPlayerList = newOtherPlayerList;
					if (onGameUpdated != null) {
						onGameUpdated.OnGameUpdated(game);
					}
				}
			}
		}
	}
}
