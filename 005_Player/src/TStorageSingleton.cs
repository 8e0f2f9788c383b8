using System;
using System.Collections.Generic;
using Common.Protocol;
using Common.Helper;
using Common.Lib;
using Message.Config;
using Message.User;
using Common.Generic;
using Client.Protocol;
using Common.Server;
using Common.Interface;
using Common.Avatar;
using Message.Avatar;
using Player.User;
using Message.Action;
using Message.Common;
using Common.Compress;
using Player.Avatar;

namespace Player
{
    /// <summary>
    /// Stocke toutes les informations disponible au niveau global en cours de session
    /// Dans le cadre des MMORPG, ou utilisateurs multiples, il faut s'assurer qu'à tout moment on peut se reconnecter et recharger les informations à partir du serveur
    /// </summary>
    public class TStorageSingleton : TMessageSender, IComparer<TMsgStructUserGroupMembership>, ISendDataAsync
    {
        #region Variables persistantes
        public ILog Log;
        public readonly TUserData UserData;
        public readonly TOutGameActionList OutGameActionList;
        public int TrackingId;
        public int IdCampaign;
        public readonly TDictionary<int, TDealerData> DealerDataDico;
        public readonly TAchievementEngineClient AchievementEngine;
        public readonly TAchievementUserData AchievementUserData;
        #endregion
        #region Variables non persistantes
        static TStorageSingleton m_This;
        TMessageGetCredit m_MessageGetCredit;
        public TMessageGetConfig MessageGetConfigReceived;
        int m_IdAvatar;
        TMsgStructUserDetail m_MsgStructUserDetail;
        int m_Level;
        TList<TMessage> m_ListFireMessage;
        DateTime m_DateStartFireMessageList;
        TMsgStructUserAuth m_UserAuth;
        TList<TMsgStructString> m_FacebookRequestExcludedUserList;
        string m_Language;
        Uri m_ServerUri;
        #endregion

        #region Accesseurs et gestion de la sérialisation
        public static TStorageSingleton GetSingleton()
        {
            // Singleton...
            // Cette classe est créée en tant que singleton.
            if (m_This == null)
            {
                // The instance must be assigned before SetUserAuth runs, because ReLoadDiamond and
                // UpdateUserCredit call GetSingleton again and would otherwise recurse into a
                // second construction.
                m_This = new TStorageSingleton();
                // Starting as anonymous means UserAuth and MsgStructUserDetail are never null once
                // the singleton has been handed out.
                m_This.SetUserAuth(null);
            }
            return m_This;
        }
        //On passe le TStorageSingleton en private pour ne permettre d'y accéder que par le GetSingleton();
        public bool IsArcadeMode
        {
            get
            {
                // Campaign ids 0 and 1 count as non-arcade; any id of 2 or more switches arcade
                // behaviour on.
                return IdCampaign > 1;
            }
        }
        // Constructeur
        private TStorageSingleton()
        {
            m_ListFireMessage = new TList<TMessage>();
            UserData = new TUserData();
            OutGameActionList = new TOutGameActionList();
            // Every action added to the list triggers OnOutGameActionAdded, which may queue a
            // tracking message through FireMessageAsync.
            OutGameActionList.Init(OnOutGameActionAdded);
            OutGameActionList.StartDateTime = DateTime.UtcNow;
            AchievementEngine = new TAchievementEngineClient();
            AchievementUserData = new TAchievementUserData();
            DealerDataDico = new TDictionary<int, TDealerData>();
        }
        public TMessageGetCredit MessageGetCredit
        {
            get
            {
                return m_MessageGetCredit;
            }
        }
        public int IdAvatar
        {
            get
            {
                return m_IdAvatar;
            }
        }
        public TAvatarStaticInfo CurrentAvatarStaticInfoOrNull { get; set; }
        public TMsgStructUserDetail MsgStructUserDetail
        {
            get
            {
                return m_MsgStructUserDetail;
            }
        }
        public int Level
        {
            get
            {
                return m_Level;
            }
        }
        public TMsgStructUserAuth UserAuth
        {
            get
            {
                return m_UserAuth;
            }
        }

