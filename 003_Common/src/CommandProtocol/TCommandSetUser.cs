/*
 * Updates a user's settings, each one guarded by its own Set flag. Color, validation and ladder
 * data are always applied. People color, team and slot changes apply only when WhereIsUser finds
 * the user's game. A real change of color index or team clears the validation of every other
 * validated user in that game and notifies each of them. The user is notified at the end.
 */
using System;
using Common.ODX;
using Common.Game;
using Common.World;
using Common.Generic;
using Common.Geom;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetUser: TCommandOnGame {
		////////
		[Common.ODX.ODX] public int UserId;
		[Common.ODX.ODX] public TColor Color;
		[Common.ODX.ODX] public bool SetColor;
		[Common.ODX.ODX] public bool HasValidatedGame;
		[Common.ODX.ODX] public bool SetHasValidatedGame;
		[Common.ODX.ODX] public int PeopleColorIndice;
		[Common.ODX.ODX] public bool SetPeopleColorIndice;
		[Common.ODX.ODX] public int Team;
		[Common.ODX.ODX] public bool SetTeam;
		[Common.ODX.ODX] public int SlotIndicePlusOne;
		[Common.ODX.ODX] public bool SetSlotIndicePlusOne;
		[Common.ODX.ODX] public TMsgStructLadder MsgStructLadder;
		[Common.ODX.ODX] public bool SetMsgStructLadder;

    	////////
		public TCommandSetUser(): base() {
		}

		////////
		protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated) {
			if (gameManager.UserDico.ContainsKey(UserId)) {
				TUser user = gameManager.UserDico[UserId];
				TGame game = gameManager.WhereIsUser(user.Id);
				if (SetColor) {
					user.Color = Color;
				}
				if (SetHasValidatedGame) {
					user.HasValidatedGame = HasValidatedGame;
				}
				if (SetMsgStructLadder) {
					user.MsgStructLadder = MsgStructLadder;
				}
				if (game != null) {
					// If another user already holds the requested index, that user gets the first
					// free index. If none is free (negative), the two indices are swapped.
					// Example: A has 1 and asks for 3, which B holds; B gets a free 4, or else 1.
					if (SetPeopleColorIndice && PeopleColorIndice != user.PeopleColorIndice) {
						int newPeopleColorIndice = game.FirstFreePeopleColorIndice();
						TUser userPeopleColor = game.GetUserFromPeopleColorIndice_IFP(PeopleColorIndice);
						if (userPeopleColor != null) {
							if (newPeopleColorIndice >= 0) {
								userPeopleColor.PeopleColorIndice = newPeopleColorIndice;
							} else {
								userPeopleColor.PeopleColorIndice = user.PeopleColorIndice;
							}
						}
						user.PeopleColorIndice = PeopleColorIndice;
						foreach (TUser unknown in game.UserList()) {
							if (unknown != user && unknown.HasValidatedGame) {
								unknown.HasValidatedGame = false;
								if (onUserUpdated != null) {
									onUserUpdated.OnUserUpdated(unknown);
								}
							}
						}
					
					}
					
					// Asking for the team the user already has does nothing and clears no
					// validations.
					if (SetTeam && Team != user.Team) {
						user.Team = Team;
						foreach (TUser unknown in game.UserList()) {
							if (unknown != user && unknown.HasValidatedGame) {
								unknown.HasValidatedGame = false;
								if (onUserUpdated != null) {
									onUserUpdated.OnUserUpdated(unknown);
								}
							}
						}
					}
					// SlotIndicePlusOne 0 means leaving the slots, and k means slot k-1. With 4
					// slots, the valid values are 0..4.
					if (SetSlotIndicePlusOne && SlotIndicePlusOne >= 0 && (SlotIndicePlusOne == 0 || game.GameSlotList != null && SlotIndicePlusOne <= game.GameSlotList.Count)) {
						TGameSlot gameSlotPrev = game.GetGameSlotFromUser_IFP(user);
						// The work happens only if something changes: leaving while the user is
						// seated, or moving to a slot other than the current one.
						if (SlotIndicePlusOne == 0 && gameSlotPrev != null || SlotIndicePlusOne > 0  && (gameSlotPrev == null ||  game.GameSlotList.IndexOf(gameSlotPrev) != SlotIndicePlusOne - 1)) {
						
							// Remove player
							TList<TGameSlot> gameSlotListNext = TODX.GetSingleton().CloneList<TGameSlot>(game.GameSlotList);
							// First, the user is cleared from every slot in the clone.
							foreach (TGameSlot gameSlot in gameSlotListNext) {
								if (gameSlot.UserId == user.Id) {
									gameSlot.UserId = 0;
								}
							}
						
							if (SlotIndicePlusOne > 0) {
								int idUserOriginal = 0;
								TGameSlot gameSlotTarget = gameSlotListNext[SlotIndicePlusOne - 1];
							
								// Invert with Target Slot
								if (gameSlotTarget.SlotType == TGameSlot.PLAYER) {
									idUserOriginal = gameSlotTarget.UserId;
									gameSlotTarget.UserId = user.Id;
								}
							
								// Invert with the Target User
								if (idUserOriginal > 0) {
									// The displaced user goes to the first empty PLAYER slot. This
									// is often the mover's old slot, which makes a swap.
									foreach (TGameSlot gameSlot in gameSlotListNext) {
										if (gameSlot.SlotType == TGameSlot.PLAYER && gameSlot.UserId == 0) {
											gameSlot.UserId = idUserOriginal;
											break;
										}
									}
								}
							}
						
							game.GameSlotList = gameSlotListNext;
						}
					}
				}

				// This is sent for any known UserId, even if no flag changed anything.
				if (onUserUpdated != null) {
					onUserUpdated.OnUserUpdated(user);
				}
			}
		}
	}
}
