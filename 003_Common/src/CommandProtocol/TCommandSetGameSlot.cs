/*
 * Changes the type of one slot in a lobby game's slot list. It works on a clone, so the game's
 * list is swapped only after the index is checked.
 */
using System;
using Common.ODX;
using Common.Game;
using Common.World;
using Common.Generic;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetGameSlot: TCommandOnGame {
		////////
		[Common.ODX.ODX] public int GameId;
		[Common.ODX.ODX] public int SlotType;
		[Common.ODX.ODX] public int SlotIndice;
	
    	////////
		public TCommandSetGameSlot(): base() {
		}

		////////
		protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated) {
			if (gameManager.GameDico.ContainsKey(GameId)) {
				TGame game = gameManager.GameDico[GameId];
				if (game.PlayingWorldId == 0) {
					TList<TGameSlot> gameSlotList = TODX.GetSingleton().CloneList<TGameSlot>(game.GameSlotList);
					// The index must lie in 0..Count-1. For example, with 3 slots SlotIndice 3 is
					// rejected, and the game and listeners are left untouched.
					if (SlotIndice >= 0 && gameSlotList != null && SlotIndice < gameSlotList.Count) {
						gameSlotList[SlotIndice].SlotType = SlotType;
						// The edited clone replaces the game's list through its setter.
						game.GameSlotList = gameSlotList;
						if (onGameUpdated != null) {
							onGameUpdated.OnGameUpdated(game);
						}
					}
				}
			}
		}
	}
}
