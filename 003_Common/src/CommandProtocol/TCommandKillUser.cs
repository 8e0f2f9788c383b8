/*
 * Kills the user with UserId from the game manager's UserDico. An unknown id is ignored, and no
 * update callback is called.
 */
using Common.CommandBase;
using Common.Game;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandKillUser : TCommandOnGame
    {
        [ODX]
        public int UserId;

        public TCommandKillUser()
            : base()
        {
        }

        protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated)
        {
            if (gameManager.UserDico.ContainsKey(UserId))
            {
                gameManager.UserDico[UserId].Kill();
            }
        }
    }
}
