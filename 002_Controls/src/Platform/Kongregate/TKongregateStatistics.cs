/*
 * Turns local player progress into named integer statistics and hands each to FireValue, which
 * logs it and posts a submit-statistic message asynchronously through the storage singleton.
 * FireAvatarLevel keys the avatar's level by its unit type id. FireNbAchievements counts completed
 * achievements using the achievement engine together with the user's achievement data.
 */
namespace Platform.Kongregate
{
    using Common.Generic;
    using Loader;
    using Message.Ressource;
    using Message.User;
    using Player;
    using System;

    public class TKongregateStatistics : TSuper
    {
        private TKongregateStatistics()
        {
        }

        public static void FireAvatarLevel(Player.Avatar.TAvatarContainer avatarContainer)
        {
            // Only unit type ids 3, 4, 5, 7, 8 and 9 get a key; any other id keeps this initial
            // value, and FireValue is still called with it.
            string key = string.Empty;
            switch (avatarContainer.GetAvatarStaticInfo().IdAvatarUnitType)
            {
                case 3:
                    key = "Warrior Level";
                    break;

                case 4:
                    key = "Archer Level";
                    break;

                case 5:
                    key = "Sorcerer Level";
                    break;

                case 7:
                    key = "Assassin Level";
                    break;

                case 8:
                    key = "Barbarian Level";
                    break;

                case 9:
                    key = "Necromancer Level";
                    break;
            }
            FireValue(key, avatarContainer.Level);
        }

        public static void FireNbAchievements()
        {
            Common.Avatar.TAchievementEngine achievementEngine = (Common.Avatar.TAchievementEngine) TStorageSingleton.GetSingleton().AchievementEngine;
            int num = 0;
            // An achievement counts when IsCompleted holds for the done value stored for its id;
            // the two out values are ignored.
            foreach (Common.Avatar.TAchievement achievement in achievementEngine.AchievementList)
            {
                Common.Avatar.TUserAchievement orCreateUserAchievementById = TStorageSingleton.GetSingleton().AchievementUserData.GetOrCreateUserAchievementById(achievement.Id);
                double num2;
                int num3;
                if (achievement.IsCompleted(orCreateUserAchievementById.Done, out num2, out num3))
                {
                    num++;
                }
            }
            // A count of zero is not sent, so with no completed achievement nothing is submitted.
            if (num > 0)
            {
                FireValue("Achievements", num);
            }
        }

        public static void FireValue(string key, int value)
        {
            // The log text is built inside a lambda, so the string is formed only if the logger
            // invokes it.
            TLoaderSingleton.GetSingleton().Logger.Log(-1, new Func<string>(() => "Fire Statistic " + key + " " + value));
            TMessageKongregateSubmitStatistic message = new TMessageKongregateSubmitStatistic
            {
                Value = value,
                Key = key
            };
            TStorageSingleton.GetSingleton().FireMessageAsync((Common.Protocol.TMessage) message);
        }
    }
}
