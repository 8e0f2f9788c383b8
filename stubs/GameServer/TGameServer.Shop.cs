// Stands in for the game's server: the dealer, casino, lottery, gifts, achievements and rankings.
using System;

using Common.Protocol;

namespace GameServer
{
    public partial class TGameServer
    {
        /// <summary>
        /// Messages of the menu's shops and boards; null for any other message.
        /// </summary>
        private TMessage AnswerShop(TMessage message, TServerUser user)
        {
            return null;
        }
    }
}
