// Stands in for the game's server: the users, avatars, diamonds and campaign progress it holds in memory.
using System;
using System.Collections.Generic;

using Common.Generic;
using Message.User;

namespace GameServer
{
    /// <summary>
    /// One avatar of a user, its equipment and characteristics, and the maps it finished, per difficulty.
    /// </summary>
    public class TServerAvatar
    {
        public int Id;
        public string Name;
        public int IdAvatarUnitType;
        public int IdCampaign;
        public DateTime CreationDate;
        public int XP;
        /// <summary>The level of its XP, by the game's own rule (THelperAvatar.RecalculateLevel): 1 at 0 XP.</summary>
        public int Level
        {
            get
            {
                int level, xpInLevel, remainingXP;
                Common.Helper.THelperAvatar.RecalculateLevel(XP, out level, out xpInLevel, out remainingXP);
                return level;
            }
        }
        public Common.Avatar.TEquipment Equipment;
        public Common.Avatar.TCaracteristics Caracteristics;
        public Dictionary<int, bool[]> CompletedMaps = new Dictionary<int, bool[]>();
        /// <summary>Purchases, sales and resets logged for this avatar (TMessageLogAvatarTransactionAsync).</summary>
        public List<Message.Avatar.TMessageLogAvatarTransactionAsync> Transactions = new List<Message.Avatar.TMessageLogAvatarTransactionAsync>();
        /// <summary>Per campaign map: the explored zone (TMessageSetExploredMap) and the world's persistent data.</summary>
        public Dictionary<int, byte[]> ExploredMaps = new Dictionary<int, byte[]>();
        public Dictionary<int, Common.World.TWorldPersistentData> WorldPersistentData = new Dictionary<int, Common.World.TWorldPersistentData>();
        /// <summary>Set by TMessageSetFinishedCampaign.</summary>
        public bool IsCampaignFinished;
    }

    /// <summary>
    /// One user, created on its first TMessageCheckUnity.
    /// </summary>
    public class TServerUser
    {
        public int UserId;
        public string UnityId;
        public string AuthenticationData;
        public string Login;
        public int Diamond;
        public DateTime LastLoginDay;
        public int ConsecutiveDaysCount;
        public TMsgStructUserConfig Config;
        /// <summary>The avatar unit types this user paid for (TMessageSpendUserDiamond); its config can unlock no other.</summary>
        public List<int> PaidAvatarUnitTypes = new List<int>();
        public int IdDefaultAvatar;
        public List<TServerAvatar> Avatars = new List<TServerAvatar>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public List<int> BigBrotherActions = new List<int>();
        /// <summary>Gifts not yet taken (TMessageGetUserGiftList), each with its own IdUserGift (the next is NextUserGiftId).</summary>
        public List<TMsgStructGift> Gifts = new List<TMsgStructGift>();
        public int NextUserGiftId = 1;
        /// <summary>Achievement progress sent by the client (TMessageSendAchievementValueAsync); the daily ones by Year * 1000 + Day.</summary>
        public List<Common.Avatar.TUserAchievement> Achievements = new List<Common.Avatar.TUserAchievement>();
        public Dictionary<int, List<Common.Avatar.TUserAchievement>> AchievementsDaily = new Dictionary<int, List<Common.Avatar.TUserAchievement>>();
    }

    /// <summary>
    /// One solo game (TMessageCreateSoloGame) and its end (TMessageSaveSinglePlayerGameStats or
    /// TMessageAbandonSoloGame); IdGameUserState is TGameUserStateConst (1 while playing).
    /// </summary>
    public class TServerGame
    {
        public int Id;
        public int IdAvatar;
        public int IdMapVer;
        public int Difficulty;
        public int IdGameUserState = 1;
        public double LengthInSeconds;
        public int XP;
        public int XPFromKills;
    }

    /// <summary>
    /// All users, by id and by device id. Ids start above the anonymous user (23).
    /// </summary>
    public class TServerState
    {
        private Dictionary<int, TServerUser> m_UserById = new Dictionary<int, TServerUser>();
        private Dictionary<string, TServerUser> m_UserByUnityId = new Dictionary<string, TServerUser>();
        private int m_NextUserId = 1000;
        private int m_NextAvatarId = 1;
        private int m_NextTrackingId = 1;

        public object Lock = new object();

        public int NewTrackingId()
        {
            return m_NextTrackingId++;
        }

        /// <summary>
        /// The user of a packet: null unless its id and authentication data match.
        /// </summary>
        public TServerUser Authenticate(Common.Server.TMsgStructUserAuth userAuth)
        {
            TServerUser user;
            if (userAuth != null && m_UserById.TryGetValue(userAuth.UserId, out user) && user.AuthenticationData == userAuth.AuthenticateData)
            {
                return user;
            }
            return null;
        }

        public TServerUser FindByUnityId(string unityId)
        {
            TServerUser user;
            m_UserByUnityId.TryGetValue(unityId, out user);
            return user;
        }

        public TServerUser CreateUser(string unityId, int diamond)
        {
            TServerUser user = new TServerUser();
            user.UserId = m_NextUserId++;
            user.UnityId = unityId;
            user.AuthenticationData = Guid.NewGuid().ToString("N");
            user.Login = "Player" + user.UserId;
            user.Diamond = diamond;
            m_UserById[user.UserId] = user;
            m_UserByUnityId[unityId] = user;
            // The user's own avatar, outside any campaign (TMessageGetDefaultAvatar).
            user.IdDefaultAvatar = CreateAvatar(user, 0, user.Login, 0).Id;
            return user;
        }

        public TServerAvatar CreateAvatar(TServerUser user, int idAvatarUnitType, string name, int idCampaign)
        {
            TServerAvatar avatar = new TServerAvatar();
            avatar.Id = m_NextAvatarId++;
            avatar.Name = name;
            avatar.IdAvatarUnitType = idAvatarUnitType;
            avatar.IdCampaign = idCampaign;
            avatar.CreationDate = DateTime.UtcNow;
            user.Avatars.Add(avatar);
            return avatar;
        }

        public TServerAvatar FindAvatar(TServerUser user, int idAvatar)
        {
            return user == null ? null : user.Avatars.Find(a => a.Id == idAvatar);
        }

        /// <summary>The solo games, in creation order (ids from 1).</summary>
        public List<TServerGame> Games = new List<TServerGame>();

        /// <summary>Every user, in no order.</summary>
        public ICollection<TServerUser> Users
        {
            get { return m_UserById.Values; }
        }
    }
}
