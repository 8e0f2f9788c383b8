// Stands in for the game's server: the dealer, casino, lottery, gifts, achievements, rankings and the purchases.
using System;
using System.Collections.Generic;

using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Message.Action;
using Message.Avatar;
using Message.User;

namespace GameServer
{
    public partial class TGameServer
    {
        /// <summary>
        /// Messages of the menu's shops and boards; null for any other message.
        /// </summary>
        private TMessage AnswerShop(TMessage message, TServerUser user)
        {
            if (message is TMessageGetCasino)
            {
                (message as TMessageGetCasino).LineList = m_Data.Lists.CasinoLines;
                return message;
            }
            if (message is TMessagePlayCasino)
            {
                return PlayCasino(message as TMessagePlayCasino, user);
            }
            if (message is TMessageCancelUserGift)
            {
                int idUserGift = (message as TMessageCancelUserGift).UserGiftId;
                if (user.Gifts.RemoveAll(g => g.IdUserGift == idUserGift) == 0)
                {
                    return Error("No gift " + idUserGift);
                }
                return message;
            }
            if (message is TMessageSendAchievementValueAsync)
            {
                return AchievementValue(message as TMessageSendAchievementValueAsync, user);
            }
            if (message is TMessageGetStatisticsList)
            {
                (message as TMessageGetStatisticsList).List = m_Data.Lists.Statistics;
                return message;
            }
            if (message is TMessageGetStatistics)
            {
                return Statistics(message as TMessageGetStatistics, user);
            }
            if (message is TMessageSetUserName)
            {
                user.Login = (message as TMessageSetUserName).Name;
                return message;
            }
            if (message is TMessageExecuteServerAction)
            {
                return ExecuteServerAction(message as TMessageExecuteServerAction, user);
            }
            if (message is TMessageAddProduct)
            {
                // The store (stubs/Billing) never reports a paid purchase, so no product is ever credited.
                return Error("Product " + (message as TMessageAddProduct).IdProduct + " was not paid");
            }
            return null;
        }

        /// <summary>
        /// The user's gifts not yet taken (TMessageGetUserGiftList).
        /// </summary>
        private TList<TMsgStructGift> UserGiftList(TServerUser user)
        {
            TList<TMsgStructGift> gifts = new TList<TMsgStructGift>();
            gifts.AddRange(user.Gifts);
            return gifts;
        }

        /// <summary>
        /// A daily gift the user takes into an avatar's equipment later (gold or an artifact);
        /// false for a diamond gift, which the caller credits at once.
        /// </summary>
        private bool AddUserGift_IFP(TServerUser user, TMsgStructUserGift dailyGift)
        {
            TMsgStructGift gift = new TMsgStructGift();
            if (dailyGift is TMsgStructUserGiftGold)
            {
                gift.IdArtifact = TArtifactConst.GOLD;
                gift.Quantity = (dailyGift as TMsgStructUserGiftGold).Amount;
            }
            else if (dailyGift is TMsgStructUserGiftArtifact)
            {
                gift.IdArtifact = (dailyGift as TMsgStructUserGiftArtifact).Artifact;
                gift.Quantity = 1;
            }
            else
            {
                return false;
            }
            gift.IdUserGift = user.NextUserGiftId++;
            user.Gifts.Add(gift);
            return true;
        }

        /// <summary>
        /// The user's progress (TMessageGetUserAchievement): all of it, and the daily one of that day.
        /// </summary>
        private void UserAchievementLists(TServerUser user, int year, int day, out TList<TUserAchievement> list, out TList<TUserAchievement> listDaily)
        {
            list = new TList<TUserAchievement>();
            list.AddRange(user.Achievements);
            listDaily = new TList<TUserAchievement>();
            List<TUserAchievement> daily;
            if (user.AchievementsDaily.TryGetValue(year * 1000 + day, out daily))
            {
                listDaily.AddRange(daily);
            }
        }

        /// <summary>
        /// Three reels drawn among the casino's lines: three alike pay the line's TripletWin times
        /// the stake, two alike its PairWin, else nothing. The stake is taken from the avatar's gold
        /// or the user's diamonds, the win added there; the reply carries the avatar's new equipment.
        /// </summary>
        private TMessage PlayCasino(TMessagePlayCasino play, TServerUser user)
        {
            TServerAvatar avatar = m_State.FindAvatar(user, play.IdAvatar);
            if (avatar == null || avatar.Equipment == null || play.Amount <= 0)
            {
                return Error("No avatar " + play.IdAvatar + " or no stake");
            }
            if (play.IsDiamond ? user.Diamond < play.Amount : avatar.Equipment.Gold < play.Amount)
            {
                return Error("Not enough " + (play.IsDiamond ? "diamonds" : "gold") + " for " + play.Amount);
            }
            TList<TMsgStructCasinoLine> lines = m_Data.Lists.CasinoLines;
            TMsgStructCasinoLine x = lines[m_Random.Next(lines.Count)];
            TMsgStructCasinoLine y = lines[m_Random.Next(lines.Count)];
            TMsgStructCasinoLine z = lines[m_Random.Next(lines.Count)];
            play.IdX = x.Id;
            play.IdY = y.Id;
            play.IdZ = z.Id;
            if (x == y && y == z)
            {
                play.WinRatio = x.TripletWin;
            }
            else if (x == y || x == z)
            {
                play.WinRatio = x.PairWin;
            }
            else if (y == z)
            {
                play.WinRatio = y.PairWin;
            }
            else
            {
                play.WinRatio = 0;
            }
            int balance = play.WinRatio * play.Amount - play.Amount;
            if (play.IsDiamond)
            {
                user.Diamond += balance;
            }
            else
            {
                avatar.Equipment = TODX.GetSingleton().Clone(avatar.Equipment);
                avatar.Equipment.Gold += balance;
            }
            play.Equipment = avatar.Equipment;
            return play;
        }

