/*
 * Keeps the player's avatars for the current campaign and sends the storage requests that load,
 * create, reset and unlock them, each with this manager as reply target. OnMessageReceived
 * rebuilds the list and Dico from a list reply and then runs the Load callback, or adds one avatar
 * from a creation reply and runs the creation callback. IsLoading is raised when a load or create
 * request goes out and lowered when its reply is handled. A creation reply writes into Dico, so it
 * needs a completed Load first.
 */
using System;
using System.Collections.Generic;
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.World;
using Message.Avatar;
using Message.Ressource;
using Message.User;

namespace Player.Avatar
{
  public class TAvatarManager : TSuper, IOnMessageReceived, IComparer<TMsgStructAvatar>
  {
    // Avatar can't be killed
    private TList<TAvatar> m_AvatarList;
    /// <summary>
    /// Keyed by IdAvatarUnitType; a key maps to null when the campaign offers that type in
    /// production but the player owns no avatar of it.
    /// </summary>
    private TDictionary<int, TAvatar> m_Dico; // Null si comparaison indisponible (Tous les avatar ne sont pas instanciés, situation non supportée)
    /// <summary>
    /// Set by Load and, for m_ActionOnAvatarCreated, by CreateAvatar or ResetAvatar; each new call
    /// replaces the previous callback.
    /// </summary>
    private Action m_ActionOnLoaded;
    private Action<TAvatar> m_ActionOnAvatarCreated;

    private IRessourceLoaderClient m_RessourceLoaderClient;

    private bool m_IsLoading;


    public TList<TAvatar> AvatarList
    {
      get { return m_AvatarList; }
    }

    public TDictionary<int, TAvatar> Dico
    {
      get { return m_Dico; }
    }

    public TAvatarManager(IRessourceLoaderClient ressourceLoaderClient)
    {
      m_AvatarList = new TList<TAvatar>();
      m_RessourceLoaderClient = ressourceLoaderClient;
    }

    public bool IsLoading
    {
      get { return m_IsLoading; }
    }

    public void Load(Action actionOnLoaded)
    {
      m_ActionOnLoaded = actionOnLoaded;
      // The list empties at once, so AvatarList is empty while IsLoading is true; Dico keeps its
      // old contents until the reply.
      m_AvatarList.Clear();

      var messageGetAvatarList = new TMessageGetAvatarList();
      messageGetAvatarList.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
      TStorageSingleton.GetSingleton().SendDataAsync(this, messageGetAvatarList);
      m_IsLoading = true;
    }

    public int Compare(TMsgStructAvatar x, TMsgStructAvatar y)
    {
      // Ascending CreationDate, used to sort the list reply.
      return x.CreationDate.CompareTo(y.CreationDate);
    }

    public void OnMessageReceived(TMessage message)
    {
      if(message is TMessageGetAvatarList)
      {
        // Production avatar types of this campaign are seeded with null, so Dico lists owned and
        // not-owned types alike.
        m_Dico = new TDictionary<int, TAvatar>();
        foreach(var firstAvatarInformation in m_RessourceLoaderClient.DicoIdToAvatarStaticInfo.Keys)
        {
          var avatarStaticInfo = m_RessourceLoaderClient.DicoIdToAvatarStaticInfo[firstAvatarInformation];
          if (avatarStaticInfo.IdCampaign == TStorageSingleton.GetSingleton().IdCampaign && avatarStaticInfo.IsInProd)
          {
            m_Dico[avatarStaticInfo.IdAvatarUnitType] = null;
          }
        }
        (message as TMessageGetAvatarList).AvatarList.Sort(this); // On veut que ce soit trié dans l'ordre de création, le plus vieux en premier
        foreach(var msgStructAvatar in(message as TMessageGetAvatarList).AvatarList)
        {
          // Default entries are skipped; an avatar whose type was not seeded goes into AvatarList
          // but not Dico.
          if (!msgStructAvatar.IsDefault)
          {
            var avatar = new TAvatar(
              msgStructAvatar.Id,
              msgStructAvatar.Name,
              msgStructAvatar.CreationDate,
              msgStructAvatar.Level,
              msgStructAvatar.XP,
              msgStructAvatar.AvatarStaticInfo);

            // Both animation key lists are requested with a null listener and the results
            // discarded.
            m_RessourceLoaderClient.GetAnimationKeyList_IFP(avatar.AvatarStaticInfo.IdAnimationVer, null);
            m_RessourceLoaderClient.GetAnimationKeyList_IFP(avatar.AvatarStaticInfo.IdAnimationVerShoot, null);

            m_AvatarList.Add(avatar);
            if (m_Dico.ContainsKey(msgStructAvatar.AvatarStaticInfo.IdAvatarUnitType))
            {              
              m_Dico[msgStructAvatar.AvatarStaticInfo.IdAvatarUnitType] = avatar;
            }
          }
        }

        m_IsLoading = false;
        m_ActionOnLoaded();
      }
      else if(message is TMessageCreateAvatar)
      {
        var messageCreateAvatar = (message as TMessageCreateAvatar);

        // A created avatar starts at level 1 with 0 XP and, unlike the list path, enters Dico even
        // if its type was not seeded.
        var avatar = new TAvatar(
          messageCreateAvatar.MsgStructAvatar.Id,
          messageCreateAvatar.Name,
          messageCreateAvatar.MsgStructAvatar.CreationDate,
          1, //Level
          0, //XP
          messageCreateAvatar.MsgStructAvatar.AvatarStaticInfo);

        m_AvatarList.Add(avatar);
        m_Dico[avatar.AvatarStaticInfo.IdAvatarUnitType] = avatar;

        m_IsLoading = false;
        m_ActionOnAvatarCreated(avatar);
      }
    }

