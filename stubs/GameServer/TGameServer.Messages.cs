// Stands in for the game's server: the reply to each message, computed from the state and the data files.
using System;

using Common.Avatar;
using Common.Generic;
using Common.Helper;
using Common.ODX;
using Common.Protocol;
using Message.Action;
using Message.Animation;
using Message.Avatar;
using Message.Base;
using Message.Config;
using Message.FX;
using Message.I18N;
using Message.Image;
using Message.Map;
using Message.Product;
using Message.Ressource;
using Message.Unit;
using Message.User;

namespace GameServer
{
    public partial class TGameServer
    {
        private Random m_Random = new Random();

        /// <summary>Whether the users are developers (TMsgStructUserDetail.IsDev: the client's debug panel and cheat codes).</summary>
        public bool IsDevUser;

        /// <summary>The content served, read from Data/ (a test may change it before the client comes).</summary>
        public TServerData Data
        {
            get { return m_Data; }
        }

        /// <summary>The users, avatars and diamonds the server holds.</summary>
        public TServerState State
        {
            get { return m_State; }
        }

        /// <summary>
        /// The reply is the request message itself, filled with the fields the client reads, or a
        /// TMessageError. TMessageCheckUnity sets the user for the rest of the packet.
        /// </summary>
        private TMessage Answer(TMessage message, ref TServerUser user)
        {
            m_Logger.Log(2, () => "Received " + message.GetType().Name);
            if (message is TMessageFreeData)
            {
                TMessageFreeData freeData = message as TMessageFreeData;
                freeData.VersionKey = Message.RegisterMessage.VersionKey;
                freeData.URL = m_BaseUrl;
                return freeData;
            }
            if (message is TMessageGetVersion)
            {
                (message as TMessageGetVersion).MinimalClientVersion = m_Data.Lists.MinimalClientVersion;
                return message;
            }
            if (message is TMessageGetLangageList)
            {
                (message as TMessageGetLangageList).List = m_Data.Lists.Languages;
                return message;
            }
            if (message is TMessageGetUnitTemplateList)
            {
                (message as TMessageGetUnitTemplateList).ListUnitTemplate = m_Data.Lists.UnitTemplates;
                return message;
            }
            if (message is TMessageGetScenarioTypeList)
            {
                (message as TMessageGetScenarioTypeList).ScenarioTypeList = m_Data.Lists.ScenarioTypes;
                return message;
            }
            if (message is TMessageGetArtifactTypeList)
            {
                (message as TMessageGetArtifactTypeList).List = m_Data.Lists.ArtifactTypes;
                return message;
            }
            if (message is TMessageGetProductList)
            {
                (message as TMessageGetProductList).ProductList = m_Data.Lists.Products;
                return message;
            }
            if (message is TMessageGetResourceList)
            {
                (message as TMessageGetResourceList).ResourceList = m_Data.Lists.Resources;
                return message;
            }
            if (message is TMessageGetAvatarUnitTypeList)
            {
                (message as TMessageGetAvatarUnitTypeList).List = m_Data.AvatarUnitTypes;
                return message;
            }
            if (message is TMessageGetTrackingId)
            {
                (message as TMessageGetTrackingId).Id = m_State.NewTrackingId();
                return message;
            }
            if (message is TMessageGetCampaignAchievement)
            {
                TMessageGetCampaignAchievement achievement = message as TMessageGetCampaignAchievement;
                achievement.AchievementList = m_Data.Lists.Achievements;
                // The daily achievements are those of the request's day.
                achievement.AchievementDailyList = new TList<TMsgStructAchievementSimple>();
                foreach (TMsgStructAchievementSimple daily in m_Data.Lists.DailyAchievements)
                {
                    TMsgStructAchievementSimple item = TODX.GetSingleton().Clone(daily);
                    item.Achievement.Year = achievement.Year;
                    item.Achievement.Day = achievement.Day;
                    achievement.AchievementDailyList.Add(item);
                }
                return achievement;
            }
            if (message is TMessageGetConfig)
            {
                TMessageGetConfig config = message as TMessageGetConfig;
                config.Const = m_Data.Const;
                config.ServerActionList = m_Data.Lists.ServerActions;
                config.ArtifactIdList = THelperIntList.GetIntListAsBinary(m_Data.Lists.ArtifactIdList);
                config.I18NHash = I18NHash();
                return config;
            }
            if (message is TMessageCheckUnity)
            {
                return CheckUnity(message as TMessageCheckUnity, ref user);
            }
            if (message is TMessageKongregateSubmitStatistic)
            {
                TMessageKongregateSubmitStatistic statistic = message as TMessageKongregateSubmitStatistic;
                if (user != null)
                {
                    user.Statistics[statistic.Key] = statistic.Value;
                }
                return statistic;
            }
            if (message is TMessageCreateI18NEntry_IFNAsync)
            {
                AddI18NEntry_IFN((message as TMessageCreateI18NEntry_IFNAsync).Entry);
                return message;
            }
            if (message is TMessageAssignI18NToCampaignAsync)
            {
                TMessageAssignI18NToCampaignAsync assign = message as TMessageAssignI18NToCampaignAsync;
                TMsgI18NDicoItem item = m_Data.Texts.List.Find(i => i.Id == assign.IdI18N);
                if (item == null)
                {
                    return Error("No I18N entry " + assign.IdI18N);
                }
                item.CampaignMask |= assign.IdCampaign;
                return assign;
            }
            if (message is TMessageUpdateTrackingAsync || message is TMessageAssertAsync)
            {
                m_Logger.Log(1, () => "Client report: " + TODX.GetSingleton().SerializeObjectToString(message, new TODXEncoderAsStringOneLine()));
                return message;
            }
            TMessage resource = AnswerResource(message);
            if (resource != null)
            {
                return resource;
            }
            if (user == null)
            {
                return Error(message.GetType().Name + " needs a logged user");
            }
            return AnswerUser(message, user);
        }

