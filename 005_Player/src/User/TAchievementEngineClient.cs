using Common.Avatar;
using Common.Generic;
using Message.User;
using Message.Ressource;

namespace Player.User
{
    /// <summary>
    /// On souhaite initialiser le moteur avec les listes Achievements et AchievementDaily puis gérer la partie Server du Engine avec les listes Id 
    /// parce que inutile d'envoyer 100 fois dans le message la liste simple à jour
    /// </summary>
    public class TAchievementEngineClient : TAchievementEngine
    {
        TList<TMsgStructAchievement> m_MsgStructAchievementList;
        TList<TMsgStructAchievementSimple> m_MsgStructAchievementDailyList;
        public TList<TMsgStructAchievement> MsgStructAchievementList
        {
            get
            {
                return m_MsgStructAchievementList;
            }
        }
        public TList<TMsgStructAchievementSimple> MsgStructAchievementDailyList
        {
            get
            {
                return m_MsgStructAchievementDailyList;
            }
        }
        public void Init(TList<TMsgStructAchievement> list, TList<TMsgStructAchievementSimple> listDaily)
        {
            m_MsgStructAchievementList = new TList<TMsgStructAchievement>();
            TList<TAchievement> achievements = new TList<TAchievement>();
            // Achievements not in production are kept out of both the engine and the exposed list.
            foreach (TMsgStructAchievement achievement in list)
            {
                // Beta : on peut filtrer les achievements à non prendre en compte dans le moteur
                if (achievement.IsInProd)
                {
                    // TMsgStructAchievementSimple ne contient pas l'id de l'achievement.
                    // Il faut le setter dans la propriété Achievement comme attendu par le moteur, c'est fait ici :
                    achievement.Achievement.Id = achievement.Id;
                    achievement.Achievement.Diamond = achievement.Diamond;
                    achievements.Add(achievement.Achievement);
                    m_MsgStructAchievementList.Add(achievement);
                }
            }
            // Idem pour le daily
            m_MsgStructAchievementDailyList = new TList<TMsgStructAchievementSimple>();
            TList<TAchievement> dailyAchievements = new TList<TAchievement>();
            foreach (TMsgStructAchievementSimple achievement in listDaily)
            {
                // Daily achievements have no production filter; all of them are kept.
                achievement.Achievement.Id = achievement.Id;
                achievement.Achievement.Diamond = achievement.Diamond;
                dailyAchievements.Add(achievement.Achievement);
                m_MsgStructAchievementDailyList.Add(achievement);
            }
            InitAchievements(achievements, dailyAchievements);
        }
        // TAchievementUserData est piloté par le TAchievementClientEngine
        // Dans ce cas on en profite pour mettre à jour le diamond du user        
        public override void OnDiamondWon(TAchievementUserData achievementUserData, int quantity)
        {            
            base.OnDiamondWon(achievementUserData, quantity);
            // After the engine credits diamonds, the displayed count is fetched again from the
            // server.
            TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
        }
    }
}