        public void CheckVersion(Common.World.IOnMessageReceived onMessageReceived)
        {
            // Envoi de la demande de recherche de version
            TMessageGetVersion messageGetVersion = new TMessageGetVersion();
            SendDataAsync(onMessageReceived, messageGetVersion);
        }

        /// <summary>
        /// Stocke les informations d'utilisateur apres validation de Login ou passage en mode anonyme
        /// </summary>
        /// <param name="msgStructUserDetail"></param>
        public void SetUserAuth(TMsgStructUserDetail msgStructUserDetail)
        {
            if (msgStructUserDetail != null)
            {
                // L'utilisateur s'est identifié avec un login
                m_MsgStructUserDetail = msgStructUserDetail;
                // UserAuth is replaced before ReLoadDiamond because that call reads
                // UserAuth.UserId to decide whether to query the server.
                m_UserAuth = new TMsgStructUserAuth(msgStructUserDetail.UserId, msgStructUserDetail.AuthenticationData);
                UserData.ReLoadDiamond();
                // The avatar is reset until the TMessageGetDefaultAvatar reply sets it in
                // OnMessageReceived.
                m_IdAvatar = 0;
                // Recherche de l'avatar de l'utilisateur
                m_MsgStructUserDetail.GroupList.Sort(this);
                // On recherche l'avatar par défaut.Si l'utilisateur est un simple users, 9 sera affecté
                TMessageGetDefaultAvatar messageGetDefaultAvatar = new TMessageGetDefaultAvatar();
                // The reply comes back to this instance and fills IdAvatar and Level
                // asynchronously.
                SendDataAsync(this, messageGetDefaultAvatar);
            }
            else
            {
                // Anonymous
                m_MsgStructUserDetail = new TMsgStructUserDetail();
                // Initialisation des données utilisateur pour l'utilisateur anonymous
                m_MsgStructUserDetail.UserId = Message.Ressource.TUserConst.AnonymousUser;
                m_MsgStructUserDetail.AuthenticationData = null;
                m_MsgStructUserDetail.SendTrackingInfo = false;
                // Anonymous sessions flush batched fire messages at least every 5 seconds; see
                // SendFireQueries_IFN.
                m_MsgStructUserDetail.FireMessageInterval = 5;
                // UserAuth must be set before ReLoadDiamond, which takes the anonymous branch and
                // sets diamonds to 0.
                m_UserAuth = new TMsgStructUserAuth(Message.Ressource.TUserConst.AnonymousUser, null);
                UserData.ReLoadDiamond();
                m_MsgStructUserDetail.Login = "Anonymous";
                m_MsgStructUserDetail.IsFacebookLogin = false;
                m_MsgStructUserDetail.IdFacebookOrNull = null;
                m_MsgStructUserDetail.IsAdmin = false;
                m_MsgStructUserDetail.IsDev = false;
                m_MsgStructUserDetail.IsSimulatedLogin = false;
                m_MsgStructUserDetail.RootDirectoryId = Message.Ressource.TUserConst.AnonymousUserRootDirectoryId;

                // Mode anonyme
                m_IdAvatar = 0;
                // An empty group list keeps code that reads GroupList from failing for anonymous
                // users.
                m_MsgStructUserDetail.GroupList = new TList<TMsgStructUserGroupMembership>();
                // Initialisation de l'avatar du user anonymous
                m_IdAvatar = 9;
                m_Level = 1;
            }
            // For anonymous users this sends nothing; UpdateUserCredit only queries for a
            // logged-in user.
            UpdateUserCredit();
            // Récupération des infos de la campagne
            if (IdCampaign != 0)
            {
                // Anonymous users get empty achievement lists locally instead of a server request.
                if (m_UserAuth.UserId == Message.Ressource.TUserConst.AnonymousUser)
                {
                    AchievementUserData.InitUser(new TList<TUserAchievement>(), new TList<TUserAchievement>());
                }
                else
                {
                    // Récupération des informations utilisateur
                    TMessageGetUserAchievement messageGetUserAchievement = new TMessageGetUserAchievement() { IdCampaign = IdCampaign, Year = DateTime.Now.Year, Day = DateTime.Now.DayOfYear };
                    // Year and DayOfYear use local time, so the daily set follows the client's
                    // calendar day.
                    SendDataAsync(this, messageGetUserAchievement);
                }
            }
        }