        /// <summary>
        /// Login by device id: the user is created on its first call. A new day of play gives the
        /// next daily gift (diamond gifts are credited here).
        /// </summary>
        private TMessage CheckUnity(TMessageCheckUnity checkUnity, ref TServerUser user)
        {
            DateTime today = DateTime.UtcNow.AddMinutes(checkUnity.UtcOffset).Date;
            user = m_State.FindByUnityId(checkUnity.UnityId);
            bool isFirstLogin = user == null;
            checkUnity.GiftIndiceOrMinusOne = -1;
            if (isFirstLogin)
            {
                user = m_State.CreateUser(checkUnity.UnityId, m_Data.Lists.StartDiamond);
                user.ConsecutiveDaysCount = 1;
            }
            else if (user.LastLoginDay != today)
            {
                user.ConsecutiveDaysCount = user.LastLoginDay == today.AddDays(-1) ? user.ConsecutiveDaysCount + 1 : 1;
                TList<TMsgStructUserGift> gifts = m_Data.Const.Campaign2.DailyGifts;
                if (gifts != null && gifts.Count > 0)
                {
                    checkUnity.GiftIndiceOrMinusOne = (user.ConsecutiveDaysCount - 1) % gifts.Count;
                    TMsgStructUserGiftDiamond diamondGift = gifts[checkUnity.GiftIndiceOrMinusOne] as TMsgStructUserGiftDiamond;
                    // A gold or artifact gift waits in the user's gift list; a diamond gift is credited at once.
                    if (!AddUserGift_IFP(user, gifts[checkUnity.GiftIndiceOrMinusOne]) && diamondGift != null)
                    {
                        user.Diamond += diamondGift.Amount;
                    }
                }
            }
            user.LastLoginDay = today;
            checkUnity.ConsecutiveDaysCount = user.ConsecutiveDaysCount;

            TMsgStructUserDetail detail = new TMsgStructUserDetail();
            detail.Login = user.Login;
            detail.UserId = user.UserId;
            detail.AuthenticationData = user.AuthenticationData;
            detail.GroupList = new TList<TMsgStructUserGroupMembership>();
            detail.FireMessageInterval = m_Data.Lists.FireMessageInterval;
            detail.MsgStructUserConfigOrNull = user.Config;
            detail.LockedCampaignMapList = m_Data.Campaign.LockedMaps;
            detail.IsFirstLogin = isFirstLogin;
            detail.IsDev = IsDevUser;
            checkUnity.MsgStructUserDetail = detail;
            return checkUnity;
        }

