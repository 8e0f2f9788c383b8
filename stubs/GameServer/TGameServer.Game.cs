// Stands in for the game's server: a solo game's start and end.
using System;

using Common.Helper;
using Common.Protocol;
using Message.Avatar;
using Message.Game;
using Message.Map;
using Message.Ressource;

namespace GameServer
{
    public partial class TGameServer
    {
        /// <summary>
        /// Messages of a solo game (its creation, explored map, persistent data, statistics); null
        /// for any other message.
        /// </summary>
        private TMessage AnswerGame(TMessage message, TServerUser user)
        {
            if (message is TMessageCreateSoloGame)
            {
                TMessageCreateSoloGame create = message as TMessageCreateSoloGame;
                if (m_State.FindAvatar(user, create.IdAvatar) == null || m_Data.Assets.Maps.Find(m => m.Map.IdMapVer == create.IdMapVer) == null)
                {
                    return Error("No avatar " + create.IdAvatar + " or map " + create.IdMapVer);
                }
                TServerGame game = new TServerGame();
                game.Id = m_State.Games.Count + 1;
                game.IdAvatar = create.IdAvatar;
                game.IdMapVer = create.IdMapVer;
                game.Difficulty = create.Difficulty;
                m_State.Games.Add(game);
                create.IdGame = game.Id;
                return create;
            }
            if (message is TMessageAskExploredMap)
            {
                TMessageAskExploredMap ask = message as TMessageAskExploredMap;
                TServerAvatar avatar = m_State.FindAvatar(user, ask.IdAvatar);
                if (avatar == null)
                {
                    return Error("No avatar " + ask.IdAvatar);
                }
                // Null until the avatar explored the map: the fog of war is then all black.
                avatar.ExploredMaps.TryGetValue(ask.IdCampaignMap, out ask.CompressedExploredMap);
                return ask;
            }
            if (message is TMessageSetExploredMap)
            {
                TMessageSetExploredMap explored = message as TMessageSetExploredMap;
                TServerAvatar avatar = m_State.FindAvatar(user, explored.IdAvatar);
                if (avatar == null)
                {
                    return Error("No avatar " + explored.IdAvatar);
                }
                avatar.ExploredMaps[explored.IdCampaignMap] = explored.CompressedExploredMap;
                return explored;
            }
            if (message is TMessageSetWorldPersistentData)
            {
                TMessageSetWorldPersistentData persistent = message as TMessageSetWorldPersistentData;
                TServerAvatar avatar = m_State.FindAvatar(user, persistent.IdAvatar);
                if (avatar == null)
                {
                    return Error("No avatar " + persistent.IdAvatar);
                }
                avatar.WorldPersistentData[persistent.IdCampaignMap] = persistent.WorldPersistentData;
                return persistent;
            }
            if (message is TMessageAddXPFromKill)
            {
                TMessageAddXPFromKill addXP = message as TMessageAddXPFromKill;
                TServerGame game = FindGame(user, addXP.IdGame);
                if (game == null)
                {
                    return Error("No game " + addXP.IdGame);
                }
                // The avatar keeps the XP of its kills whatever the end of the game.
                game.XPFromKills += addXP.XPFromKillToAdd;
                TServerAvatar avatar = m_State.FindAvatar(user, game.IdAvatar);
                avatar.XP += addXP.XPFromKillToAdd;
                return addXP;
            }
            if (message is TMessageSaveSinglePlayerGameStats)
            {
                return SaveGameStats(message as TMessageSaveSinglePlayerGameStats, user);
            }
            if (message is TMessageAbandonSoloGame)
            {
                TMessageAbandonSoloGame abandon = message as TMessageAbandonSoloGame;
                TServerGame game = FindGame(user, abandon.IdGame);
                if (game == null)
                {
                    return Error("No game " + abandon.IdGame);
                }
                game.IdGameUserState = TGameUserStateConst.ABANDON;
                game.LengthInSeconds = abandon.LengthInSeconds;
                return abandon;
            }
            if (message is TMessageSetFinishedCampaign)
            {
                TServerAvatar avatar = m_State.FindAvatar(user, (message as TMessageSetFinishedCampaign).IdAvatar);
                if (avatar == null)
                {
                    return Error("No avatar " + (message as TMessageSetFinishedCampaign).IdAvatar);
                }
                avatar.IsCampaignFinished = true;
                return message;
            }
            if (message is TMessageGetAvatarStatOnMap)
            {
                // The best time is the longest game the avatar played on the map (survival: the
                // longer alive the better); 0 when it played none there.
                TMessageGetAvatarStatOnMap stat = message as TMessageGetAvatarStatOnMap;
                stat.BestTime = 0;
                foreach (TServerGame game in m_State.Games)
                {
                    if (game.IdAvatar == stat.IdAvatar && game.IdMapVer == stat.IdMapVer && m_State.FindAvatar(user, game.IdAvatar) != null)
                    {
                        stat.BestTime = Math.Max(stat.BestTime, game.LengthInSeconds);
                    }
                }
                return stat;
            }
            return null;
        }

        /// <summary>A game of one of the user's avatars, or null.</summary>
        private TServerGame FindGame(TServerUser user, int idGame)
        {
            TServerGame game = m_State.Games.Find(g => g.Id == idGame);
            return game != null && m_State.FindAvatar(user, game.IdAvatar) != null ? game : null;
        }

        /// <summary>
        /// Ends the game once: its state and length are kept, and a won game's XP goes to the
        /// avatar, whose level follows the project's XP table (the reply tells the old and new level).
        /// </summary>
        private TMessage SaveGameStats(TMessageSaveSinglePlayerGameStats stats, TServerUser user)
        {
            TServerGame game = FindGame(user, stats.IdGame);
            if (game == null || game.IdGameUserState != TGameUserStateConst.PLAYING)
            {
                return Error("No game being played " + stats.IdGame);
            }
            TServerAvatar avatar = m_State.FindAvatar(user, game.IdAvatar);
            game.IdGameUserState = stats.IdGameUserState;
            game.LengthInSeconds = stats.LengthInSeconds;
            game.XP = stats.IdGameUserState == TGameUserStateConst.WINNER ? Math.Max(0, stats.XP) : 0;
            stats.OldLevel = avatar.Level;
            avatar.XP += game.XP;
            int xpInLevel;
            THelperAvatar.RecalculateLevel(avatar.XP, out stats.NewLevel, out xpInLevel, out stats.NeededXPForNextLevel);
            return stats;
        }
    }
}
