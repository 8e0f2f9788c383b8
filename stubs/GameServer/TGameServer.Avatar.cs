// Stands in for the game's server: an avatar's sheet and equipment.
using System;

using Common.Protocol;

namespace GameServer
{
    public partial class TGameServer
    {
        /// <summary>
        /// Messages of the avatar sheet and the equipment tab (level-up, skills, artifacts, potions); null for any other message.
        /// </summary>
        private TMessage AnswerAvatar(TMessage message, TServerUser user)
        {
            return null;
        }
    }
}