        /// <summary>
        /// Assets looked up by id in Data/Assets.json and Data/UnitTypes.json; null when the message is not one of them.
        /// </summary>
        private TMessage AnswerResource(TMessage message)
        {
            if (message is TMessageGetImageDetail)
            {
                TMessageGetImageDetail detail = message as TMessageGetImageDetail;
                TMessageGetImageDetail known = m_Data.Assets.ImageDetails.Find(i => i.ImageVerId == detail.ImageVerId);
                if (known != null)
                {
                    return known;
                }
                // Any other image is the placeholder, whole.
                detail.ImageId = detail.ImageVerId;
                detail.ImageVersion = 1;
                detail.Name = "Placeholder " + detail.ImageVerId;
                detail.KeyWords = "";
                detail.SizeX = detail.RectWidth = m_Data.PlaceholderWidth;
                detail.SizeY = detail.RectHeight = m_Data.PlaceholderHeight;
                detail.A = 255;
                return detail;
            }
            if (message is TMessageGetAnimation)
            {
                int id = (message as TMessageGetAnimation).IdAnimationVer;
                return (TMessage)m_Data.Assets.Animations.Find(a => a.IdAnimationVer == id) ?? Error("No animation " + id);
            }
            if (message is TMessageGetFX)
            {
                int id = (message as TMessageGetFX).IdFXVer;
                return (TMessage)m_Data.Assets.FXList.Find(f => f.IdFXVer == id) ?? Error("No FX " + id);
            }
            if (message is TMessageGetArtifact)
            {
                int id = (message as TMessageGetArtifact).Id;
                return (TMessage)m_Data.Assets.Artifacts.Find(a => a.Id == id) ?? Error("No artifact " + id);
            }
            if (message is TMessageGetUnitType)
            {
                int id = (message as TMessageGetUnitType).IdUnitTypeVer;
                return (TMessage)m_Data.UnitTypes.Find(u => u.IdUnitTypeVer == id) ?? Error("No unit type " + id);
            }
            if (message is TMessageGetMap)
            {
                int id = (message as TMessageGetMap).IdMapVer;
                TServerMap map = m_Data.Assets.Maps.Find(m => m.Map.IdMapVer == id);
                return map != null ? map.Map : Error("No map " + id);
            }
            return null;
        }