        public void UpdateUserCredit()
        {
            // The null check covers calls made before the first SetUserAuth has assigned UserAuth.
            if (m_UserAuth != null && m_UserAuth.UserId != Message.Ressource.TUserConst.AnonymousUser)
            {
                // Pour fonctionner il faut qu'un login soit déjà établi
                TMessageGetCredit messageGetCredit = new TMessageGetCredit();
                messageGetCredit.IdUser = m_UserAuth.UserId;
                SendDataAsync(this, messageGetCredit);
            }
        }

        public TList<TMsgStructString> FacebookRequestExcludedUserList
        {
            get
            {
                return m_FacebookRequestExcludedUserList;
            }
            set
            {
                m_FacebookRequestExcludedUserList = value;
            }
        }

        public string Language
        {
            get
            {
                return m_Language;
            }
        }

        public Uri ServerUri
        {
            get { return m_ServerUri; }
        }

        public void SetServerUri(Uri uri)
        {
            m_ServerUri = uri;
        }
        public void SetLanguage(string language)
        {
            // Only an empty string is replaced with "EN"; null is stored as given.
            if (language == "")
            {
                // On met la language par défaut
                language = "EN";
            }
            m_Language = language;
        }
        #endregion

        #region Gestion spécifique pour les messages Client -> Server
        // Calls to Server
        public void SendDataAsync(Common.World.IOnMessageReceived onMessageReceived, TMessage message)
        {
            // Envoi asynchrone
            SendFireQueries_IFN(true);
            var query = new Common.Server.TQueryMessage();
            query.Message = message;
            // Pending fire messages were flushed just above, so they are queued ahead of this
            // message.
            TQueryQueue.GetSingleton().Enqueue(query, onMessageReceived, TStorageSingleton.GetSingleton().UserAuth);
        }
        /// <summary>
        /// Envoie le message sans attendre de reception ultérieure. Les messages sont cumulés dans un conteneur d'envoi. Cf. SendFireMessages.
        /// A utiliser si le message envoyé n'a pas besoin de traitement particulier en réception
        /// </summary>
        /// <param name="message"></param>
        public override void FireMessageAsync(TMessage message)
        {
            int i;
            // The list is shared with SendFireQueries_IFN, which may run on another thread.
            lock (m_ListFireMessage)
            {
                if (m_ListFireMessage.Count == 0)
                {
                    // The batch age is measured from its first message; merges do not reset it.
                    m_DateStartFireMessageList = DateTime.UtcNow;
                }
                for (i = 0; i < m_ListFireMessage.Count; i++)
                {
                    TMessage messageBase = m_ListFireMessage[i];
                    TMessage mergedMessage;
                    // The first message that accepts a merge is replaced by the merged result, and
                    // the new message is not added separately.
                    if (messageBase.CanBeMergedWith(message, out mergedMessage))
                    {
                        // On remplace juste le message de base, dans la liste, par le nouveau message mergé
                        m_ListFireMessage[i] = mergedMessage;
                        return;
                    }
                }
                // Le message de travail n'a pas pu être ajouté en merge, on l'ajoute alors à la liste
                m_ListFireMessage.Add(message);
            }
        }
        #endregion

