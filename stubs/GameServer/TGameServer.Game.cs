// Stands in for the game's server: a solo game's start and end.
using System;

using Common.Protocol;

namespace GameServer
{
    public partial class TGameServer
    {
        /// <summary>
        /// Messages of a solo game (its creation, explored map, statistics); null for any other message.
        /// </summary>
        private TMessage AnswerGame(TMessage message, TServerUser user)
        {
            return null;
        }
    }
}
