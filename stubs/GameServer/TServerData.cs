// Stands in for the game's server: the content it serves, read from the files in Data/.
using System;
using System.IO;

using Common;
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Message.Animation;
using Message.Avatar;
using Message.FX;
using Message.I18N;
using Message.Image;
using Message.Map;
using Message.Product;
using Message.Ressource;
using Message.Unit;

namespace GameServer
{
    /// <summary>
    /// Data/Lists.json: the lists the start-up queries ask for.
    /// </summary>
    public class TServerLists
    {
        public int MinimalClientVersion;
        public TList<TMsgLangage> Languages;
        public TList<TMsgStructUnitTemplate> UnitTemplates;
        public TList<TMsgStructScenarioType> ScenarioTypes;
        public TList<Common.Avatar.TArtifactType> ArtifactTypes;
        public TList<TMsgStructProduct> Products;
        public TList<TMsgStructResource> Resources;
        public TList<int> ArtifactIdList;
        public TList<TServerDealer> Dealers;
        public Common.Avatar.TEquipment StartEquipment;
        public TList<int> CampaignImages;
        public TList<Message.User.TMsgStructAchievement> Achievements;
        public TList<Message.User.TMsgStructAchievementSimple> DailyAchievements;
        public int StartDiamond;
        public double FireMessageInterval;
        /// <summary>The casino's reels (TMessageGetCasino) and the rankings' statistics, each named by the key the client submits (TMessageKongregateSubmitStatistic).</summary>
        public TList<Message.User.TMsgStructCasinoLine> CasinoLines;
        public TList<Message.User.TMsgStructStatistics> Statistics;
        /// <summary>What diamonds buy (TMessageGetConfig.ServerActionList, TMessageExecuteServerAction by index): gold for an avatar.</summary>
        public TList<Message.Action.TServerAction> ServerActions;
    }

    /// <summary>
    /// One dealer's prices; the random number is drawn at each request.
    /// </summary>
    public class TServerDealer
    {
        public int IdDealer;
        public TList<TMsgStructArtifactPrice> PriceList;
        public TList<TMsgStructDealerRandom> RandomList;
        public int RandomNumberValidityInSeconds;
    }

    /// <summary>
    /// Data/Campaign.json: the campaign's maps with their place on the campaign picture; the
    /// per-avatar fields are computed from the avatar's progress.
    /// </summary>
    public class TServerCampaign
    {
        public int IdCampaign;
        public int IdImageVer;
        public Common.Geom.TVector2D WorldSize;
        public int SurvivalMap;
        public TList<TMsgStructCampaignMap> Maps;
        public TList<int> LockedMaps;
    }

    /// <summary>
    /// Data/Assets.json: image details, animations, FX, artifacts and maps, looked up by id. An
    /// FX's command is ODX text, as the client reads it (TODXSerializer, verbose).
    /// </summary>
    public class TServerAssets
    {
        public TList<TMessageGetImageDetail> ImageDetails;
        public TList<TMessageGetAnimation> Animations;
        public TList<TMessageGetFX> FXList;
        public TList<TMessageGetArtifact> Artifacts;
        public TList<TServerMap> Maps;
    }

    /// <summary>
    /// One map: the reply, whose two compressed parts are made at start from SavedWorld as the
    /// project splits a world (TSaveWorld.SerializeCompressedSplit; people 1 is neutral).
    /// </summary>
    public class TServerMap
    {
        public TMessageGetMap Map;
        public Common.World.TSaveWorld SavedWorld;
    }

    /// <summary>
    /// Data/I18N.json: the texts of the first language, and the other languages of Lists.json
    /// (the same ids and keys, translated values); the client gets all of them at once.
    /// </summary>
    public class TServerTexts
    {
        public int IdLangage;
        public string Code2;
        public TList<TMsgI18NDicoItem> List;
        public TList<TI18NDico> OtherLanguages;
    }

    /// <summary>
    /// Everything read from Data/ at start.
    /// </summary>
    public class TServerData
    {
        public TConst Const;
        public TServerLists Lists;
        public TList<TMessageGetAvatarUnitType> AvatarUnitTypes;
        public TList<TMessageGetUnitType> UnitTypes;
        public TServerCampaign Campaign;
        public TServerAssets Assets;
        public TServerTexts Texts;
        public byte[] PlaceholderPng;
        public int PlaceholderWidth;
        public int PlaceholderHeight;

