/*
 * Creates a user with an id, login and colour, and reports it through onUserUpdated. The master
 * creates the user only when CanCreateUser approves the id. Other worlds create it
 * unconditionally, taking the id and login from the command.
 */
using Common.CommandBase;
using Common.Game;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandCreateUser : TCommandOnGame
    {
        [ODX]
        public int UserId;
        [ODX]
        public TColor Color;
        [ODX]
        public string Login;

        public TCommandCreateUser()
            : base()
        {
        }

        protected override void Execute(TGameManager gameManager, IOnGameUpdated onGameUpdated, IOnUserUpdated onUserUpdated)
        {
            if (gameManager.World.IsMaster == true)
            {
                bool ok = gameManager.CanCreateUser(UserId);

                if (ok == true)
                {
                    TUser user = new TUser(gameManager.World, UserId, Login);
                    // Colour is assigned after construction because the TUser constructor takes
                    // only the world, id and login.
                    user.Color = Color;
                    if (onUserUpdated != null)
                    {
                        onUserUpdated.OnUserUpdated(user);
                    }
                }
            }
            else
            {
                TUser user = new TUser(gameManager.World, UserId, Login);
                user.Color = Color;

                if (onUserUpdated != null)
                {
                    onUserUpdated.OnUserUpdated(user);
                }
            }
        }
    }
}