        /// <summary>
        /// Messages about the logged user, its diamonds, avatars and campaign.
        /// </summary>
        private TMessage AnswerUser(TMessage message, TServerUser user)
        {
            if (message is TMessageGetUserDiamond)
            {
                TMessageGetUserDiamond diamond = message as TMessageGetUserDiamond;
                diamond.UserId = user.UserId;
                diamond.Diamond = user.Diamond;
                return diamond;
            }
            if (message is TMessageSpendUserDiamond)
            {
                TMessageSpendUserDiamond spend = message as TMessageSpendUserDiamond;
                if (spend.Diamond < 0 || spend.Diamond > user.Diamond)
                {
                    return Error("Not enough diamonds");
                }
                if (spend.TargetProductType == TTargetProductTypeConst.AVATAR)
                {
                    TAvatarStaticInfo avatarStaticInfo = m_Data.GetAvatarStaticInfo(spend.TargetProductIndex);
                    if (avatarStaticInfo == null || spend.Diamond < avatarStaticInfo.Price)
                    {
                        return Error("No avatar unit type " + spend.TargetProductIndex + " for " + spend.Diamond + " diamonds");
                    }
                    user.PaidAvatarUnitTypes.Add(spend.TargetProductIndex);
                }
                TMessage slotError = BuyAvatarSlot_IFN(spend, user);
                if (slotError != null)
                {
                    return slotError;
                }
                user.Diamond -= spend.Diamond;
                return spend;
            }
            if (message is TMessageSaveUserConfig)
            {
                user.Config = (message as TMessageSaveUserConfig).MsgStructUserConfig;
                if (user.Config.UnlockedAvatarList != null)
                {
                    // An avatar is unlocked only once its diamonds are spent.
                    user.Config.UnlockedAvatarList.RemoveAll(id => !user.PaidAvatarUnitTypes.Contains(id));
                }
                return message;
            }
            if (message is TMessageGetDefaultAvatar)
            {
                TMessageGetDefaultAvatar defaultAvatar = message as TMessageGetDefaultAvatar;
                TServerAvatar avatar = m_State.FindAvatar(user, user.IdDefaultAvatar);
                defaultAvatar.IdAvatar = avatar == null ? 0 : avatar.Id;
                defaultAvatar.Level = avatar == null ? 0 : avatar.Level;
                return defaultAvatar;
            }
            if (message is TMessageGetCredit)
            {
                (message as TMessageGetCredit).IdUser = user.UserId;
                return message;
            }
            if (message is TMessageGetUserAchievement)
            {
                TMessageGetUserAchievement achievement = message as TMessageGetUserAchievement;
                UserAchievementLists(user, achievement.Year, achievement.Day, out achievement.List, out achievement.ListDaily);
                return achievement;
            }
            if (message is TMessageBigBrother)
            {
                user.BigBrotherActions.Add((message as TMessageBigBrother).IdBigBrotherAction);
                return message;
            }
            if (message is TMessageGetUserGiftList)
            {
                (message as TMessageGetUserGiftList).GiftList = UserGiftList(user);
                return message;
            }
            if (message is TMessageGetDealerPriceList)
            {
                TMessageGetDealerPriceList priceList = message as TMessageGetDealerPriceList;
                TServerDealer dealer = m_Data.Lists.Dealers.Find(d => d.IdDealer == priceList.IdDealer);
                priceList.PriceList = dealer == null ? new TList<TMsgStructArtifactPrice>() : dealer.PriceList;
                priceList.RandomList = dealer == null ? new TList<TMsgStructDealerRandom>() : dealer.RandomList;
                priceList.RandomNumberValidityInSeconds = dealer == null ? 0 : dealer.RandomNumberValidityInSeconds;
                priceList.RandomNumber = m_Random.Next(1, int.MaxValue);
                return priceList;
            }
            if (message is TMessageGetCampaignImages)
            {
                (message as TMessageGetCampaignImages).ImageIdVerList = THelperIntList.ConvertToString(m_Data.Lists.CampaignImages);
                return message;
            }
            if (message is TMessageGetAvatarList)
            {
                TMessageGetAvatarList avatarList = message as TMessageGetAvatarList;
                avatarList.UserId = user.UserId;
                avatarList.AvatarList = new TList<TMsgStructAvatar>();
                foreach (TServerAvatar avatar in user.Avatars)
                {
                    if (avatar.IdCampaign == avatarList.IdCampaign)
                    {
                        avatarList.AvatarList.Add(MsgStructAvatar(user, avatar));
                    }
                }
                return avatarList;
            }
            if (message is TMessageCreateAvatar)
            {
                TMessageCreateAvatar create = message as TMessageCreateAvatar;
                if (m_Data.GetAvatarStaticInfo(create.IdAvatarUnitType) == null)
                {
                    return Error("No avatar unit type " + create.IdAvatarUnitType);
                }
                TServerAvatar avatar = m_State.CreateAvatar(user, create.IdAvatarUnitType, create.Name, create.IdCampaign);
                avatar.Equipment = TODX.GetSingleton().Clone(m_Data.Lists.StartEquipment);
                avatar.Caracteristics = new TCaracteristics();
                create.MsgStructAvatar = MsgStructAvatar(user, avatar);
                return create;
            }
            if (message is TMessageDeleteAvatar)
            {
                TServerAvatar avatar = m_State.FindAvatar(user, (message as TMessageDeleteAvatar).IdAvatar);
                if (avatar == null || avatar.Id == user.IdDefaultAvatar)
                {
                    return Error("No avatar " + (message as TMessageDeleteAvatar).IdAvatar);
                }
                user.Avatars.Remove(avatar);
                return message;
            }
            if (message is TMessageGetAvatarEquipment)
            {
                TMessageGetAvatarEquipment equipment = message as TMessageGetAvatarEquipment;
                TServerAvatar avatar = m_State.FindAvatar(user, equipment.IdAvatar);
                if (avatar == null)
                {
                    return Error("No avatar " + equipment.IdAvatar);
                }
                equipment.Avatar = MsgStructAvatar(user, avatar);
                equipment.Equipment = avatar.Equipment;
                equipment.Caracteristics = avatar.Caracteristics;
                return equipment;
            }
            if (message is TMessageGetAvatarCampaign)
            {
                return AvatarCampaign(message as TMessageGetAvatarCampaign, user);
            }
            if (message is TMessageSetFinishedMap)
            {
                TMessageSetFinishedMap finished = message as TMessageSetFinishedMap;
                TServerAvatar avatar = m_State.FindAvatar(user, finished.IdAvatar);
                if (avatar == null)
                {
                    return Error("No avatar " + finished.IdAvatar);
                }
                bool[] isFinished = { finished.CompletedEasy, finished.CompletedNormal, finished.CompletedHard };
                for (int difficulty = 0; difficulty < 3; difficulty++)
                {
                    // A difficulty done for the first time by an avatar of this type wins 1, 2 or 3 diamonds, as TStartMapDialog shows.
                    if (isFinished[difficulty] && !IsMapCompletedByType(user, avatar.IdAvatarUnitType, finished.IdCampaignMap, difficulty, null))
                    {
                        user.Diamond += difficulty + 1;
                    }
                }
                bool[] completed;
                if (!avatar.CompletedMaps.TryGetValue(finished.IdCampaignMap, out completed))
                {
                    completed = avatar.CompletedMaps[finished.IdCampaignMap] = new bool[3];
                }
                completed[0] |= finished.CompletedEasy;
                completed[1] |= finished.CompletedNormal;
                completed[2] |= finished.CompletedHard;
                return finished;
            }
            TMessage answer = AnswerAvatar(message, user) ?? AnswerShop(message, user) ?? AnswerGame(message, user);
            return answer ?? Error("Message " + message.GetType().Name + " is not served");
        }