    public void CreateAvatar(int avatarUnitTypeId, Action<TAvatar> actionOnAvatarCreated)
    {
      m_ActionOnAvatarCreated = actionOnAvatarCreated;
      m_IsLoading = true;

      var messageCreateAvatar = new TMessageCreateAvatar();
      // avatarUnitTypeId is the key into DicoIdToAvatarStaticInfo; the message carries that
      // entry's IdAvatarUnitType and NameToTranslate.
      messageCreateAvatar.IdAvatarUnitType = m_RessourceLoaderClient.DicoIdToAvatarStaticInfo[avatarUnitTypeId].IdAvatarUnitType;
      messageCreateAvatar.Name = m_RessourceLoaderClient.DicoIdToAvatarStaticInfo[avatarUnitTypeId].NameToTranslate;
      messageCreateAvatar.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
      TStorageSingleton.GetSingleton().SendDataAsync(this, messageCreateAvatar);
    }

    /// <summary>
    /// Sends a delete and then a create for the same type, marked with ResetedAvatarId; the avatar
    /// leaves AvatarList at once, its replacement arrives with the create reply, and Dico keeps the
    /// old avatar until then.
    /// </summary>
    public void ResetAvatar(TAvatar avatar, Action<TAvatar> actionOnAvatarCreated)
    {
      m_ActionOnAvatarCreated = actionOnAvatarCreated;
      m_IsLoading = true;

      var messageDeleteAvatar = new TMessageDeleteAvatar();
      messageDeleteAvatar.IdAvatar = avatar.Id;
      TStorageSingleton.GetSingleton().SendDataAsync(this, messageDeleteAvatar);
      m_AvatarList.Remove(avatar);

      var messageCreateAvatar = new TMessageCreateAvatar();
      messageCreateAvatar.IdAvatarUnitType = avatar.AvatarStaticInfo.IdAvatarUnitType;
      messageCreateAvatar.Name = avatar.AvatarStaticInfo.NameToTranslate;
      messageCreateAvatar.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
      messageCreateAvatar.ResetedAvatarId = avatar.Id;
      TStorageSingleton.GetSingleton().SendDataAsync(this, messageCreateAvatar);
    }

    public void UnlockAvatar(int avatarUnitTypeId)
    {
      // Spends the type's Price in diamonds and, without waiting for that reply, adds
      // avatarUnitTypeId to the user's unlocked list and reloads diamonds.
      var messageSpendUserDiamond = new TMessageSpendUserDiamond();
      messageSpendUserDiamond.Diamond = m_RessourceLoaderClient.DicoIdToAvatarStaticInfo[avatarUnitTypeId].Price;
      messageSpendUserDiamond.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
      messageSpendUserDiamond.TargetProductType = TTargetProductTypeConst.AVATAR;
      messageSpendUserDiamond.TargetProductIndex = m_RessourceLoaderClient.DicoIdToAvatarStaticInfo[avatarUnitTypeId].IdAvatarUnitType;
      messageSpendUserDiamond.UserId = TStorageSingleton.GetSingleton().UserAuth.UserId;
      TStorageSingleton.GetSingleton().SendDataAsync(this, messageSpendUserDiamond);

      TMsgStructUserConfig msgStructUserConfig;
      if(TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull != null)
        msgStructUserConfig = TODX.GetSingleton().Clone(TStorageSingleton.GetSingleton().MsgStructUserDetail.MsgStructUserConfigOrNull); // Pour ne pas modifier ce qui est en cache.
      else
        msgStructUserConfig = new TMsgStructUserConfig(); // Pas encore de config
      if(msgStructUserConfig.UnlockedAvatarList == null)
        msgStructUserConfig.UnlockedAvatarList = new TList<int>(); // Pas encore de liste
      msgStructUserConfig.UnlockedAvatarList.Add_IFN(avatarUnitTypeId);
      TStorageSingleton.GetSingleton().SetMsgStructUserConfig(msgStructUserConfig);

      TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
    }
  }
}