        public static TServerData Load(TODX odx, string folder)
        {
            TDataReader reader = new TDataReader(odx);
            TServerData data = new TServerData();
            data.Const = reader.ReadFile<TConst>(Path.Combine(folder, "Const.json"));
            data.Lists = reader.ReadFile<TServerLists>(Path.Combine(folder, "Lists.json"));
            data.AvatarUnitTypes = reader.ReadFile<TList<TMessageGetAvatarUnitType>>(Path.Combine(folder, "AvatarUnitTypes.json"));
            data.UnitTypes = reader.ReadFile<TList<TMessageGetUnitType>>(Path.Combine(folder, "UnitTypes.json"));
            foreach (TMessageGetUnitType unitType in data.UnitTypes)
            {
                // The file names the template; the reply carries the whole one of Lists.json.
                string templateName = unitType.UnitTemplate.Name;
                unitType.UnitTemplate = data.Lists.UnitTemplates.Find(t => t.Name == templateName);
                if (unitType.UnitTemplate == null)
                {
                    throw new InvalidDataException("UnitTypes.json: unit type " + unitType.IdUnitTypeVer + " names no unit template of Lists.json: " + templateName);
                }
            }
            foreach (TMessageGetUnitType unitType in data.UnitTypes)
            {
                // Each unit type stands in the server's database under the name the client gives
                // it ("/UTV/<IdUnitTypeVer>"), so that the units of a saved world can name it; it is
                // made from a copy, so that the data served stays as read.
                TDictionary<int, TTimeInterval> dicoFXToTimeInterval = new TDictionary<int, TTimeInterval>();
                foreach (TMsgStructFXTimeInterval fxTimeInterval in unitType.FXTimeIntervalList)
                {
                    dicoFXToTimeInterval[fxTimeInterval.IdFXVer] = TTimeInterval.Load(fxTimeInterval.TimeInterval);
                }
                odx.Clone(unitType.Data).GetOrCreateUnitType(null, false, false, dicoFXToTimeInterval, unitType.IdUnitType, unitType.IdUnitTypeVer);
            }
            data.Campaign = reader.ReadFile<TServerCampaign>(Path.Combine(folder, "Campaign.json"));
            data.Assets = reader.ReadFile<TServerAssets>(Path.Combine(folder, "Assets.json"));
            foreach (TMessageGetFX fx in data.Assets.FXList)
            {
                TList<string> errorList;
                TList<TSuper> objList = odx.DeserializeObjectListFromString(fx.SerializedFX, out errorList, new TODXSerializer(odx, true));
                if (errorList.Count > 0 || !(objList[0] is TCommand))
                {
                    throw new InvalidDataException("Assets.json: FX " + fx.IdFXVer + " is not a command: " + string.Join(", ", errorList));
                }
            }
            foreach (TServerMap map in data.Assets.Maps)
            {
                map.SavedWorld.SerializeCompressedSplit(out map.Map.CompressedSavedWorldMain, out map.Map.CompressedSavedWorldNeutral);
            }
            data.Texts = reader.ReadFile<TServerTexts>(Path.Combine(folder, "I18N.json"));
            data.PlaceholderPng = File.ReadAllBytes(Path.Combine(folder, "Placeholder.png"));
            // PNG: the IHDR chunk holds width and height big-endian at bytes 16 and 20.
            data.PlaceholderWidth = (data.PlaceholderPng[16] << 24) | (data.PlaceholderPng[17] << 16) | (data.PlaceholderPng[18] << 8) | data.PlaceholderPng[19];
            data.PlaceholderHeight = (data.PlaceholderPng[20] << 24) | (data.PlaceholderPng[21] << 16) | (data.PlaceholderPng[22] << 8) | data.PlaceholderPng[23];
            return data;
        }

        public Common.Avatar.TAvatarStaticInfo GetAvatarStaticInfo(int idAvatarUnitType)
        {
            foreach (TMessageGetAvatarUnitType avatarUnitType in AvatarUnitTypes)
            {
                if (avatarUnitType.IdAvatarUnitType == idAvatarUnitType)
                {
                    return avatarUnitType.AvatarStaticInfo;
                }
            }
            return null;
        }
    }
}