        private TMsgStructAvatar MsgStructAvatar(TServerUser user, TServerAvatar avatar)
        {
            TMsgStructAvatar msgStructAvatar = new TMsgStructAvatar();
            msgStructAvatar.Id = avatar.Id;
            msgStructAvatar.Name = avatar.Name;
            msgStructAvatar.CreationDate = avatar.CreationDate;
            msgStructAvatar.XP = avatar.XP;
            msgStructAvatar.Level = avatar.Level;
            msgStructAvatar.IsDefault = avatar.Id == user.IdDefaultAvatar;
            msgStructAvatar.AvatarStaticInfo = m_Data.GetAvatarStaticInfo(avatar.IdAvatarUnitType);
            msgStructAvatar.IdCampaign = avatar.IdCampaign;
            return msgStructAvatar;
        }

        /// <summary>
        /// The campaign's maps with this avatar's progress: a map is enabled when its
        /// ConditionOnPreviousMap (ids of campaign maps, and/or) holds, an id being true once this
        /// avatar completed that map in some difficulty; an empty condition always holds. Its
        /// explored part and persistent data are those the avatar's games left there.
        /// </summary>
        private TMessage AvatarCampaign(TMessageGetAvatarCampaign campaign, TServerUser user)
        {
            TServerAvatar avatar = m_State.FindAvatar(user, campaign.IdAvatar);
            if (avatar == null)
            {
                return Error("No avatar " + campaign.IdAvatar);
            }
            campaign.IdImageVer = m_Data.Campaign.IdImageVer;
            campaign.WorldSize = m_Data.Campaign.WorldSize;
            campaign.SurvivalMap = m_Data.Campaign.SurvivalMap;
            campaign.DealerList = new TList<TMsgStructDealer>();
            campaign.CampaignMapList = new TList<TMsgStructCampaignMap>();
            bool allCompleted = true;
            foreach (TMsgStructCampaignMap map in m_Data.Campaign.Maps)
            {
                TMsgStructCampaignMap avatarMap = TODX.GetSingleton().Clone(map);
                bool[] completed;
                avatar.CompletedMaps.TryGetValue(map.IdCampaignMap, out completed);
                avatarMap.CompletedEasy = completed != null && completed[0];
                avatarMap.CompletedNormal = completed != null && completed[1];
                avatarMap.CompletedHard = completed != null && completed[2];
                avatarMap.AlreadyCompletedEasyByOtherAvatarOfSameType = IsMapCompletedByType(user, avatar.IdAvatarUnitType, map.IdCampaignMap, 0, avatar);
                avatarMap.AlreadyCompletedNormalByOtherAvatarOfSameType = IsMapCompletedByType(user, avatar.IdAvatarUnitType, map.IdCampaignMap, 1, avatar);
                avatarMap.AlreadyCompletedHardByOtherAvatarOfSameType = IsMapCompletedByType(user, avatar.IdAvatarUnitType, map.IdCampaignMap, 2, avatar);
                TOperationBoolean condition;
                string error;
                new TOperationBooleanParser().Parse(map.ConditionOnPreviousMap, TOperationBooleanParser.IsInt, out condition, out error);
                avatarMap.IsEnabled = condition == null ? error == null : condition.IsTrue(id => IsMapCompleted(avatar, Convert.ToInt32(id)));
                bool isCompleted = IsMapCompleted(avatar, map.IdCampaignMap);
                allCompleted &= isCompleted;
                avatarMap.IdCampaignMapState = isCompleted ? TCampaignMapStateConst.FINISHED : avatarMap.IsEnabled ? TCampaignMapStateConst.OPEN : TCampaignMapStateConst.CLOSED;
                avatar.WorldPersistentData.TryGetValue(map.IdCampaignMap, out avatarMap.WorldPersistentData);
                avatar.ExploredMaps.TryGetValue(map.IdCampaignMap, out avatarMap.CompressedExploredMap);
                campaign.CampaignMapList.Add(avatarMap);
            }
            campaign.AlreadyCompletedByAvatarOrAvatarOfSameType = allCompleted;
            return campaign;
        }

