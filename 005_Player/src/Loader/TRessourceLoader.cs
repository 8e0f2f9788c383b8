/*
 * Central resource cache for the player. It owns nine sub-loaders (image, image detail, sound,
 * animation, FX, map, directory, artifact, unit type), feeds server replies into them and queues
 * every dependency a reply names. The constructor builds five of them; Init supplies the other
 * four and initializes all nine, so Init must run before OnFrame, CreateDataPack or any lookup.
 * OnMessageReceived registers replies under CriticalSection and parks most cache elements, and
 * OnFrame throttles downloads and, once nothing is queued or in flight beyond the parked elements,
 * hands them to their loaders in dependency order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Client.Loader;
using Client.Protocol;
using Common;
using Common.Avatar;
using Common.Base;
using Common.CommandBase;
using Common.CommandScript;
using Common.Game;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Protocol;
using Common.Unit;
using Common.World;
using Message.Animation;
using Message.Avatar;
using Message.DataPack;
using Message.Directory;
using Message.FX;
using Message.I18N;
using Message.Image;
using Message.Map;
using Message.Product;
using Message.Unit;

namespace Player.Loader
{
    /// <summary>
    /// T and U are passed only to the image loader, and U and V to the sound loader; V must be a
    /// TSoundCacheElement with a parameterless constructor. The many interfaces are answered
    /// through the sub-loaders and the constant dictionaries, so the same object serves as FX, unit
    /// type, resource, artifact, I18N text and log provider.
    /// </summary>
    public class TRessourceLoader<T, U, V> : TSuper, IOnMessageReceived, IRessourceLoaderClient, Message.Interface.IRessourceLoader, IGetFXById, IGetUnitTypeById, IGetResourceById, IGetArtifactById, ILog, IGetI18NValue, IGetFX_IFP
            where U : class
     where V : TSoundCacheElement, new()

    {
        /// <summary>
        /// Set by Init. The ILog members at the end of the class forward to it, so logging through
        /// this loader before Init has no target.
        /// </summary>
        private ILog m_Logger;

        /// <summary>
        /// These five loaders are created in the constructor. m_AnimationLoader, m_UnitTypeLoader,
        /// m_ImageLoader and m_SoundLoader stay null until Init assigns them.
        /// </summary>
        private TImageDetailLoader m_ImageDetailLoader;
        private TAnimationLoader m_AnimationLoader;
        private TFXLoader m_FXLoader;
        private TMapLoader m_MapLoader;
        private TDirectoryLoader m_DirectoryLoader;
        private TArtifactLoader m_ArtifactLoader;
        private TUnitTypeLoader m_UnitTypeLoader;
        private TImageLoader<T, U> m_ImageLoader;
        private TSoundLoader<U, V> m_SoundLoader;

        /// <summary>
        /// Cache elements that arrived from the server but have not yet been handed to their
        /// loader's OnCacheLoaded. AddReceivedCacheElement_IFN fills it without duplicates.
        /// SendEventsAfterElementLoaded drains it and always clears it. OnFrame compares its count
        /// with the loaders' in-flight totals to decide when to drain it.
        /// </summary>
        private TList<TCacheElement> m_ElementLoadedListButNotTheirDependencies;

        /// <summary>
        /// Both are supplied by Init. LoadI18NLangageDico calls the action with a language code and
        /// hash to fetch a dictionary. The factory is invoked once per map reply, so each map
        /// element gets its own TInterfaceType.
        /// </summary>
        private Action<string, int> m_ActionToLoadI18NDico;
        private Func<TInterfaceType> m_FuncCreateInterfaceType;
        private IUIThreadDispatcher m_UIThreadDispatcher;

        /// <summary>
        /// Filled by the unit template list reply, keyed by name, and mirrored by id in
        /// m_DicoUnitTemplateFromId. RegisterUnitTypeInCacheAndAskForDependencies looks templates
        /// up by name here, so that reply must be processed before any unit type reply.
        /// </summary>
        public readonly TDictionary<TString, Message.Unit.TMsgStructUnitTemplate> DicoUnitTemplateFromName;
        private TDictionary<int, Message.Unit.TMsgStructUnitTemplate> m_DicoUnitTemplateFromId;
        private readonly TDictionary<int, TScenarioType> m_DicoIdToScenarioType;
        /// <summary>
        /// Unlike the dictionaries around it, the product list is appended to. A repeated product
        /// list reply therefore adds its entries a second time.
        /// </summary>
        private readonly TList<Message.Product.TMsgStructProduct> m_ProductList;
        private readonly TDictionary<int, TResource> m_DicoIdToResource;
        /// <summary>
        /// Selects the inner dictionary used by both GetI18NValue overloads. The constructor sets
        /// it to 1, and that language must be present in the last RegisterI18NDico call before any
        /// text is looked up.
        /// </summary>
        public int CurrentLangageId;
        private readonly TDictionary<int, Message.I18N.TMsgLangage> m_DicoIdToLangage;
        private readonly TDictionary<int, TArtifactType> m_DicoIdToArtifactType;
        private readonly TDictionary<int, TAvatarStaticInfo> m_DicoIdToAvatarStaticInfo;
        /// <summary>
        /// Maps from language id to items, one keyed by trimmed key and one by numeric id. Both are
        /// null until RegisterI18NDico builds them. Each call replaces them wholesale, which also
        /// discards any placeholders GetI18NValue inserted.
        /// </summary>
        private TDictionary<int, TDictionary<TString, Message.I18N.TMsgI18NDicoItem>> m_DicoI18NByKey;
        private TDictionary<int, TDictionary<int, Message.I18N.TMsgI18NDicoItem>> m_DicoI18NById;
        /// <summary>
        /// The avatar list reply is kept whole so GetAvatarStaticInfo can scan it. It is null until
        /// that reply arrives.
        /// </summary>
        private Message.Avatar.TMessageGetAvatarUnitTypeList m_MessageGetAvatarUnitTypeList;
        /// <summary>
        /// Stored by LoadI18NLangageDico and invoked at the end of RegisterI18NDico.
        /// </summary>
        private Action m_OnI18NDicoReceivedAction;

        public TImageLoader<T, U> ImageLoader
        {
            get { return m_ImageLoader; }
        }

        /// <summary>
        /// Guards all sub-loader state, and is public so outside code can hold it across several
        /// calls. C# locks are reentrant on the same thread. The directory and artifact Register
        /// methods depend on this, because they lock again while OnMessageReceived already holds
        /// the lock.
        /// </summary>
        public readonly object CriticalSection = new object();
        /// <summary>
        /// Optional. When it is set, the key-based GetI18NValue passes a stored translation through
        /// it before formatting. It is not applied when an unknown pattern is formatted as a
        /// fallback.
        /// </summary>
        private readonly Func<string, string> FuncTransformStringToBeDisplayedOrNull;



        public TSoundLoader<U, V> SoundLoader
        {
            get { return m_SoundLoader; }
        }

        public TUnitTypeLoader UnitTypeLoader
        {
            get { return m_UnitTypeLoader; }
        }

        public TDictionary<int, Message.Unit.TMsgStructUnitTemplate> DicoUnitTemplateFromId
        {
            get { return m_DicoUnitTemplateFromId; }
        }

        public TDictionary<int, TScenarioType> DicoIdToScenarioType
        {
            get { return m_DicoIdToScenarioType; }
        }

        public TList<Message.Product.TMsgStructProduct> ProductList
        {
            get { return m_ProductList; }
        }

        public TDictionary<int, TResource> DicoIdToResource
        {
            get { return m_DicoIdToResource; }
        }

        public TDictionary<int, Message.I18N.TMsgLangage> DicoIdToLangage
        {
            get { return m_DicoIdToLangage; }
        }

        public TDictionary<int, TArtifactType> DicoIdToArtifactType
        {
            get { return m_DicoIdToArtifactType; }
        }

        public TDictionary<int, TAvatarStaticInfo> DicoIdToAvatarStaticInfo
        {
            get { return m_DicoIdToAvatarStaticInfo; }
        }

        /// <summary>
        /// Becomes true only when the avatar unit type list reply is processed, whether or not the
        /// other constant lists have arrived yet.
        /// </summary>
        private bool m_AllConstantReceived = false;

        public bool AllConstantReceived
        {
            get
            {
                return m_AllConstantReceived;
            }
        }

        /// <summary>
        /// Set by AskReSend and consumed by the next OnFrame, which clears the pending list and
        /// calls ReSend under CriticalSection.
        /// </summary>
        private bool m_AskReSend = false;

        public void AskReSend()
        {
            m_AskReSend = true;
        }

        /// <summary>
        /// Only stores the dispatcher and the text transform, and creates the self-owned loaders
        /// and dictionaries. None of the loaders is initialized until Init runs.
        /// </summary>
        public TRessourceLoader(IUIThreadDispatcher uiThreadDispatcher, Func<string, string> funcTransformStringToBeDisplayedOrNull)
            : base()
        {
            m_UIThreadDispatcher = uiThreadDispatcher;
            FuncTransformStringToBeDisplayedOrNull = funcTransformStringToBeDisplayedOrNull;

            m_ElementLoadedListButNotTheirDependencies = new TList<TCacheElement>();

            m_ImageDetailLoader = new TImageDetailLoader();
            m_FXLoader = new TFXLoader();
            m_MapLoader = new TMapLoader();
            m_DirectoryLoader = new TDirectoryLoader();
            m_ArtifactLoader = new TArtifactLoader();
            m_DicoUnitTemplateFromId = new TDictionary<int, Message.Unit.TMsgStructUnitTemplate>();
            m_DicoIdToScenarioType = new TDictionary<int, TScenarioType>();
            m_DicoIdToResource = new TDictionary<int, TResource>();
            m_ProductList = new TList<Message.Product.TMsgStructProduct>();
            CurrentLangageId = 1;
            m_DicoIdToLangage = new TDictionary<int, Message.I18N.TMsgLangage>();
            DicoUnitTemplateFromName = new TDictionary<TString, Message.Unit.TMsgStructUnitTemplate>();
            m_DicoIdToArtifactType = new TDictionary<int, TArtifactType>();
            m_DicoIdToAvatarStaticInfo = new TDictionary<int, TAvatarStaticInfo>();
        }

        /// <summary>
        /// Collects the image, sound, image detail, animation, FX and unit type caches into a new
        /// pack; maps, directories and artifacts are not written. The image loader also receives
        /// the image detail loader. LoadDataPack reads these sections back in its own step order.
        /// Init must have run first, since four of these loaders come from it.
        /// </summary>
        public TDataPack CreateDataPack()
        {
            TDataPack result = new TDataPack();

            ImageLoader.FillDataPack(result, m_ImageDetailLoader);

            m_SoundLoader.FillDataPack(result);

            m_ImageDetailLoader.FillDataPack(result);

            m_AnimationLoader.FillDataPack(result);

            m_FXLoader.FillDataPack(result);

            m_UnitTypeLoader.FillDataPack(result);

            return result;
        }

        /// <summary>
        /// Dispatches a server reply by its runtime type. The seven cache replies are registered
        /// under CriticalSection and queue their dependencies. The list replies fill the constant
        /// dictionaries, overwriting any earlier entry with the same key. A message of any other
        /// type is ignored.
        /// </summary>
        public void OnMessageReceived(TMessage message)
        {
            if (message is TMessageGetAnimation)
            {
                lock (CriticalSection)
                {
                    RegisterAnimationInCacheAndAskForDependencies(message as TMessageGetAnimation);
                }
            }
            else if (message is TMessageGetImageDetail)
            {
                lock (CriticalSection)
                {
                    RegisterImageDetailInCacheAndAskForDependencies(message as TMessageGetImageDetail);
                }
            }
            else if (message is TMessageGetFX)
            {
                lock (CriticalSection)
                {
                    RegisterFXInCacheAndAskForDependencies(message as TMessageGetFX);
                }
            }
            else if (message is TMessageGetUnitType)
            {
                lock (CriticalSection)
                {
                    RegisterUnitTypeInCacheAndAskForDependencies(message as TMessageGetUnitType);
                }
            }
            else if (message is TMessageGetMap)
            {
                lock (CriticalSection)
                {
                    RegisterMapInCacheAndAskForDependencies(message as TMessageGetMap);
                }
            }
            else if (message is TMessageGetDirectory)
            {
                lock (CriticalSection)
                {
                    RegisterDirectoryInCacheAndAskForDependencies(message as TMessageGetDirectory);
                }
            }
            else if (message is TMessageGetArtifact)
            {
                lock (CriticalSection)
                {
                    RegisterArtifactInCacheAndAskForDependencies(message as TMessageGetArtifact);
                }
            }
            else if (message is TMessageGetUnitTemplateList)
            {
                // Each template is indexed twice, by name and by id. A template repeated in a
                // later reply replaces the earlier one in both maps.
                foreach (Message.Unit.TMsgStructUnitTemplate msgStructUnitTemplate in ((TMessageGetUnitTemplateList)message).ListUnitTemplate)
                {
                    DicoUnitTemplateFromName[msgStructUnitTemplate.Name] = msgStructUnitTemplate;
                    DicoUnitTemplateFromId[msgStructUnitTemplate.Id] = msgStructUnitTemplate;
                }
            }
            else if (message is TMessageGetArtifactTypeList)
            {
                foreach (TArtifactType artifactType in ((TMessageGetArtifactTypeList)message).List)
                {
                    m_DicoIdToArtifactType[artifactType.Id] = artifactType;
                }
            }
            else if (message is TMessageGetProductList)
            {
                m_ProductList.AddRange(((TMessageGetProductList)message).ProductList);
            }
            else if (message is TMessageGetScenarioTypeList)
            {
                foreach (Message.Map.TMsgStructScenarioType msgStructScenarioType in ((TMessageGetScenarioTypeList)message).ScenarioTypeList)
                {
                    // The scenario type is instantiated from the ODX type data found by its class
                    // name. It then receives the id, the name and the type data's Tip before being
                    // stored by id.
                    TODXTypeData odxTypeData = TODX.GetSingleton().GetTypeData(msgStructScenarioType.ClassName);
                    TScenarioType scenarioType = odxTypeData.CreateObject<TScenarioType>(true);
                    scenarioType.Init(msgStructScenarioType.Id, msgStructScenarioType.Name, odxTypeData.Tip);
                    m_DicoIdToScenarioType[scenarioType.Id] = scenarioType;
                }
            }
            else if (message is TMessageGetResourceList)
            {
                foreach (Message.Map.TMsgStructResource msgStructResource in ((TMessageGetResourceList)message).ResourceList)
                {
                    TResource resource = new TResource(msgStructResource.Id, msgStructResource.Name, msgStructResource.IsStable, msgStructResource.Icon, msgStructResource.IsEditable);
                    m_DicoIdToResource[resource.Id] = resource;
                }
            }
            else if (message is TMessageGetAvatarUnitTypeList)
            {
                // Every avatar entry is stored by id. Assets are prefetched only for entries of
                // the current campaign that are in production: two animation versions through
                // GetAnimationKeyList_IFP with no callback, and the version image, damage icon and
                // mana icon as one image list.
                m_MessageGetAvatarUnitTypeList = message as TMessageGetAvatarUnitTypeList;
                foreach (TMessageGetAvatarUnitType messageGetAvatarUnitType in m_MessageGetAvatarUnitTypeList.List)
                {
                    m_DicoIdToAvatarStaticInfo[messageGetAvatarUnitType.IdAvatarUnitType] = messageGetAvatarUnitType.AvatarStaticInfo;
                    if (messageGetAvatarUnitType.AvatarStaticInfo.IdCampaign == TStorageSingleton.GetSingleton().IdCampaign)
                    {
                        if (messageGetAvatarUnitType.AvatarStaticInfo.IsInProd)
                        {
                            this.GetAnimationKeyList_IFP(messageGetAvatarUnitType.AvatarStaticInfo.IdAnimationVer, null);
                            this.GetAnimationKeyList_IFP(messageGetAvatarUnitType.AvatarStaticInfo.IdAnimationVerShoot, null);
                            TList<int> idList = new TList<int>();
                            idList.Add(messageGetAvatarUnitType.AvatarStaticInfo.IdImageVer);
                            idList.Add(messageGetAvatarUnitType.AvatarStaticInfo.DamageIcon);
                            idList.Add(messageGetAvatarUnitType.AvatarStaticInfo.ManaIcon);
                            // Every image this class queues on its own uses
                            // TMsgStructImage.LIMIT_PIXEL. Only outside callers of LoadImageList
                            // choose another limit.
                            LoadImageList(idList, TMsgStructImage.LIMIT_PIXEL);
                        }
                    }
                }

                m_AllConstantReceived = true;
            }
            else if (message is TMessageGetLangageList)
            {
                // Each language is stored by id, and its image id is collected so all language
                // images are queued in a single LoadImageList call.
                TList<int> idList = new TList<int>();
                foreach (Message.I18N.TMsgLangage msgI18NLangage in ((TMessageGetLangageList)message).List)
                {
                    m_DicoIdToLangage[msgI18NLangage.Id] = msgI18NLangage;
                    idList.Add(msgI18NLangage.IdImageVer);
                }

                LoadImageList(idList, TMsgStructImage.LIMIT_PIXEL);
            }
        }

        /// <summary>
        /// Queues the ids both as images at the given pixel limit and as image details, under
        /// CriticalSection, so the two are requested together.
        /// </summary>
        public void LoadImageList(TList<int> idList, int limitPixelSize)
        {
            lock (CriticalSection)
            {
                m_ImageLoader.AddList_IFN(idList, limitPixelSize);
                foreach (int id in idList)
                {
                    m_ImageDetailLoader.Add_IFN(id);
                }
            }
        }

        /// <summary>
        /// Must be called once before OnFrame, CreateDataPack, LoadDataPack or the lookups. It
        /// supplies the four loaders the constructor leaves null, the I18N loading action and the
        /// map interface factory. It then initializes all nine loaders with the same logger.
        /// </summary>
        public void Init(ILog logger, TUnitTypeLoader unitTypeLoader, TAnimationLoader animationLoader, TImageLoader<T, U> imageLoader, TSoundLoader<U, V> soundLoader, Action<string, int> actionToLoadI18NDico, Func<TInterfaceType> funcCreateInterfaceType)
        {
            m_Logger = logger;
            m_UnitTypeLoader = unitTypeLoader;
            m_AnimationLoader = animationLoader;
            m_ImageLoader = imageLoader;
            m_SoundLoader = soundLoader;
            m_ActionToLoadI18NDico = actionToLoadI18NDico;
            m_FuncCreateInterfaceType = funcCreateInterfaceType;

            m_ImageLoader.Init(logger);
            m_SoundLoader.Init(logger);
            m_ImageDetailLoader.Init(logger);
            m_AnimationLoader.Init(logger);
            m_FXLoader.Init(logger);
            m_MapLoader.Init(logger);
            m_DirectoryLoader.Init(logger);
            m_ArtifactLoader.Init(logger);
            m_UnitTypeLoader.Init(logger);
        }

        /// <summary>
        /// Fires the seven constant list requests asynchronously, with this loader as receiver. The
        /// replies are handled in OnMessageReceived in whatever order they arrive, and only the
        /// avatar list reply sets AllConstantReceived.
        /// </summary>
        public void SendInitQueries()
        {
            TMessageGetLangageList getLangageList = new TMessageGetLangageList();
            TStorageSingleton.GetSingleton().SendDataAsync(this, getLangageList);

            TMessageGetUnitTemplateList getUnitTemplateList = new TMessageGetUnitTemplateList();
            TStorageSingleton.GetSingleton().SendDataAsync(this, getUnitTemplateList);

            TMessageGetScenarioTypeList getScenarioTypeList = new TMessageGetScenarioTypeList();
            TStorageSingleton.GetSingleton().SendDataAsync(this, getScenarioTypeList);

            TMessageGetArtifactTypeList getArtifactTypeList = new TMessageGetArtifactTypeList();
            TStorageSingleton.GetSingleton().SendDataAsync(this, getArtifactTypeList);

            Message.Product.TMessageGetProductList messageGetProductList = new Message.Product.TMessageGetProductList();
            TStorageSingleton.GetSingleton().SendDataAsync(this, messageGetProductList);

            Message.Map.TMessageGetResourceList messageGetResourceList = new TMessageGetResourceList();
            TStorageSingleton.GetSingleton().SendDataAsync(this, messageGetResourceList);

            Message.Avatar.TMessageGetAvatarUnitTypeList messageGetAvatarUnitTypeList = new TMessageGetAvatarUnitTypeList();
            TStorageSingleton.GetSingleton().SendDataAsync(this, messageGetAvatarUnitTypeList);
        }

        /// <summary>
        /// Per-frame driver. It flushes fire queries, lets the image loader manage its cache and
        /// performs a requested resend. It then starts a bounded number of image and sound
        /// downloads and sends pending load messages for the other loaders. When every request has
        /// been answered, it finalizes the received elements. Everything after the first call runs
        /// under CriticalSection.
        /// </summary>
        public void OnFrame()
        {
            TStorageSingleton.GetSingleton().SendFireQueries_IFN(false);

            lock (CriticalSection)
            {
                ManageCache();

                // Clearing first drops every element that was received but not yet finalized.
                // ReSend then tells each loader and the query queue to send their requests again.
                if (m_AskReSend == true)
                {
                    m_ElementLoadedListButNotTheirDependencies.Clear();
                    ReSend();
                }

                // Limit the send by frame, to not generate frame freeze
                bool stillPossibleToSend = true;
                {
                    // The cap on image, image group and sound requests in flight is 2 while any of
                    // the other seven loaders has a request sent, and 10 when they are all idle.
                    // For example, with 3 images and 1 group in flight and the others idle, 4 <
                    // 10, so more sends are allowed.
                    int maxParallelDownload = 2;
                    if ((m_ImageDetailLoader.NbSent + m_AnimationLoader.NbSent + m_FXLoader.NbSent + m_MapLoader.NbSent + m_DirectoryLoader.NbSent + m_ArtifactLoader.NbSent + m_UnitTypeLoader.NbSent) == 0)
                    {
                        maxParallelDownload = 10;
                    }
                    // Each pass starts at most one download, preferring single images, then image
                    // groups, then sounds. The loop ends when the in-flight total reaches the cap
                    // or nothing is queued, so it depends on each Send call changing those
                    // counters.
                    while (stillPossibleToSend)
                    {
                        if (m_ImageLoader.NbSent + m_ImageLoader.NbGroupSent + m_SoundLoader.NbSent >= maxParallelDownload)
                        {
                            stillPossibleToSend = false;
                        }
                        else if (m_ImageLoader.NbToLoad > 0)
                        {
                            m_ImageLoader.SendRandomLoad_IFP();
                        }
                        else if (m_ImageLoader.NbGroupToLoad > 0)
                        {
                            m_ImageLoader.SendRandomGroupLoad_IFP();
                        }
                        else if (m_SoundLoader.NbToLoad > 0)
                        {
                            m_SoundLoader.SendRandomLoad_IFP();
                        }
                        else
                        {
                            stillPossibleToSend = false;
                        }
                    }
                }

                // Load requests for the other seven loaders are sent every frame without this cap.
                SendLoadMessages();

                // Finalizing waits until none of the seven non-image loaders has anything queued
                // and their in-flight total equals the number of parked elements. For example,
                // with 2 FX and 1 unit type parked and NbSent summing to 3, the elements are
                // handed over; with 4 sent, the frame waits. When all is idle both sides are 0 and
                // the call only clears an empty list.
                if ((m_ImageDetailLoader.NbToLoad + m_AnimationLoader.NbToLoad + m_FXLoader.NbToLoad + m_MapLoader.NbToLoad + m_DirectoryLoader.NbToLoad + m_ArtifactLoader.NbToLoad + m_UnitTypeLoader.NbToLoad) == 0
                && (m_ImageDetailLoader.NbSent + m_AnimationLoader.NbSent + m_FXLoader.NbSent + m_MapLoader.NbSent + m_DirectoryLoader.NbSent + m_ArtifactLoader.NbSent + m_UnitTypeLoader.NbSent) == m_ElementLoadedListButNotTheirDependencies.Count
                )
                {
                    SendEventsAfterElementLoaded();
                }
            }
        }

        /// <summary>
        /// Hands parked elements to their loaders' OnCacheLoaded in a fixed order: image details,
        /// animations, FX, then unit types in dependency order, then maps.
        /// </summary>
        private void SendEventsAfterElementLoaded()
        {
            if (m_ElementLoadedListButNotTheirDependencies.Count > 0)
            {
                // Separate passes per type keep the order strict. Every image detail is reported
                // before any animation, and every animation before any FX.
                foreach (TCacheElement cacheElement in m_ElementLoadedListButNotTheirDependencies)
                {
                    if (cacheElement is TImageCacheElement)
                    {
                        m_ImageDetailLoader.OnCacheLoaded(cacheElement as TImageCacheElement, (cacheElement as TImageCacheElement).IdVer);
                    }
                }
                foreach (TCacheElement cacheElement in m_ElementLoadedListButNotTheirDependencies)
                {
                    if (cacheElement is TAnimationCacheElement)
                    {
                        m_AnimationLoader.OnCacheLoaded(cacheElement as TAnimationCacheElement, (cacheElement as TAnimationCacheElement).IdVer);
                    }
                }
                foreach (TCacheElement cacheElement in m_ElementLoadedListButNotTheirDependencies)
                {
                    if (cacheElement is TFXCacheElement)
                    {
                        m_FXLoader.OnCacheLoaded(cacheElement as TFXCacheElement, (cacheElement as TFXCacheElement).IdVer);
                    }
                }
            }

            if (m_ElementLoadedListButNotTheirDependencies.Count > 0)
            {
                // Special case for units that need a tree resolution of ODX..., I prefear to make it visible
                TList<TUnitTypeCacheElement> listWaitingForAllDependencies = new TList<TUnitTypeCacheElement>();
                // A unit type is finalized only when CacheContains reports every unit type it
                // depends on.
                foreach (TCacheElement cacheElement in m_ElementLoadedListButNotTheirDependencies)
                {
                    if (cacheElement is TUnitTypeCacheElement)
                    {
                        listWaitingForAllDependencies.Add(cacheElement as TUnitTypeCacheElement);
                    }
                }
                {
                    bool stillSomeElementOk = true;
                    // Each pass finalizes the first ready unit type, removes it and breaks out of
                    // the foreach, because the list was just modified, then starts again. The loop
                    // stops after a pass that finds none ready. For example, with [A, B] parked,
                    // where A waits on an uncached type and B's dependencies are all cached, pass
                    // one skips A and finalizes B, and pass two retries A.
                    while (stillSomeElementOk)
                    {
                        stillSomeElementOk = false;
                        foreach (TUnitTypeCacheElement unitType in listWaitingForAllDependencies)
                        {
                            TList<int> unitTypeDependencies, FXDependencies, yDependencies, aDependencies, bDependencies;
                            unitType.UnitTemplateData.GetDependencies(out unitTypeDependencies, out FXDependencies, out yDependencies, out aDependencies, out bDependencies);
                            bool found = true;
                            foreach (int unitTypeDependency in unitTypeDependencies)
                            {
                                if (m_UnitTypeLoader.CacheContains(unitTypeDependency) == false)
                                {
                                    found = false;
                                }
                            }

                            if (found == true)
                            {
                                stillSomeElementOk = true;

                                unitType.GetOrCreateUnitType();
                                listWaitingForAllDependencies.Remove(unitType);
                                m_UnitTypeLoader.OnCacheLoaded(unitType, unitType.IdVer);
                                break;
                            }
                        }
                    }
                }
            }

            // Maps come last, after the unit types queued by their replies have been handled
            // above.
            if (m_ElementLoadedListButNotTheirDependencies.Count > 0)
            {
                foreach (TCacheElement cacheElement in m_ElementLoadedListButNotTheirDependencies)
                {
                    if (cacheElement is TMapCacheElement)
                    {
                        m_MapLoader.OnCacheLoaded(cacheElement as TMapCacheElement, (cacheElement as TMapCacheElement).IdVer);
                    }
                }
            }
            // The list is emptied even if some unit types were not ready, so those leave it
            // without being finalized. Directory and artifact replies never appear here, because
            // their Register methods call OnCacheLoaded directly.
            m_ElementLoadedListButNotTheirDependencies.Clear();
        }

        /// <summary>
        /// Sums the queued requests of six loaders. Unlike the checks in OnFrame, it leaves out the
        /// unit type loader, as well as the image and sound loaders.
        /// </summary>
        public int NbToLoad
        {
            get
            {
                return m_ImageDetailLoader.NbToLoad + m_AnimationLoader.NbToLoad + m_FXLoader.NbToLoad + m_MapLoader.NbToLoad + m_DirectoryLoader.NbToLoad + m_ArtifactLoader.NbToLoad;
            }
        }

        /// <summary>
        /// Clears the resend flag and asks every loader and the shared query queue to send their
        /// outstanding requests again. OnFrame calls it after AskReSend and clears the pending list
        /// first; a direct call does not clear that list.
        /// </summary>
        public void ReSend()
        {
            m_AskReSend = false;
            m_UnitTypeLoader.AskReSend();
            m_ImageLoader.AskReSend();
            m_SoundLoader.AskReSend();
            m_ImageDetailLoader.AskReSend();
            m_AnimationLoader.AskReSend();
            m_FXLoader.AskReSend();
            m_MapLoader.AskReSend();
            m_DirectoryLoader.AskReSend();
            m_ArtifactLoader.AskReSend();

            TQueryQueue.GetSingleton().ReSendQueries();
        }

        /// <summary>
        /// Each non-image loader sends its own pending requests and is passed this loader. The
        /// order here is fixed, but replies are handled as they arrive.
        /// </summary>
        public void SendLoadMessages()
        {
            m_ImageDetailLoader.SendLoadMessages(this);

            m_AnimationLoader.SendLoadMessages(this);

            m_FXLoader.SendLoadMessages(this);

            m_MapLoader.SendLoadMessages(this);

            m_DirectoryLoader.SendLoadMessages(this);

            m_ArtifactLoader.SendLoadMessages(this);

            m_UnitTypeLoader.SendLoadMessages(this);

        }

        /// <summary>
        /// Only the image loader has cache housekeeping. OnFrame calls this every frame under
        /// CriticalSection.
        /// </summary>
        public void ManageCache()
        {
            m_ImageLoader.ManageCache();
        }

        /// <summary>
        /// Builds a multi-line report under CriticalSection. It contains each loader's debug string
        /// (the image loader twice, with false and true), the total TString size and the query
        /// queue counters. The total line adds the queries sent with a callback to those sent
        /// without one.
        /// </summary>
        public string PrepareDebugText()
        {
            lock (CriticalSection)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" CACHE:");
                sb.Append(m_DirectoryLoader.GetDebugString(false)); sb.AppendLine();
                sb.Append(m_MapLoader.GetDebugString(false)); sb.AppendLine();
                sb.Append(m_UnitTypeLoader.GetDebugString(false)); sb.AppendLine();
                sb.Append(m_FXLoader.GetDebugString(false)); sb.AppendLine();
                sb.Append(m_ArtifactLoader.GetDebugString(false)); sb.AppendLine();
                sb.Append(m_AnimationLoader.GetDebugString(false)); sb.AppendLine();
                sb.Append(m_ImageLoader.GetDebugString(false)); sb.AppendLine();
                sb.Append(m_ImageLoader.GetDebugString(true)); sb.AppendLine();
                sb.Append(m_SoundLoader.GetDebugString(false)); sb.AppendLine();
                sb.Append(m_ImageDetailLoader.GetDebugString(false)); sb.AppendLine();
                sb.AppendLine("TString: " + TString.TotalSize); sb.AppendLine();

                sb.AppendLine(" PENDING QUERIES:");
                sb.AppendLine(" QueryQueue Sent: " + TQueryQueue.GetSingleton().NbPendingQueries);
                sb.AppendLine(" QueryQueue Queued: " + TQueryQueue.GetSingleton().NbQueuedQueries);
                sb.AppendLine(" QueryQueue Waiting: " + TQueryQueue.GetSingleton().NbWaitingCallback);
                sb.AppendLine("");
                sb.AppendLine(" QueryQueue Total: " + (TQueryQueue.GetSingleton().NbTotalQueriesWithCallback + TQueryQueue.GetSingleton().NbTotalQueriesWithoutCallback));

                return sb.ToString();
            }
        }

        /// <summary>
        /// Sums loaded (Second) and total (Third) counts over all eight loaders, and nbReallyLoaded
        /// counts those whose loaded count is 0. It returns 1 when the total is 0, otherwise the
        /// loaded ratio scaled by (7 - nbReallyLoaded) / 7. For example, 30 of 60 loaded with two
        /// loaders at 0 gives 0.5 × 5/7 ≈ 0.357.
        /// </summary>
        public double ProgressSynthetic(out int nbLoaded, out int nbTotal)
        {
            lock (CriticalSection)
            {
                nbLoaded = 0;
                nbTotal = 0;

                int nbReallyLoaded = 0;
                {
                    TTriplet<string, int, int> progressMap = m_MapLoader.GetAdvance();
                    if (progressMap.Second == 0)
                    {
                        nbReallyLoaded++;
                    }
                    nbLoaded += progressMap.Second;
                    nbTotal += progressMap.Third;
                }

                {
                    TTriplet<string, int, int> progressUnitType = m_UnitTypeLoader.GetAdvance();
                    if (progressUnitType.Second == 0)
                    {
                        nbReallyLoaded++;
                    }
                    nbLoaded += progressUnitType.Second;
                    nbTotal += progressUnitType.Third;
                }

                {
                    TTriplet<string, int, int> progressFX = m_FXLoader.GetAdvance();
                    if (progressFX.Second == 0)
                    {
                        nbReallyLoaded++;
                    }
                    nbLoaded += progressFX.Second;
                    nbTotal += progressFX.Third;
                }

                {
                    TTriplet<string, int, int> progressAnimation = m_AnimationLoader.GetAdvance();
                    if (progressAnimation.Second == 0)
                    {
                        nbReallyLoaded++;
                    }
                    nbLoaded += progressAnimation.Second;
                    nbTotal += progressAnimation.Third;
                }

                {
                    TTriplet<string, int, int> progressImageDetail = m_ImageDetailLoader.GetAdvance();
                    if (progressImageDetail.Second == 0)
                    {
                        nbReallyLoaded++;
                    }
                    nbLoaded += progressImageDetail.Second;
                    nbTotal += progressImageDetail.Third;
                }

                {
                    TTriplet<string, int, int> progressArtifact = m_ArtifactLoader.GetAdvance();
                    if (progressArtifact.Second == 0)
                    {
                        nbReallyLoaded++;
                    }
                    nbLoaded += progressArtifact.Second;
                    nbTotal += progressArtifact.Third;
                }
                {
                    TTriplet<string, int, int> progressImage = m_ImageLoader.GetAdvance();
                    if (progressImage.Second == 0)
                    {
                        nbReallyLoaded++;
                    }
                    nbLoaded += progressImage.Second;
                    nbTotal += progressImage.Third;
                }

                {
                    TTriplet<string, int, int> progressSound = m_SoundLoader.GetAdvance();
                    if (progressSound.Second == 0)
                    {
                        nbReallyLoaded++;
                    }
                    nbLoaded += progressSound.Second;
                    nbTotal += progressSound.Third;
                }

                if (nbTotal == 0)
                {
                    return 1;
                }
                return (double)nbLoaded / nbTotal * ((7 - nbReallyLoaded) / 7.0);
            }
        }

        /// <summary>
        /// Returns one progress triple per loader, taken together under CriticalSection, in the
        /// fixed order map, unit type, FX, animation, image detail, artifact, image, sound.
        /// </summary>
        public TList<TTriplet<string, int, int>> Progress()
        {
            lock (CriticalSection)
            {
                return new TList<TTriplet<string, int, int>>
                {
                    m_MapLoader.GetAdvance(),
                    m_UnitTypeLoader.GetAdvance(),
                    m_FXLoader.GetAdvance(),
                    m_AnimationLoader.GetAdvance(),
                    m_ImageDetailLoader.GetAdvance(),
                    m_ArtifactLoader.GetAdvance(),
                    m_ImageLoader.GetAdvance(),
                    m_SoundLoader.GetAdvance()
                };
            }
        }

        /// <summary>
        /// With visualElementsLoadNeeded, loading counts as finished only when images, image
        /// groups, image details and animations have nothing queued or in flight, sounds are idle
        /// or not needed, and the five other loaders report idle. Without it, only the unit type,
        /// map, FX, directory, artifact and, if needed, sound loaders are consulted.
        /// </summary>
        public bool IsDuringLoading(bool visualElementsLoadNeeded, bool soundsNeeded)
        {
            lock (CriticalSection)
            {
                if (visualElementsLoadNeeded)
                {
                    int downloadNumber = m_ImageLoader.NbToLoad + m_ImageLoader.NbGroupToLoad + m_ImageLoader.NbGroupSent
                                                                                           + m_ImageDetailLoader.NbToLoad + m_ImageDetailLoader.NbSent
                                                                                           + m_AnimationLoader.NbToLoad + m_AnimationLoader.NbSent;

                    if ((downloadNumber == 0)
                    && (!soundsNeeded || !m_SoundLoader.IsDuringLoading())
                    && !m_DirectoryLoader.IsDuringLoading()
                    && !m_ArtifactLoader.IsDuringLoading()
                    && !m_UnitTypeLoader.IsDuringLoading()
                    && !m_FXLoader.IsDuringLoading()
                    && !m_MapLoader.IsDuringLoading()
                    )
                    {
                        // Reached only when everything else is idle, so the answer rests solely on
                        // single image downloads still in flight.
                        return m_ImageLoader.NbSent > 0;
                    }

                    return true;
                }

                return m_UnitTypeLoader.IsDuringLoading() ||
                    (soundsNeeded && m_SoundLoader.IsDuringLoading()) ||
                    m_MapLoader.IsDuringLoading() ||
                    m_FXLoader.IsDuringLoading() ||
                    m_DirectoryLoader.IsDuringLoading() ||
                    m_ArtifactLoader.IsDuringLoading();
            }
        }

        /// <summary>
        /// Parks the animation and queues an image detail for each key's image version. The keys'
        /// images are requested in one batch when there are two or more, on their own when there is
        /// exactly one, and not at all when there are no keys.
        /// </summary>
        private void RegisterAnimationInCacheAndAskForDependencies(TMessageGetAnimation messageGetAnimation)
        {
            AddReceivedCacheElement_IFN(new TAnimationCacheElement(
                messageGetAnimation.IdAnimationVer,
                messageGetAnimation.AnimationId,
                messageGetAnimation.AnimationVersion,
                messageGetAnimation.Keys,
                messageGetAnimation.Name,
                messageGetAnimation.KeyWords,
                messageGetAnimation.IdUser,
                messageGetAnimation.IsPingPong));
            TList<int> newImageDetailToBeLoaded = new TList<int>();
            for (int i = 0; i < messageGetAnimation.Keys.Count; i++)
            {
                Message.Animation.TMsgStructAnimationKey key = messageGetAnimation.Keys[i];
                newImageDetailToBeLoaded.Add(key.MessageIdVerIdVer.IdVer);
                m_ImageDetailLoader.Add_IFN(key.MessageIdVerIdVer.IdVer);

            }
            if (newImageDetailToBeLoaded.Count > 1)
            {
                m_ImageLoader.AddList_IFN(newImageDetailToBeLoaded, TMsgStructImage.LIMIT_PIXEL);
            }
            else if (newImageDetailToBeLoaded.Count == 1)
            {
                m_ImageLoader.Add_IFN(newImageDetailToBeLoaded[0], TMsgStructImage.LIMIT_PIXEL, true);
            }
        }

        private void RegisterImageDetailInCacheAndAskForDependencies(TMessageGetImageDetail messageGetImageDetail)
        {
            // Image details have no further dependencies. The rectangle and size come straight
            // from the reply.
            TRectInt rect = new TRectInt(messageGetImageDetail.RectX, messageGetImageDetail.RectY, messageGetImageDetail.RectWidth, messageGetImageDetail.RectHeight);

            AddReceivedCacheElement_IFN(new TImageCacheElement(messageGetImageDetail.ImageVerId, messageGetImageDetail.ImageId, messageGetImageDetail.ImageVersion
            , messageGetImageDetail.Name, messageGetImageDetail.KeyWords, messageGetImageDetail.IdUser
            , messageGetImageDetail.A, messageGetImageDetail.R, messageGetImageDetail.G, messageGetImageDetail.B
            , messageGetImageDetail.SizeX, messageGetImageDetail.SizeY, rect
            ));
        }

        /// <summary>
        /// Deserializes the FX through ODX and keeps the first object as its command, which is null
        /// if that object is not a TCommand. Dependencies are queued only for ids above 0, so 0 in
        /// a field means that kind is absent. Images go to both the image and image detail loaders;
        /// animations and sounds go to their own loaders.
        /// </summary>
        private void RegisterFXInCacheAndAskForDependencies(TMessageGetFX messageGetFX)
        {
            TList<string> modnameList;
            TList<TSuper> objList = TODX.GetSingleton().DeserializeObjectListFromString(messageGetFX.SerializedFX, out modnameList, new TODXSerializer(TODX.GetSingleton(), true));
            AddReceivedCacheElement_IFN(new TFXCacheElement(
                messageGetFX.IdFXVer,
                messageGetFX.FXId,
                messageGetFX.FXVersion,
                objList[0] as TCommand,
                messageGetFX.Name,
                messageGetFX.KeyWords,
                messageGetFX.IdUser,
                messageGetFX.IdImageVer));
            foreach (TMsgStructFXDepend dependency in messageGetFX.Depends)
            {
                if (dependency.IdImageVer > 0)
                {
                    m_ImageLoader.Add_IFN(dependency.IdImageVer, TMsgStructImage.LIMIT_PIXEL, false);
                    m_ImageDetailLoader.Add_IFN(dependency.IdImageVer);
                }

                if (dependency.IdAnimationVer > 0)
                {
                    m_AnimationLoader.Add_IFN(dependency.IdAnimationVer);
                }

                if (dependency.IdSoundVer > 0)
                {
                    m_SoundLoader.Add_IFN(dependency.IdSoundVer);
                }
            }
        }

        /// <summary>
        /// Builds the cache element from the template named in the reply, found in
        /// DicoUnitTemplateFromName. It then queues every unit type, FX, artifact, image and sound
        /// listed by the unit type data. Images are queued in both the image and image detail
        /// loaders.
        /// </summary>
        private void RegisterUnitTypeInCacheAndAskForDependencies(TMessageGetUnitType messageGetUnitType)
        {
            Message.Unit.TMsgStructUnitTemplate unitTemplate = DicoUnitTemplateFromName[messageGetUnitType.UnitTemplate.Name];
            TUnitTypeCacheElement unitTypeCache = m_UnitTypeLoader.CreateUnitTypeCacheElement(unitTemplate, messageGetUnitType, this);
            AddReceivedCacheElement_IFN(unitTypeCache);

            // Ask to load dependencies
            TList<int> unitTypeIdVerList, FXIdVerList, imageIdVerList, soundIdVerList, artifactIdVerList;
            messageGetUnitType.Data.GetDependencies(out unitTypeIdVerList, out FXIdVerList, out imageIdVerList, out soundIdVerList, out artifactIdVerList);
            foreach (int unitTypeIdVer in unitTypeIdVerList)
            {
                m_UnitTypeLoader.Add_IFN(unitTypeIdVer);
            }
            foreach (int FXIdVer in FXIdVerList)
            {
                m_FXLoader.Add_IFN(FXIdVer);
            }
            foreach (int idArtifact in artifactIdVerList)
            {
                m_ArtifactLoader.Add_IFN(idArtifact);
            }
            foreach (int imageIdVer in imageIdVerList)
            {
                m_ImageLoader.Add_IFN(imageIdVer, TMsgStructImage.LIMIT_PIXEL, false);
                m_ImageDetailLoader.Add_IFN(imageIdVer);
            }
            foreach (int soundIdVer in soundIdVerList)
            {
                m_SoundLoader.Add_IFN(soundIdVer);
            }
        }

        /// <summary>
        /// Queues the dependencies ODX reports for an object of any serialized type, using its
        /// runtime type; a null object queues nothing. Maps, unit types, FX, images (in both image
        /// loaders), sounds and artifacts are sent to their loaders.
        /// </summary>
        private void LoadDependencies_IFN(TSuper super)
        {
            if (super != null)
            {
                TODXTypeData odxTypeData = TODX.GetSingleton().GetTypeData(super.GetType());
                TList<int> mapEntityIdList, unitTypeIdList, FXIdList, aIdList, imageIdList, soundList, artifactIdList;
                odxTypeData.GetDependencies(super, out mapEntityIdList, out unitTypeIdList, out FXIdList, out aIdList, out imageIdList, out soundList, out artifactIdList);
                foreach (int mapEntityId in mapEntityIdList)
                {
                    m_MapLoader.Add_IFN(mapEntityId);
                }
                foreach (int unitTypeIdVer in unitTypeIdList)
                {
                    m_UnitTypeLoader.Add_IFN(unitTypeIdVer);
                }
                foreach (int FXIdVer in FXIdList)
                {
                    m_FXLoader.Add_IFN(FXIdVer);
                }
                foreach (int imageIdVer in imageIdList)
                {
                    m_ImageLoader.Add_IFN(imageIdVer, TMsgStructImage.LIMIT_PIXEL, false);
                    m_ImageDetailLoader.Add_IFN(imageIdVer);
                }
                foreach (int soundIdVer in soundList)
                {
                    m_SoundLoader.Add_IFN(soundIdVer);
                }
                foreach (int idArtifact in artifactIdList)
                {
                    m_ArtifactLoader.Add_IFN(idArtifact);
                }
            }
        }

        /// <summary>
        /// The unit types listed by the map are queued before the element is built. The same ids
        /// are stored in the element for EnsureAllUnitTypeOfMapAreLoaded and
        /// EnsureAllUnitTypeOfMapAreCreated. Each map gets a fresh TInterfaceType from the Init
        /// factory, and the world command's own dependencies are queued afterwards.
        /// </summary>
        private void RegisterMapInCacheAndAskForDependencies(TMessageGetMap messageGetMap)
        {
            TList<int> unitTypeIdVerList = new TList<int>(messageGetMap.UsedUnitTypesIdVer.Count);
            foreach (Message.Common.TMsgStructInt unitTypeIdVer in messageGetMap.UsedUnitTypesIdVer)
            {
                unitTypeIdVerList.Add(unitTypeIdVer.Integer);
                m_UnitTypeLoader.Add_IFN(unitTypeIdVer.Integer);
            }

            AddReceivedCacheElement_IFN(new TMapCacheElement(
                messageGetMap.Size,
                messageGetMap.CompressedSavedWorldMain,
                messageGetMap.CompressedSavedWorldNeutral,
                messageGetMap.CompressedMinimap,
                messageGetMap.IdImageVer,
                messageGetMap.LimitPixel,
                unitTypeIdVerList,
                messageGetMap.IdMapVer,
                messageGetMap.Id,
                messageGetMap.Version,
                messageGetMap.Name,
                messageGetMap.KeyWords,
                messageGetMap.IdUser,
                TScenarioType.RetrieveScenarioTypeFromId(messageGetMap.IdScenarioType),
                m_FuncCreateInterfaceType.Invoke(),
                messageGetMap.NeedsUnit,
                messageGetMap.MapConfiguration,
                messageGetMap.WorldCommand,
                messageGetMap.IsValidated));

            LoadDependencies_IFN(messageGetMap.WorldCommand);
        }

        /// <summary>
        /// Directories are handed to their loader at once, keyed by id, page index and filter, and
        /// are never parked. The lock re-enters the one OnMessageReceived already holds.
        /// </summary>
        private void RegisterDirectoryInCacheAndAskForDependencies(TMessageGetDirectory messageGetDirectory)
        {
            lock (CriticalSection)
            {
                m_DirectoryLoader.OnCacheLoaded(messageGetDirectory, messageGetDirectory.Id, messageGetDirectory.PageIndice, messageGetDirectory.AssetFilter);
            }
        }

        /// <summary>
        /// Copies the reply's I18N key id onto the artifact before caching it, then queues the
        /// artifact's dependencies and its own image. Like directories, artifacts reach their
        /// loader at once without being parked.
        /// </summary>
        private void RegisterArtifactInCacheAndAskForDependencies(TMessageGetArtifact messageGetArtifact)
        {
            lock (CriticalSection)
            {
                messageGetArtifact.Artifact.IdI18NKey = messageGetArtifact.IdI18NKey;
                m_ArtifactLoader.OnCacheLoaded(messageGetArtifact.Artifact, messageGetArtifact.Id);
            }
            TList<int> unitTypeIdList, FXIdList, imageIdList, soundList, artifactIdList;

            messageGetArtifact.Artifact.GetDependencies(out unitTypeIdList, out FXIdList, out imageIdList, out soundList, out artifactIdList);
            foreach (int unitTypeId in unitTypeIdList)
            {
                m_UnitTypeLoader.Add_IFN(unitTypeId);
            }
            foreach (int FXIdVer in FXIdList)
            {
                m_FXLoader.Add_IFN(FXIdVer);
            }
            foreach (int imageIdVer in imageIdList)
            {
                m_ImageLoader.Add_IFN(imageIdVer, TMsgStructImage.LIMIT_PIXEL, false);
                m_ImageDetailLoader.Add_IFN(imageIdVer);
            }
            foreach (int soundIdVer in soundList)
            {
                m_SoundLoader.Add_IFN(soundIdVer);
            }
            foreach (int idArtifact in artifactIdList)
            {
                m_ArtifactLoader.Add_IFN(idArtifact);
            }

            m_ImageLoader.Add_IFN(messageGetArtifact.Artifact.IdImageVer, TMsgStructImage.LIMIT_PIXEL, false);
            m_ImageDetailLoader.Add_IFN(messageGetArtifact.Artifact.IdImageVer);
        }

        /// <summary>
        /// Ignores an element whose exact runtime type and IdVer match one already parked, found by
        /// a linear scan. For example, a second TFXCacheElement with IdVer 7 is dropped, while a
        /// TImageCacheElement with IdVer 7 is still added.
        /// </summary>
        private void AddReceivedCacheElement_IFN(TCacheElement cacheElement)
        {
            foreach (TCacheElement elem in m_ElementLoadedListButNotTheirDependencies)
            {
                if (elem.GetType() == cacheElement.GetType()
                && cacheElement.IdVer == elem.IdVer
                )
                {
                    return;
                }
            }
            m_ElementLoadedListButNotTheirDependencies.Add(cacheElement);
        }

        /// <summary>
        /// Expects the FX to be cached already: it passes no callback and reads Command straight
        /// from the returned element.
        /// </summary>
        public TCommand GetFX(int idFXVer)
        {
            TFXCacheElement fxCacheElement = GetFX_IFP(idFXVer, null);
            return fxCacheElement.Command;
        }

        public TFXCacheElement GetFX_IFP(int idFXVer, IOnFXLoaded onFXLoaded = null)
        {
            lock (CriticalSection)
            {
                return m_FXLoader.GetCacheElement_IFP(idFXVer, onFXLoaded);
            }
        }

        /// <summary>
        /// Returns the animation's SortedArray. Like GetFX, it passes no callback and expects the
        /// animation to be cached already.
        /// </summary>
        public Message.Animation.TStructAnimationKey[] GetAnimation(int idAnimationVer)
        {
            TAnimationCacheElement animationCacheElement = GetAnimationKeyList_IFP(idAnimationVer, null);
            return animationCacheElement.SortedArray;
        }

        public TAnimationCacheElement GetAnimationKeyList_IFP(int idAnimationVer, IOnAnimationLoaded onAnimationLoaded)
        {
            lock (CriticalSection)
            {
                return m_AnimationLoader.GetCacheElement_IFP(idAnimationVer, onAnimationLoaded);
            }
        }

        public TImageCacheElement GetImageDetail_IFP(int idImageVer, IOnImageDetailLoaded onImageLoaded)
        {
            lock (CriticalSection)
            {
                return m_ImageDetailLoader.GetCacheElement_IFP(idImageVer, onImageLoaded);
            }
        }

        /// <summary>
        /// Searches the stored avatar list reply linearly and returns null when no entry has the
        /// id. m_DicoIdToAvatarStaticInfo holds the same data by id. This is valid only after that
        /// reply has arrived.
        /// </summary>
        public TAvatarStaticInfo GetAvatarStaticInfo(int idAvatarUnitType)
        {
            foreach (TMessageGetAvatarUnitType messageGetAvatarUnitType in m_MessageGetAvatarUnitTypeList.List)
            {
                if (messageGetAvatarUnitType.IdAvatarUnitType == idAvatarUnitType)
                {
                    return messageGetAvatarUnitType.AvatarStaticInfo;
                }
            }
            return null;
        }

        public string GetI18NValue(int id18nKey, params object[] args)
        {
            Message.I18N.TMsgI18NDicoItem msgI18NDico;
            if (m_DicoI18NById[CurrentLangageId].TryGetValue(id18nKey, out msgI18NDico) == true)
            {
                string s;
                try
                {
                    s = string.Format(CultureInfo.InvariantCulture, msgI18NDico.Value, args);
                }
                catch (Exception ex)
                {
                    s = THelperException.TraceException(ex);
                }
                // CampaignMask is tested bitwise against the campaign id. Mask 6 with campaign 2
                // gives 2, so no message is sent; with campaign 1 it gives 0, and the assignment
                // message is fired.
                if ((msgI18NDico.CampaignMask & TStorageSingleton.GetSingleton().IdCampaign) == 0)
                {
                    Message.I18N.TMessageAssignI18NToCampaignAsync messageAssignI18NToCampaignAsync = new Message.I18N.TMessageAssignI18NToCampaignAsync();
                    messageAssignI18NToCampaignAsync.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
                    messageAssignI18NToCampaignAsync.IdI18N = msgI18NDico.Id;
                    TStorageSingleton.GetSingleton().FireMessageAsync(messageAssignI18NToCampaignAsync);
                }
                if (msgI18NDico.IsOK == true)
                {
                    return s;
                }

                if (TStorageSingleton.GetSingleton().MsgStructUserDetail.IsAdmin)
                {
                    return "@" + msgI18NDico.Id + "@" + s;
                }
                return s;
            }
            // For an unknown id, the campaign assignment is fired for it, and "@" followed by the
            // id is both returned and stored as an OK placeholder. Later calls for id 42 find the
            // placeholder and return @42 without a prefix. Because the placeholder's mask is 0,
            // each such call fires the assignment message again.
            Message.I18N.TMessageAssignI18NToCampaignAsync messageAssignI18NToCampaignAsync0 = new Message.I18N.TMessageAssignI18NToCampaignAsync();
            messageAssignI18NToCampaignAsync0.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
            messageAssignI18NToCampaignAsync0.IdI18N = id18nKey;
            TStorageSingleton.GetSingleton().FireMessageAsync(messageAssignI18NToCampaignAsync0);

            string message = "@" + id18nKey;

            // Insert a placeholder
            m_DicoI18NById[CurrentLangageId][id18nKey] = new Message.I18N.TMsgI18NDicoItem();
            m_DicoI18NById[CurrentLangageId][id18nKey].IsOK = true;
            m_DicoI18NById[CurrentLangageId][id18nKey].Key = "";
            m_DicoI18NById[CurrentLangageId][id18nKey].Value = message;
            m_DicoI18NById[CurrentLangageId][id18nKey].CampaignMask = 0;

            return message;
        }

        /// <summary>
        /// The pattern is trimmed to match the trimmed keys stored by RegisterI18NDico. A hit is
        /// formatted, after the optional display transform, and handled like the id-based overload.
        /// </summary>
        public string GetI18NValue(bool IsTranslated, string I18NPattern, params object[] I18NParameterList)
        {
            I18NPattern = I18NPattern.Trim();

            Message.I18N.TMsgI18NDicoItem msgI18NDico;
            if (m_DicoI18NByKey[CurrentLangageId].TryGetValue(I18NPattern, out msgI18NDico) == true)
            {
                string s;
                try
                {
                    if (FuncTransformStringToBeDisplayedOrNull != null)
                    {
                        s = string.Format(CultureInfo.InvariantCulture, FuncTransformStringToBeDisplayedOrNull.Invoke(msgI18NDico.Value), I18NParameterList);
                    }
                    else
                    {
                        s = string.Format(CultureInfo.InvariantCulture, msgI18NDico.Value, I18NParameterList);
                    }
                }
                catch (Exception ex)
                {
                    s = THelperException.TraceException(ex);
                }
                if ((msgI18NDico.CampaignMask & TStorageSingleton.GetSingleton().IdCampaign) == 0)
                {
                    Message.I18N.TMessageAssignI18NToCampaignAsync messageAssignI18NToCampaignAsync = new Message.I18N.TMessageAssignI18NToCampaignAsync();
                    messageAssignI18NToCampaignAsync.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
                    messageAssignI18NToCampaignAsync.IdI18N = msgI18NDico.Id;
                    TStorageSingleton.GetSingleton().FireMessageAsync(messageAssignI18NToCampaignAsync);
                }

                if (msgI18NDico.IsOK == true)
                {
                    return s;
                }

                if (TStorageSingleton.GetSingleton().MsgStructUserDetail.IsAdmin)
                {
                    return "@" + msgI18NDico.Id + "@" + s;
                }
                return s;
            }
            // For an unknown pattern, a create-entry request is sent with the pattern, its core
            // format from ExtractCoreFormat, the IsTranslated flag and the campaign. The pattern
            // itself is then formatted as the result, with an "@" prefix for admins.
            string stringFormat;
            THelperStringFormat.ExtractCoreFormat(I18NPattern, out stringFormat);

            Message.I18N.TMessageCreateI18NEntry_IFNAsync messageCreateI18NEntry_IFNAsync = new Message.I18N.TMessageCreateI18NEntry_IFNAsync();
            messageCreateI18NEntry_IFNAsync.Entry = I18NPattern;
            messageCreateI18NEntry_IFNAsync.IsFromCode = IsTranslated;
            messageCreateI18NEntry_IFNAsync.StringFormat = stringFormat;
            messageCreateI18NEntry_IFNAsync.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
            TStorageSingleton.GetSingleton().SendDataAsync(this, messageCreateI18NEntry_IFNAsync);

            string value;
            try
            {
                value = string.Format(CultureInfo.InvariantCulture, I18NPattern, I18NParameterList);
            }
            catch (Exception ex)
            {
                value = THelperException.TraceException(ex);
            }

            if (TStorageSingleton.GetSingleton().MsgStructUserDetail.IsAdmin)
            {
                value = "@" + value;
            }

            // The pattern is stored as an OK placeholder whose value is the raw pattern. A later
            // call formats it through the display transform without the admin prefix. Because the
            // mask is 0, that call fires the campaign assignment each time.
            m_DicoI18NByKey[CurrentLangageId][I18NPattern] = new Message.I18N.TMsgI18NDicoItem();
            m_DicoI18NByKey[CurrentLangageId][I18NPattern].IsOK = true;
            m_DicoI18NByKey[CurrentLangageId][I18NPattern].Key = I18NPattern;
            m_DicoI18NByKey[CurrentLangageId][I18NPattern].Value = I18NPattern;
            m_DicoI18NByKey[CurrentLangageId][I18NPattern].CampaignMask = 0;

            return value;
        }

        /// <summary>
        /// Stores the callback that RegisterI18NDico invokes, then calls the action from Init. Init
        /// must therefore precede this call, and this call must precede RegisterI18NDico.
        /// </summary>
        public void LoadI18NLangageDico(string code2, int i18nhash, Action onI18NDicoReceivedAction)
        {
            m_OnI18NDicoReceivedAction = onI18NDicoReceivedAction;
            m_ActionToLoadI18NDico(code2, i18nhash);
        }

        /// <summary>
        /// Rebuilds both I18N maps from every language in the message, trimming each key first.
        /// Within a language, a later item with the same key or id replaces the earlier one.
        /// Finally, it invokes the callback stored by LoadI18NLangageDico.
        /// </summary>
        public void RegisterI18NDico(Message.I18N.TMessageI18NDico messageI18NDico)
        {
            m_DicoI18NByKey = new TDictionary<int, TDictionary<TString, Message.I18N.TMsgI18NDicoItem>>();
            m_DicoI18NById = new TDictionary<int, TDictionary<int, Message.I18N.TMsgI18NDicoItem>>();
            foreach (Message.I18N.TI18NDico i18nDico in messageI18NDico.ListOfAllLanguages)
            {
                m_DicoI18NByKey[i18nDico.IdLangage] = new TDictionary<TString, Message.I18N.TMsgI18NDicoItem>();
                m_DicoI18NById[i18nDico.IdLangage] = new TDictionary<int, Message.I18N.TMsgI18NDicoItem>();
                foreach (Message.I18N.TMsgI18NDicoItem msgI18NDicoItem in i18nDico.List)
                {
                    msgI18NDicoItem.Key = msgI18NDicoItem.Key.Trim();
                    m_DicoI18NByKey[i18nDico.IdLangage][msgI18NDicoItem.Key] = msgI18NDicoItem;
                    m_DicoI18NById[i18nDico.IdLangage][msgI18NDicoItem.Id] = msgI18NDicoItem;
                }
            }

            m_OnI18NDicoReceivedAction.Invoke();
        }

        public System.Collections.Generic.ICollection<TArtifact> GetAllLoadedArtifact()
        {
            lock (CriticalSection)
            {
                return m_ArtifactLoader.GetAllLoadedElements();
            }
        }

        public TArtifact GetArtifact_IFP(int idArtifact, IOnArtifactLoaded onArtifactLoaded)
        {
            lock (CriticalSection)
            {
                return m_ArtifactLoader.GetCacheElement_IFP(idArtifact, onArtifactLoaded);
            }
        }

        /// <summary>
        /// Both GetArtifact and the one-argument GetArtifact_IFP pass no callback to the
        /// two-argument overload.
        /// </summary>
        public TArtifact GetArtifact(int idArtifact)
        {
            return GetArtifact_IFP(idArtifact, null);
        }

        public TArtifact GetArtifact_IFP(int idArtifact)
        {
            return GetArtifact_IFP(idArtifact, null);
        }

        public void EmptyArtifactCache(int idArtifact)
        {
            lock (CriticalSection)
            {
                m_ArtifactLoader.ClearCache_IFN(idArtifact);
            }
        }

        /// <summary>
        /// Reads the resource map filled by the resource list reply without taking CriticalSection,
        /// and returns null for an unknown id.
        /// </summary>
        public TResource GetResource_IFP(int id)
        {
            TResource resource;
            if (m_DicoIdToResource.TryGetValue(id, out resource))
            {
                return resource;
            }
            return null;
        }

        public void EmptyDirectoryCache(int idDirectory)
        {
            lock (CriticalSection)
            {
                m_DirectoryLoader.ClearCache_IFN(idDirectory);
            }
        }

        /// <summary>
        /// Directory pages are addressed by id, page index and asset filter together, matching how
        /// RegisterDirectoryInCacheAndAskForDependencies stores them.
        /// </summary>
        public TMessageGetDirectory GetDirectory_IFP(int idDirectory, int pageIndice, Message.Directory.TAssetFilter assetFilter, IOnDirectoryLoaded onDirectoryLoaded)
        {
            lock (CriticalSection)
            {
                return m_DirectoryLoader.GetCacheElement_IFP(idDirectory, pageIndice, assetFilter, onDirectoryLoaded);
            }
        }

        /// <summary>
        /// True only when GetUnitType_IFP returns the unit type and, recursively, every unit type
        /// it depends on. All dependencies are checked even after one fails. For example, A
        /// depending on B and C, with B returned and free of dependencies but C not returned, gives
        /// false.
        /// </summary>
        private bool IsUnitTypeLoaded(int idUnitTypeVer)
        {
            TUnitTypeCacheElement cacheElement = GetUnitType_IFP(idUnitTypeVer, null);
            if (cacheElement != null)
            {
                TList<int> unitTypeListDependency, FXListDependency, mapEntityDependency, aIdDependency, bIdDependency;
                cacheElement.UnitTemplateData.GetDependencies(out unitTypeListDependency, out FXListDependency, out mapEntityDependency, out aIdDependency, out bIdDependency);

                bool allLoaded = true;
                foreach (int idUnitTypeDependency in unitTypeListDependency)
                {
                    if (IsUnitTypeLoaded(idUnitTypeDependency) == false)
                    {
                        allLoaded = false;
                    }
                }
                return allLoaded;
            }
            return false;
        }

        /// <summary>
        /// The map's unit type list and the extra ids are merged in a set, so shared ids are
        /// checked once, and every one must pass IsUnitTypeLoaded. The map must already be cached,
        /// because its element is read directly.
        /// </summary>
        public bool EnsureAllUnitTypeOfMapAreLoaded(int idMapVer, TList<int> additionalUnitTypeVerIdList)
        {
            TMapCacheElement mapCacheElement = GetMap_IFP(idMapVer, null);
            TSet<int> unitTypeVerIdList = new TSet<int>();
            unitTypeVerIdList.UnionWith(mapCacheElement.UnitTypeVerIdList);
            unitTypeVerIdList.UnionWith(additionalUnitTypeVerIdList);

            bool allUnitTypeLoaded = true;
            foreach (int idUnitTypeWithoutDependency in unitTypeVerIdList)
            {
                if (IsUnitTypeLoaded(idUnitTypeWithoutDependency) == false)
                {
                    allUnitTypeLoaded = false;
                }
            }
            return allUnitTypeLoaded;
        }

        /// <summary>
        /// Creates the map's unit types, plus the extra ids, in dependency order. Each pass scans
        /// the remaining set. The first type whose unit type dependencies are all created is built
        /// and moved to the treated set. A type with untreated dependencies adds them to the
        /// remaining set. Every change breaks the scan and restarts it, so the set is never
        /// enumerated after being modified.
        /// </summary>
        public void EnsureAllUnitTypeOfMapAreCreated(int idMapVer, TList<int> additionalUnitTypeVerIdList)
        {
            TMapCacheElement mapCacheElement = GetMap_IFP(idMapVer, null);
            TSet<int> unitTypeVerIdListTotreatRemains = new TSet<int>();
            TSet<int> unitTypeVerIdListAlreadyTreated = new TSet<int>();
            unitTypeVerIdListTotreatRemains.UnionWith(mapCacheElement.UnitTypeVerIdList);
            unitTypeVerIdListTotreatRemains.UnionWith(additionalUnitTypeVerIdList);

            while (unitTypeVerIdListTotreatRemains.Count > 0)
            {
                foreach (int idUnitTypeVer in unitTypeVerIdListTotreatRemains)
                {
                    TUnitTypeCacheElement cacheElement = GetUnitType_IFP(idUnitTypeVer, null);
                    TList<int> unitTypeListDependency, FXListDependency, mapEntityDependency, aIdDependency, bIdDependency;
                    cacheElement.UnitTemplateData.GetDependencies(out unitTypeListDependency, out FXListDependency, out mapEntityDependency, out aIdDependency, out bIdDependency);

                    TList<int> listNotYetTreated = new TList<int>();
                    foreach (int idUnitTypeDependency in unitTypeListDependency)
                    {
                        if (!unitTypeVerIdListAlreadyTreated.Contains(idUnitTypeDependency))
                        {
                            listNotYetTreated.Add(idUnitTypeDependency);
                        }
                    }

                    // For example, with remaining {A} and A depending on B, A adds B and the scan
                    // restarts. B has no dependencies and is created. Then A's dependency is
                    // treated, A is created, and the set is empty.
                    if (listNotYetTreated.Count == 0)
                    {
                        cacheElement.GetOrCreateUnitType();
                        unitTypeVerIdListTotreatRemains.Remove(idUnitTypeVer);
                        unitTypeVerIdListAlreadyTreated.Add(idUnitTypeVer);
                        break;
                    }
                    else
                    {
                        int oldCount = unitTypeVerIdListTotreatRemains.Count;
                        unitTypeVerIdListTotreatRemains.UnionWith(listNotYetTreated);
                        int newCount = unitTypeVerIdListTotreatRemains.Count;
                        // When every untreated dependency is already in the set, nothing changed,
                        // so the scan moves on to the next type.
                        if (newCount != oldCount)
                        {
                            break;
                        }
                    }
                }
            }
        }

        public TMapCacheElement GetMap_IFP(int idMapVer, IOnMapLoaded onMapLoaded)
        {
            lock (CriticalSection)
            {
                return m_MapLoader.GetCacheElement_IFP(idMapVer, onMapLoaded);
            }
        }

        /// <summary>
        /// The map must be cached. The save world is decompressed on each call, and the map's
        /// scenario type builds the game slots from it.
        /// </summary>
        public void RetrieveMap(int idMapVer, out TVector2D size, out TSaveWorld saveWorld, out TScenarioType scenarioType, out TWorldCommand worldCommand, out TList<TGameSlot> gameSlotList)
        {
            TMapCacheElement mapCacheElement = GetMap_IFP(idMapVer, null);
            size = mapCacheElement.Size;
            saveWorld = mapCacheElement.DecompressSaveWorld();
            scenarioType = mapCacheElement.ScenarioType;
            worldCommand = mapCacheElement.WorldCommand;
            gameSlotList = mapCacheElement.ScenarioType.CreateGameSlotList(saveWorld);
        }

        /// <summary>
        /// Expects the unit type to be cached, because it passes no callback and uses the returned
        /// element directly.
        /// </summary>
        public TUnitType GetUnitType(int idUnitTypeVer)
        {
            TUnitTypeCacheElement cacheElement = GetUnitType_IFP(idUnitTypeVer, null);

            TUnitType unitType = cacheElement.GetOrCreateUnitType();
            return unitType;
        }

        public TUnitTypeCacheElement GetUnitType_IFP(int idUnitTypeVer, IOnUnitTypeLoaded onUnitTypeLoaded = null)
        {
            lock (CriticalSection)
            {
                return m_UnitTypeLoader.GetCacheElement_IFP(idUnitTypeVer, onUnitTypeLoaded);
            }
        }

        public TSoundCacheElement GetOrCreateSound(int idSoundVer)
        {
            TSoundCacheElement cacheElement = (TSoundCacheElement)m_SoundLoader.GetOrCreateSound(idSoundVer);
            return cacheElement;
        }

        #region ILog

        /// <summary>
        /// The ILog members forward to the logger given to Init.
        /// </summary>
        public void AddOnExceptionLogged(OnExceptionLogged onExceptionLogged)
        {
            m_Logger.AddOnExceptionLogged(onExceptionLogged);
        }

        public void LogException(Exception e, Func<string> messageFunc)
        {
            m_Logger.LogException(e, messageFunc);
        }

        public void Log(int logLevel, Func<string> messageFunc)
        {
            m_Logger.Log(logLevel, messageFunc);
        }

        public int Level
        {
            get
            {
                return m_Logger.Level;
            }
        }
        #endregion ILog

        public bool GetBitmapSizeIfAlreadyLoaded(int idImageVer, int limitPixelSize, out int pixelWidth, out int pixelHeight)
        {
            return m_ImageLoader.GetBitmapSizeIfAlreadyLoaded(idImageVer, limitPixelSize, out pixelWidth, out pixelHeight);
        }

        /// <summary>
        /// Loads one slice of a data pack per step, where the step is percentToLoad + i for each i
        /// below numberOrPercent. Step 0 loads image details; 1–79 load image slice step - 1 of 79;
        /// 80–96 load sound slice step - 80 of 17, only if actionInitSound is given; 97 loads
        /// animations, 98 FX and 99 unit types. Other steps do nothing. For example, step 85 loads
        /// sound slice 5 of 17.
        /// </summary>
        public void LoadDataPack(TDataPack dataPack, Action<V, TDataPackSound> actionInitSound, IRessourceLoaderClient ressourceLoaderClient, int percentToLoad, int numberOrPercent)
        {
            for (int i = 0; i < numberOrPercent; i++)
            {
                if (percentToLoad + i == 0)
                {
                    m_ImageDetailLoader.LoadDataPack(dataPack);
                }
                else if (percentToLoad + i < 80)
                {
                    m_ImageLoader.LoadDataPack(dataPack, m_ImageDetailLoader, percentToLoad - 1 + i, 80 - 1);
                }
                else if (percentToLoad + i < 80 + 17)
                {
                    if (actionInitSound != null)
                    {
                        m_SoundLoader.LoadDataPack(dataPack, actionInitSound, percentToLoad - 80 + i, 80 + 17 - 80);
                    }
                }
                else if (percentToLoad + i == 80 + 17)
                {
                    m_AnimationLoader.LoadDataPack(dataPack);
                }
                else if (percentToLoad + i == 80 + 17 + 1)
                {
                    m_FXLoader.LoadDataPack(dataPack);
                }
                else if (percentToLoad + i == 80 + 17 + 1 + 1)
                {
                    // For mapentity -> UnitType link
                    m_UnitTypeLoader.LoadDataPack(dataPack, m_FXLoader, ressourceLoaderClient);
                }
            }
        }

        public TAvatarStaticInfo GetCurrentAvatarStaticInfoOrNull()
        {
            return TStorageSingleton.GetSingleton().CurrentAvatarStaticInfoOrNull;
        }

        /// <summary>
        /// State for GetLoadMapProgress: the unit type and sound counts loaded when
        /// StartLoadMapProgress ran, the highest value returned so far, the largest combined total
        /// seen, the current cap and the start time. m_CurrentMax is not reset by
        /// StartLoadMapProgress, so it carries over from earlier map loads.
        /// </summary>
        private int m_NbUnitTypeLoadedAtStartLoadMap = 0;
        private int m_NbSoundLoadedAtStartLoadMap = 0;
        private double m_AlreadySentLoadMapProgress = 0;
        private int m_CurrentMax = 0;
        private double m_MaxProportion = 0;
        private DateTime m_LoadMapProgressDateStart = DateTime.UtcNow;

        /// <summary>
        /// Call when a map load starts. It snapshots the loaded counts, resets the returned
        /// progress to 0 and the cap to 0.75, and restarts the clock.
        /// </summary>
        public void StartLoadMapProgress()
        {
            TTriplet<string, int, int> progressUnitType = m_UnitTypeLoader.GetAdvance();
            TTriplet<string, int, int> progressSound = m_SoundLoader.GetAdvance();
            m_NbUnitTypeLoadedAtStartLoadMap = progressUnitType.Second;
            m_NbSoundLoadedAtStartLoadMap = progressSound.Second;
            m_AlreadySentLoadMapProgress = 0;
            m_MaxProportion = 0.75;
            m_LoadMapProgressDateStart = DateTime.UtcNow;
        }

        /// <summary>
        /// While neither total exceeds the count loaded at the start, progress grows only with
        /// time, at 0.02 per second, reaching the 0.75 cap after 37.5 s. After that, the loaded
        /// fraction since the start is added to the time term. Each new highest total moves the cap
        /// halfway to 1 (0.75, 0.875, 0.9375). The result is clamped to the cap and never decreases
        /// between calls.
        /// </summary>
        public double GetLoadMapProgress()
        {
            TTriplet<string, int, int> progressUnitType = m_UnitTypeLoader.GetAdvance();
            TTriplet<string, int, int> progressSound = m_SoundLoader.GetAdvance();
            double currentProgressTimeBased = 0.02 * (DateTime.UtcNow - m_LoadMapProgressDateStart).TotalSeconds;
            if (progressSound.Third > m_NbSoundLoadedAtStartLoadMap || progressUnitType.Third > m_NbUnitTypeLoadedAtStartLoadMap)
            {
                if (progressSound.Third + progressUnitType.Third > m_CurrentMax)
                {
                    m_CurrentMax = progressSound.Third + progressUnitType.Third;
                    m_MaxProportion = 0.5 * (m_MaxProportion + 1);
                }
                // nTotal holds the counts loaded at the start. For example, 10 unit types and 5
                // sounds loaded at the start, with totals now at 25 (a new maximum, so the cap
                // becomes 0.875), 20 loaded and 5 s elapsed, give (20 - 15) / (25 - 15) + 0.1 =
                // 0.6.
                double nLoaded = progressSound.Second + progressUnitType.Second;
                double nTotal = m_NbUnitTypeLoadedAtStartLoadMap + m_NbSoundLoadedAtStartLoadMap;
                currentProgressTimeBased = (nLoaded - nTotal) / (m_CurrentMax - nTotal) + 0.02 * (DateTime.UtcNow - m_LoadMapProgressDateStart).TotalSeconds;
            }
            if (currentProgressTimeBased > m_MaxProportion)
            {
                currentProgressTimeBased = m_MaxProportion;
            }
            if (currentProgressTimeBased > m_AlreadySentLoadMapProgress)
            {
                m_AlreadySentLoadMapProgress = currentProgressTimeBased;
            }
            return m_AlreadySentLoadMapProgress;
        }
    }
}