        /// <summary>
        /// A purchase of Lists.json's ServerActions (by its index, the order of the config's list):
        /// gold for an avatar, paid with the user's diamonds, or else with the avatar's gold.
        /// </summary>
        private TMessage ExecuteServerAction(TMessageExecuteServerAction execute, TServerUser user)
        {
            TList<TServerAction> actions = m_Data.Lists.ServerActions;
            TServerAction action = execute.ServerActionId >= 0 && execute.ServerActionId < actions.Count ? actions[execute.ServerActionId] : null;
            TServerActionActionAddGoldToAvatar addGold = action == null ? null : action.ServerAction as TServerActionActionAddGoldToAvatar;
            TServerAvatar avatar = m_State.FindAvatar(user, execute.AvatarIdOrZero);
            if (addGold == null || avatar == null || avatar.Equipment == null)
            {
                return Error("No server action " + execute.ServerActionId + " for avatar " + execute.AvatarIdOrZero);
            }
            if (action.PriceDiamond > 0 ? user.Diamond < action.PriceDiamond : avatar.Equipment.Gold < action.PriceGold)
            {
                return Error("Server action " + execute.ServerActionId + " is not paid");
            }
            if (action.PriceDiamond > 0)
            {
                user.Diamond -= action.PriceDiamond;
            }
            avatar.Equipment = TODX.GetSingleton().Clone(avatar.Equipment);
            avatar.Equipment.Gold += addGold.Amount - (action.PriceDiamond > 0 ? 0 : action.PriceGold);
            execute.EquipmentOrNull = avatar.Equipment;
            return execute;
        }

        /// <summary>
        /// Progress on one achievement: the value is added (or kept if larger, for a best-so-far
        /// one); an achievement completed for the first time credits its diamonds.
        /// </summary>
        private TMessage AchievementValue(TMessageSendAchievementValueAsync value, TServerUser user)
        {
            TMsgStructAchievementSimple achievement;
            List<TUserAchievement> progressList;
            if (value.DailyIndiceOrMinusOne < 0)
            {
                achievement = m_Data.Lists.Achievements.Find(a => a.Id == value.IdAchievement);
                progressList = user.Achievements;
            }
            else
            {
                achievement = m_Data.Lists.DailyAchievements.Find(a => a.Id == value.IdAchievement);
                if (!user.AchievementsDaily.TryGetValue(value.Year * 1000 + value.Day, out progressList))
                {
                    progressList = user.AchievementsDaily[value.Year * 1000 + value.Day] = new List<TUserAchievement>();
                }
            }
            if (achievement == null)
            {
                return Error("No achievement " + value.IdAchievement);
            }
            TUserAchievement progress = progressList.Find(p => p.IdAchievement == value.IdAchievement);
            if (progress == null)
            {
                progress = new TUserAchievement();
                progress.IdAchievement = value.IdAchievement;
                progressList.Add(progress);
            }
            progress.Done = value.IsMax ? Math.Max(progress.Done, value.Value) : progress.Done + value.Value;
            double proportionDone;
            int toDo;
            if (!progress.IsCompleted && achievement.Achievement.IsCompleted(progress.Done, out proportionDone, out toDo))
            {
                progress.IsCompleted = true;
                user.Diamond += achievement.Diamond;
            }
            return value;
        }

        /// <summary>
        /// A page of the users ranked by the statistic their client submitted under its name
        /// (highest first). Only the last value of each user is kept, so every period ranks the same.
        /// With CloseToUser the page is the one holding the asking user.
        /// </summary>
        private TMessage Statistics(TMessageGetStatistics statistics, TServerUser user)
        {
            TMsgStructStatistics statistic = m_Data.Lists.Statistics.Find(s => s.Id == statistics.IdStatistics);
            if (statistic == null || statistics.PageSize <= 0)
            {
                return Error("No statistic " + statistics.IdStatistics);
            }
            List<TServerUser> ranked = new List<TServerUser>();
            foreach (TServerUser other in m_State.Users)
            {
                if (other.Statistics.ContainsKey(statistic.Name))
                {
                    ranked.Add(other);
                }
            }
            ranked.Sort((a, b) => a.Statistics[statistic.Name] != b.Statistics[statistic.Name] ? b.Statistics[statistic.Name].CompareTo(a.Statistics[statistic.Name]) : a.UserId.CompareTo(b.UserId));
            statistics.Total = ranked.Count;
            statistics.Rank = ranked.IndexOf(user) + 1;
            if (statistics.CloseToUser && statistics.Rank > 0)
            {
                statistics.PageIndex = (statistics.Rank - 1) / statistics.PageSize;
            }
            statistics.List = new TList<TMsgStructUserStatistics>();
            for (int i = statistics.PageIndex * statistics.PageSize; i >= 0 && i < ranked.Count && i < (statistics.PageIndex + 1) * statistics.PageSize; i++)
            {
                TMsgStructUserStatistics line = new TMsgStructUserStatistics();
                line.UserId = ranked[i].UserId;
                line.UserName = ranked[i].Login;
                line.Rank = i + 1;
                line.Value = ranked[i].Statistics[statistic.Name];
                statistics.List.Add(line);
            }
            return statistics;
        }
    }
}