        #region Gestion spécifique pour les messages Server -> Client
        // Receptions in server -> client
        public override void OnMessageReceived(TMessage message)
        {
            if (message is TMessageGetDefaultAvatar)
            {
                m_IdAvatar = (message as TMessageGetDefaultAvatar).IdAvatar;
                m_Level = (message as TMessageGetDefaultAvatar).Level;
            }
            else if (message is TMessageGetCredit)
            {
                m_MessageGetCredit = message as TMessageGetCredit;
            }
            // Mise à jour des informations de Campaign
            else if (message is TMessageGetUserAchievement)
            {
                AchievementUserData.InitUser((message as TMessageGetUserAchievement).List,(message as TMessageGetUserAchievement).ListDaily);
            }
        }

        #endregion

        #region Implementation du trie pour IComparer pour TMsgStructUserGroupMembership.GroupName
        // IComparer implementation
        // sort by GroupName
        public int Compare(TMsgStructUserGroupMembership x, TMsgStructUserGroupMembership y)
        {
            // Throws if either membership or its GroupName is null; names are compared with the
            // current culture.
            return x.GroupName.CompareTo(y.GroupName);
        }
        #endregion

        #region Méthodes appelées en interne
        /// <summary>
        /// With forceIt false, the batch is sent only once its first message is older than
        /// FireMessageInterval seconds; with 5 and a batch started at 12:00:00, a call after
        /// 12:00:05 flushes it.
        /// </summary>
        public void SendFireQueries_IFN(bool forceIt)
        {
            lock (m_ListFireMessage)
            {
                if (m_ListFireMessage.Count > 0)
                {
                    if (forceIt || m_DateStartFireMessageList < DateTime.UtcNow.AddSeconds(-m_MsgStructUserDetail.FireMessageInterval))
                    {
                        foreach (TMessage message in m_ListFireMessage)
                        {
                            Common.Server.TQueryMessage query = new TQueryMessage();
                            query.Message = message;
                            // Replies to fire messages are routed to this instance's
                            // OnMessageReceived.
                            TQueryQueue.GetSingleton().Enqueue(query, this, TStorageSingleton.GetSingleton().UserAuth);
                        }
                        m_ListFireMessage.Clear();
                    }
                }
            }
        }
        #endregion

        #region Envoyer les informations de tracking par lot
        public void OnOutGameActionAdded()
        {
            // On envoi le fait que le user est actif                   
            //Si le Tracking est réglé sur OFF en debut de partie, alors le buffer out action est déjà à zero
            if (TrackingId != 0 && MsgStructUserDetail.SendTrackingInfo)
            {
                TMessageUpdateTrackingAsync messageUpdateTrackingAsync = new TMessageUpdateTrackingAsync();
                messageUpdateTrackingAsync.Id = TrackingId;
                TCompressor compressor = new TCompressor();
                // The whole action list is serialized every time, not only the new action; merging
                // in FireMessageAsync can collapse several updates into one.
                messageUpdateTrackingAsync.CompressedOutGameActionList = compressor.Compress(THelperSerialize.SerializeVerboseBinary(TStorageSingleton.GetSingleton().OutGameActionList));
                TStorageSingleton.GetSingleton().FireMessageAsync(messageUpdateTrackingAsync);
            }
        }
        #endregion
        #region Gestion MsgStructUserConfigOrNull
        public void SetMsgStructUserConfig(TMsgStructUserConfig msgStructUserConfig)
        {
            // The local copy is updated at once, before the server confirms the save.
            m_MsgStructUserDetail.MsgStructUserConfigOrNull = msgStructUserConfig;
            // Envoyer le message de sauvegarde            
            TMessageSaveUserConfig savedMsgStructUserConfig = new TMessageSaveUserConfig();
            savedMsgStructUserConfig.MsgStructUserConfig = msgStructUserConfig;
            GetSingleton().SendDataAsync(this, savedMsgStructUserConfig);
        }
        #endregion
    }
}