        private static bool IsMapCompleted(TServerAvatar avatar, int idCampaignMap)
        {
            bool[] completed;
            return avatar.CompletedMaps.TryGetValue(idCampaignMap, out completed) && (completed[0] || completed[1] || completed[2]);
        }

        /// <summary>
        /// Whether an avatar of the user of that type, other than exceptAvatarOrNull, completed the map in that difficulty (0 easy, 1 normal, 2 hard).
        /// </summary>
        private static bool IsMapCompletedByType(TServerUser user, int idAvatarUnitType, int idCampaignMap, int difficulty, TServerAvatar exceptAvatarOrNull)
        {
            bool[] completed = null;
            return user.Avatars.Exists(a => a != exceptAvatarOrNull && a.IdAvatarUnitType == idAvatarUnitType
                && a.CompletedMaps.TryGetValue(idCampaignMap, out completed) && completed[difficulty]);
        }

        /// <summary>
        /// A key the client does not know yet: a new entry, its value the key, in every language.
        /// </summary>
        private void AddI18NEntry_IFN(string key)
        {
            key = key.Trim();
            if (m_Data.Texts.List.Find(i => i.Key == key) == null)
            {
                TMsgI18NDicoItem item = new TMsgI18NDicoItem();
                item.Id = m_Data.Texts.List.Count == 0 ? 1 : m_Data.Texts.List[m_Data.Texts.List.Count - 1].Id + 1;
                item.Key = key;
                item.Value = key;
                item.IsOK = true;
                m_Data.Texts.List.Add(item);
                foreach (TI18NDico language in m_Data.Texts.OtherLanguages)
                {
                    language.List.Add(TODX.GetSingleton().Clone(item));
                }
                m_Logger.Log(0, () => "New I18N entry " + item.Id + ": " + key);
            }
        }

        /// <summary>
        /// FNV-1a over the keys and values, so the client's cached dictionary changes with them.
        /// </summary>
        private int I18NHash()
        {
            uint hash = 2166136261;
            TList<TMsgI18NDicoItem> items = new TList<TMsgI18NDicoItem>();
            items.AddRange(m_Data.Texts.List);
            foreach (TI18NDico language in m_Data.Texts.OtherLanguages)
            {
                items.AddRange(language.List);
            }
            foreach (TMsgI18NDicoItem item in items)
            {
                foreach (char c in item.Key + "\n" + item.Value + "\n")
                {
                    hash = (hash ^ c) * 16777619;
                }
            }
            return (int)(hash & 0x7fffffff);
        }
    }
}
