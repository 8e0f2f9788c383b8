/*
 * Adds a user to a game's other players and reports the game through onGameUpdated. It acts only
 * when the game exists, has PlayingWorldId 0 and the user is known; otherwise nothing happens.
 */
using System;
using System.Collections.Generic;
using Common.CommandBase;
using Common.Game;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandJoinGame : TCommandOnGame
    {
        [ODX]
        public int UserId;
        [ODX]
        public int GameId;

        public TCommandJoinGame()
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
                    if (gameManager.UserDico.ContainsKey(UserId))
                    {
                        TUser user = gameManager.UserDico[UserId];

                        // The list is replaced, not mutated. A new TKillableListWithEvent tied to
                        // the game receives the old members plus the user and is assigned back, so
                        // this code leaves the old list object unchanged. A user already present
                        // is not added twice.
                        if (game.OtherPlayerList.Contains(user) == false)
                        {
                            TKillableListWithEvent<TUser> newList = new TKillableListWithEvent<TUser>(game);
                            newList.AddRange(game.OtherPlayerList);
                            newList.Add(user);
                            game.OtherPlayerList = newList;
                        }
                        
                        // Also reached when the user was already listed, so the game is reported
                        // even without a change.
                        if (game != null)
                        {
                            if (onGameUpdated != null)
                            {
                                onGameUpdated.OnGameUpdated(game);
                            }
                        }
                    }
                }
            }
        }
    }
}
