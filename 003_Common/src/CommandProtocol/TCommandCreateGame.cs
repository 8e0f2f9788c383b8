/*
 * Creates a game for a user and reports it through onGameUpdated. The master proceeds only when
 * the user is known and CanCreateGame approves, and it takes the game id and creation date from
 * that call. Other worlds build the game from the id and date carried in the command.
 */
using System;
using Common.CommandBase;
using Common.Game;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandCreateGame : TCommandOnGame
    {
        [ODX]
        public int UserId;
        [ODX]
        public TScenarioType ScenarioType;
        /// <summary>
        /// Read only by non-master worlds. The master ignores GameId and DateCreateUTC and uses the
        /// values returned by CanCreateGame.
        /// </summary>
        [ODX]
        public int GameId;
        [ODX]
        public DateTime DateCreateUTC;

        public TCommandCreateGame()
            : base()
        {
        }

        protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated)
        {
            if (gameManager.World.IsMaster == true)
            {
                if (gameManager.UserDico.ContainsKey(UserId))
                {
                    TUser user = gameManager.UserDico[UserId];

                    int gameId;
                    DateTime dateCreateUTC;
                    if (gameManager.CanCreateGame(UserId, ScenarioType, out gameId, out dateCreateUTC))
                    {
                        TGame game = new TGame(ScenarioType, gameManager.World, gameId, user, dateCreateUTC);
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
            else 
            {
                // The non-master path expects UserId to be in UserDico already; there is no
                // existence check or approval step here.
                TUser user = gameManager.UserDico[UserId];
                TGame game = new TGame(ScenarioType, gameManager.World, GameId, user, DateCreateUTC);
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
