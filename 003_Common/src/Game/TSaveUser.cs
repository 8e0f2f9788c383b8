/*
 * Holds a persistable copy of a TUser: the [ODX]-marked fields are what gets stored, Fill copies
 * them from a live user, and Load builds a live user from them. In both directions the ladder
 * message goes through TODX Clone, so the snapshot and the user get separate copies.
 */
#region Head
namespace Common.Game
{
    using Common;
    using Common.Geom;
    using Common.Generic;
    using Common.CommandProtocol;
    using Common.World;
    using Common.ODX;
    using Common.Interface;

    #endregion


    public class TSaveUser:TSuper
    {
        [ODX]
        public int Id;
        [ODX]
        public string Login;
        [ODX]
        public TColor Color;
        [ODX]
        public int PeopleColorIndice;
        [ODX]
        public int Team;
        [ODX]
        public bool HasValidatedGame;
        [ODX]
        public TMsgStructLadder MsgStructLadder;

        public TSaveUser()
        {
        }

        internal void Fill(TUser user)
        {
            Id=user.Id;
            Login=user.Login;
            HasValidatedGame=user.HasValidatedGame;
            Color=user.Color;
            PeopleColorIndice=user.PeopleColorIndice;
            Team=user.Team;
            MsgStructLadder=TODX.GetSingleton().Clone(user.MsgStructLadder);
        }

        internal TUser Load(TGameManager gameManager)
        {
            // The constructor registers the new user with the game manager first. The initializer
            // then runs TUser's setters, and each setter that changes a value writes a log line
            // and, while PrepareLog is set, queues its own TCommandSetUser.
            return new TUser(gameManager.World,Id,Login)
            {
                HasValidatedGame=HasValidatedGame,
                Color=Color,
                PeopleColorIndice=PeopleColorIndice,
                Team=Team,
                MsgStructLadder=TODX.GetSingleton().Clone(MsgStructLadder)
            };
        }
    }
}
