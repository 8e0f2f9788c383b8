/*
 * Bootstraps the client's shared services and then drives loading and networking from the
 * per-frame update. The private constructor runs once, through GetSingleton, and wires the static
 * renderer flags, the logger, the query queue, storage, the thread scheduler and the resource
 * loader. Init_IFN registers the ODX types and order trees, then queues the load steps. OnUpdate
 * runs those steps one at a time and pumps the query queue, the loaders and the I18N download on
 * every frame. The same instance also acts as the network callback, for the version check and for
 * assertion and exception reports, and it gates alert dialogs on m_IsReady.
 */
using System;
using Client.CommandRendering;
using Client.Protocol;
using Common.Avatar;
using Common.Base;
using Common.Compress;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.Interface;
using Common.Lib;
using Common.ODX;
using Common.Protocol;
using Common.RealTime;
using Common.Server;
using Common.Unit;
using Common.World;
using ConcreteInterfaceBuilder;
using Controls;
using GraphicDescriptor;
using InGameDebug;
using Message.Base;
using Message.I18N;
using Message.Unit;
using Message.User;
using Misc;
using OutGameGUI;
using Player;
using Player.Loader;
using Player.OrderTree;
using SlotManager;
using UnitTemplate;
using UnitTemplate.UnitType;
using UnityEngine;
using Canvas;

namespace Loader
{
    // This class has to be instancitation in first scene
    //
    public class TLoaderSingleton : TSuper, IOnMessageReceived
    {
        public static string BASE_URL_RECEIVED = string.Empty;
        public static string BASE_URL { get { return BASE_URL_RECEIVED; } }

        /// <summary>
        /// First argument of GetI18NValue for the texts of the avatar and artifact cards: they are
        /// keys given by the code.
        /// </summary>
        public const bool LANGUAGE_FOR_CARTOON = true;

        private static TLoaderSingleton m_This;

        /// <summary>
        /// Creates the instance on the first call and returns it after that. The first call runs
        /// the whole constructor, which uses Unity APIs such as Screen.resolutions, so it should
        /// happen on the Unity main thread.
        /// </summary>
        public static TLoaderSingleton GetSingleton()
        {
            if (m_This == null)
            {
                m_This = new TLoaderSingleton();
            }

            return m_This;
        }

        public bool IsReady { get { return m_IsReady; } }
        public ILog Logger { get { return m_Logger; } }

        int m_ExceptionRaised = 0;
        int m_AssertOrder = 0;

        private bool m_AllConstantReceived;
        private bool m_IsReady;
        public int UserId;
        private ILog m_Logger;
        public readonly TDictionary<string, AnimationClip> DicoAnimationClip;
        public bool AskForKongregateLogin;

        private DateTime m_DateStart = DateTime.UtcNow;

        private TDictionary<TString, TString> m_DicoStringToDisplayedString = new TDictionary<TString, TString>();

        // Global loading var (to avoid static var duplicates)
        private static TQueue<TLoadStep> m_LoadStepQueue = new TQueue<TLoadStep>();
        public static TList<TextAsset> TextAssetCommonList = new TList<TextAsset>();

        /// <summary>
        /// The static rendering flags are set first, so every command created later sees the 3D,
        /// no-target and no-highlight settings. The logger is read from TLoggerUnity.m_This and is
        /// used at once, so the logger must be created before this constructor runs.
        /// </summary>
        private TLoaderSingleton()
        {
            TSuper.USE_CLIENT_MEMORY_CACHE_ALLOC_OPTIM = true;
            TCommandPlayAnimationTime8Directions.USE_3D = true;
            TCommandPlayAnimationMove8Directions.USE_3D = true;
            TAbstractCommandPlayAnimationTime.USE_AVATAR_CURRENT_TARGET = false;
            TAbstractCommandPlayAnimationMove.USE_AVATAR_CURRENT_TARGET = false;
            TAbstractCommandPlayAnimationTime.USE_HIGHLIGHT = false;
            TAbstractCommandPlayAnimationMove.USE_HIGHLIGHT = false;
            // Routes Contract assertion failures to OnAssertionFailed. There they are kept as log
            // lines and may be reported to the server.
            Contract.m_OnAssertionFailed = OnAssertionFailed;

            AlreadyReceivedAlertSet = new TSet<TString>();

            m_Logger = TLoggerUnity.m_This;
            m_Logger.AddOnExceptionLogged(OnExceptionRaised);

            DicoAnimationClip = new TDictionary<string, AnimationClip>();

            TUIThreadDispatcherUnity uiUnityDispatcher = new TUIThreadDispatcherUnity();

            var thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The build date is formatted as yyyyMMddHHmmss and passed to the query queue as its
            // version text, so a build made at 14:30:05 on a given day gives a 14-digit stamp that
            // ends in 143005.
            var builddate = THelperAssembly.GetAssemblyBuildDate(thisAssembly);

            TKeyboardManagerUnity.GetSingleton().Init(m_Logger);
            TQueryQueue.InitSingleton(new TQueryQueueUnity());
            // The query queue reports errors, bugs and alerts back through the three private
            // callbacks given here. The dispatcher passed in lets it hand results back to the UI
            // thread.
            TQueryQueue.GetSingleton().Init(
                m_Logger,
                uiUnityDispatcher,
                LaunchMessageBoxError,
                LaunchMessageBoxBug,
                builddate.ToString("yyyyMMddHHmmss"),
                OnAlertReceived);
            TUnityTickGenerator tickGenerator = new TUnityTickGenerator();
            TPerf.Init_IFN(tickGenerator);

            TQueryQueue.GetSingleton().SetServerUri(new Uri(BASE_URL));

            TStorageSingleton.GetSingleton().Log = m_Logger;
            // Storage is set to campaign 2, language EN and no user authentication before
            // CheckVersion. That call sends its reply to this object's OnMessageReceived.
            TStorageSingleton.GetSingleton().IdCampaign = 2;

            TStorageSingleton.GetSingleton().SetServerUri(new Uri(BASE_URL));

            TStorageSingleton.GetSingleton().SetLanguage("EN");

            TStorageSingleton.GetSingleton().SetUserAuth(null);

            TStorageSingleton.GetSingleton().CheckVersion(this);

            // Sends whatever has been queued so far, including the version check. After this,
            // OnUpdate calls Send_IFP on every frame.
            TQueryQueue.GetSingleton().Send_IFP();

            TThreadScheduler.InitSingleton(new TThreadSchedulerMonoThread(m_Logger));

            TImageLoaderUnity ImageLoader = new TImageLoaderUnity();
            TUnitTypeLoaderUnity unitTypeLoader = new TUnitTypeLoaderUnity();

            // TransformStringForDisplay is given to the loader as its display-string transform.
            // LoadI18NLangageDico is the callback the loader uses to request a language
            // dictionary. The last delegate always returns null.
            RessourceLoader = new TRessourceLoader<IApplyTexture2D, Uri, TSoundCacheElementUnity>(uiUnityDispatcher, TransformStringForDisplay);
            RessourceLoader.Init(
                m_Logger,
                unitTypeLoader,
                new TAnimationLoaderUnity(),
                ImageLoader,
                new TSoundLoaderUnity(),
                LoadI18NLangageDico,
                delegate() { return null; });

            TStorageSingleton.GetSingleton().AchievementEngine.Init(RessourceLoader);
            THelperAvatar.Init(RessourceLoader);

            RegisterUnitTemplate.FinishGlobalObjects(TODX.GetSingleton(), RessourceLoader);

            // Create unit default material
            {
                // Builds a material from the loader's transparent color texture with the
                // Background shader. It becomes the default material for every TUnitySprite.
                var material = THelperUnity.CreateMaterial(
                    ImageLoader.GetColorTexture(TColor.Transparent).GetTexture2D(),
                    1.0f,
                    EShaderType.Background);

                TUnitySprite.DEFAULT_MATERIAL = material;
            }

            Resolution[] availableResolution = Screen.resolutions;
            // Logs each resolution the screen offers as width*height-refresh rate. A 1920x1080
            // screen at 60 Hz gives "Resolution 1920*1080-60".
            foreach (Resolution res in availableResolution)
            {
                string resString = "Resolution " + res.width + "*" + res.height + "-" + res.refreshRate;
                m_Logger.Log(-1, () => resString);
            }
        }

        public bool m_InitDone = false;
        /// <summary>
        /// Only the first call does any work: the flag is read and then set at once, so later calls
        /// find m_InitDone true and skip registration and queuing. The four steps run strictly in
        /// the order they are queued, because OnUpdate only moves on after the head step reports
        /// IsFinished.
        /// </summary>
        public void Init_IFN()
        {
            bool isToLoad = !m_InitDone;
            m_InitDone = true;

            if (isToLoad)
            {
                RegisterAll();

                m_LoadStepQueue.Enqueue(new TLoadStepWaitOneFrame());
                m_LoadStepQueue.Enqueue(new TLoadStepLoadBaseUrl());
                m_LoadStepQueue.Enqueue(new TLoadStepLoadDatapack());
                m_LoadStepQueue.Enqueue(new TLoadStepServerQueries(m_Logger));
            }
        }

		//
		// Message sender
		//
		public void SendDataAsync(IOnMessageReceived onMessageReceived, TMessage message)
        {
            // The message is only queued here. It leaves on the next Send_IFP, and the reply goes
            // to onMessageReceived. The user auth is read at enqueue time, so a message queued
            // before login carries the auth that was current then.
            TQueryMessage queryMessage = new TQueryMessage();
            queryMessage.Message = message;
            TQueryQueue.GetSingleton().Enqueue(
                queryMessage,
                onMessageReceived, TStorageSingleton.GetSingleton().UserAuth);
        }

        //
        // Receiving messages from storage
        //
        private void LaunchMessageBoxError(TMessageError messageError)
        {
            m_Logger.Log(-1,
                () => "ERROR: " + messageError.Error);
        }

        private void LaunchMessageBoxBug(string error)
        {
            m_Logger.Log(-1,
                () => "BUG: " + error);
        }

        //
        // OnAlertReceived
        //
        public readonly TSet<TString> AlreadyReceivedAlertSet;

        /// <summary>
        /// A dialog is shown only once a scene exists, is not loading and is not the logo scene,
        /// the I18N dictionary has arrived (m_IsReady) and the alert's key is new. The key is
        /// recorded only when a dialog is actually shown, so an alert that arrives during loading
        /// or on the logo scene can still be shown when it comes again later.
        /// </summary>
        private void OnAlertReceived(TMsgStructAlert alert)
        {
            m_Logger.Log(-1,
                () => "ALERT: " + alert.Message);

            string key = alert.GetUniqueKey();

            // Special case : Display only one for alerts
            //
            if (TScene.CurrentScene != null
                && !(TScene.CurrentScene.IsLoading)
                && !(TScene.CurrentScene is TSceneLogo)
                && !AlreadyReceivedAlertSet.Contains(key)
                && m_IsReady)
            {
                AlreadyReceivedAlertSet.Add(key);

                string message;
                if (alert.AlertTypeId == AlertAlertTypeEnum.NewRelease)
                {
                    // For a new-release alert, the text shows the release time in local time and
                    // the time left, which is the seconds between the alert's UTC time and now. An
                    // alert 90 seconds ahead passes 90 to ConvertGameTimeToString.
                    message = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "NewReleaseWarningUnity {0}, time left: {1}",
                        new object[]
                        {
                            alert.UtcDateTimeInMessage.ToLocalTime().ToString(),
                            THelperGameTime.ConvertGameTimeToString(
                                (alert.UtcDateTimeInMessage - DateTime.UtcNow).TotalSeconds,
                                true,
                                false)
                        });
                }
                else
                {
                    message = alert.Message;
                }

                // The third argument is the inverse of IsFatal.
                new TMessageDialog(TScene.CurrentScene,
                    message,
                    !alert.IsFatal);
            }
            //
            // Special case : Display only one for alerts
        }

        public TRessourceLoader<IApplyTexture2D, Uri, TSoundCacheElementUnity> RessourceLoader;

        /// <summary>
        /// Runs at most one call of the current load step per frame. A step that is not finished
        /// stays at the head of the queue and is called again on the next frame. The loadInfo text
        /// is not used.
        /// </summary>
        public void OnUpdate()
        {
            if (m_LoadStepQueue.Count > 0)
            {
                TLoadStep loadStep = m_LoadStepQueue.Peek();

                string loadInfo;
                loadStep.Load(m_Logger, out loadInfo);

                if (loadStep.IsFinished)
                {
                    m_LoadStepQueue.Dequeue();
                }
            }

            TThreadScheduler.GetSingleton().Tick();

            (TQueryQueue.GetSingleton() as TQueryQueueUnity).OnUpdate();
            // Pumps the query queue, then flushes it, so anything queued through SendDataAsync
            // during this frame's earlier work leaves in the same frame.
            TQueryQueue.GetSingleton().Send_IFP();

            // Hydrate image
            (RessourceLoader.ImageLoader as TImageLoaderUnity).OnUpdate();
            (RessourceLoader.SoundLoader as TSoundLoaderUnity).OnUpdate();
            (RessourceLoader.UnitTypeLoader as TUnitTypeLoaderUnity).OnUpdate();
            RessourceLoader.OnFrame();

            // Runs last, so a dictionary whose download finished is picked up in the same frame as
            // the loader updates above.
            HandleI18N_IFN();
        }

		//
		// Loading dico
		//

		private void LoadI18NLangageDico(string code2, int i18nhash)
        {
            m_Logger.Log(-1,
                () => "I18N dico asked");

            // The request carries the language code, the hash of the cached dictionary, the
            // campaign id and the queue's version parameter. For code2 "FR" and campaign 2, the
            // query part begins "type=i18n&code2=FR&hash=" followed by the hash.
            string url = TLoaderSingleton.BASE_URL
                + "/FileDownloader.ashx?type=i18n&code2=" + code2 + "&hash=" + i18nhash + "&campaign=" + TStorageSingleton.GetSingleton().IdCampaign
                + TQueryQueue.URL_VERSION_PARAM;

            m_WWWI18N = new WWW(url);
        }

        /// <summary>
        /// Static and shared by every call. A new request replaces any download still in progress,
        /// and HandleI18N_IFN sets it back to null when the download is done.
        /// </summary>
        private static WWW m_WWWI18N;

        /// <summary>
        /// Polls the download on each frame until it is done. On an error, the request is logged
        /// and dropped and nothing is registered, so the dictionary stays missing until the loader
        /// asks again. On success, the bytes are decompressed, deserialized as a TMessageI18NDico
        /// and registered.
        /// </summary>
        private void HandleI18N_IFN()
        {
            if ((m_WWWI18N != null) && m_WWWI18N.isDone)
            {
                string downloadError = m_WWWI18N.error;
                if (!string.IsNullOrEmpty(downloadError))
                {
                    m_Logger.Log(-1,
                        () => "I18N dico download error: " + downloadError);
                    m_WWWI18N = null;
                    return;
                }

                m_Logger.Log(-1,
                    () => "I18N dico received");

                //
                // Serialisation
                //
                TCompressor compressor = new TCompressor();
                byte[] dico = compressor.DeCompress(m_WWWI18N.bytes);
                // The compressor buffers and the serializer cache are cleared straight after use.
                // The download is then released and a garbage collection is forced, to free the
                // memory the dictionary parsing used.
                TCompressor.ClearCompressorBuffers();

                m_Logger.Log(-1,
                    () => "I18N dico uncompressed");

                TMessageI18NDico messageI18N = THelperSerialize.DeserializeVerboseBinary<TMessageI18NDico>(dico);
                TODXVerboseSerializer.ClearCache();

                m_Logger.Log(-1,
                    () => "I18N dico deserialized");

                RessourceLoader.RegisterI18NDico(messageI18N);

                m_Logger.Log(-1,
                    () => "I18N dico registered");

                m_WWWI18N = null;
                System.GC.Collect();
            }
        }

        /// <summary>
        /// The only place that sets m_IsReady. Until it is called, OnAlertReceived shows no
        /// dialogs.
        /// </summary>
        public void OnI18NDicoReceived()
        {
            m_IsReady = true;
        }

        // ODX/TODX
        //
        private void RegisterAll()
        {
            TODX.GetSingleton().OverrideRegisterType(typeof(TConcreteInterfaceBuilderGrid), true);
            TODX.GetSingleton().OverrideRegisterType(typeof(TConcreteInterfaceBuilderImage), true);
            TODX.GetSingleton().OverrideRegisterType(typeof(TConcreteInterfaceBuilderNotTranslatedText), true);
            TODX.GetSingleton().OverrideRegisterType(typeof(TConcreteInterfaceBuilderTranslatedText), true);
            TODX.GetSingleton().OverrideRegisterType(typeof(TConcreteInterfaceBuilderTranslatedTextAndImage), true);
            TODX.GetSingleton().OverrideRegisterType(typeof(TConcreteInterfaceBuilderNotTranslatedTextAndImage), true);
            TODX.GetSingleton().OverrideRegisterType(typeof(TConcreteInterfaceBuilderUnitTypeIcon), true);
            TODX.GetSingleton().OverrideRegisterType(typeof(TConcreteInterfaceBuilderEmpty), true);
            TODX.GetSingleton().RegisterType(typeof(TConcreteInterfaceBuilderDealer), true);
            TODX.GetSingleton().RegisterType(typeof(TSlotManagerEquipmentOneWeapon), true);
            TODX.GetSingleton().RegisterType(typeof(TSlotManagerEquipmentWeaponAndShield), true);

            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorBalise), true, TBlockIdRange.Client);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorNothing), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorIndestructibleScenery), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorDestructibleScenery), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorSticker), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorArtifact), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorAvatar), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorMoverShooter), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorMover), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorFlyer), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorSceneryTalker), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorMoverHealer), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorProjectile), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorCadaver), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorScenarioTip), true);
            TODX.GetSingleton().RegisterType(typeof(TGraphicDescriptorDestructibleOneShotTrap), true);

            TODX.GetSingleton().RegisterType(typeof(TDebugConfig), true);

            THelperSkill.Init(
                TOrderTreeSkill.CreateOrderTree,
                TOrderTreeSkill.CreateOrderTreeCancel,
                TOrderTreeSkill.ClearCache);

            // Fix for prefabunittype (commontypes)
            {
                // Most of these unit types get a TGraphicDescriptorNothing. ScenarioTip and
                // Artifact get their own descriptor, which is first attached with
                // InitGraphicDescriptor and then given the unit type through Init.
                TCommonUnitTypeFromTemplate unitType = TODX.GetSingleton().ODXDatabase.GetObject<TCommonUnitTypeFromTemplate>("/UTV/Polygon");
                unitType.InitGraphicDescriptor(new TGraphicDescriptorNothing());

                unitType = TODX.GetSingleton().ODXDatabase.GetObject<TCommonUnitTypeFromTemplate>("/UTV/ScenarioTip");
                TGraphicDescriptorScenarioTip graphicDescriptor = new TGraphicDescriptorScenarioTip();
                unitType.InitGraphicDescriptor(graphicDescriptor);

                graphicDescriptor.Init(unitType);

                unitType = TODX.GetSingleton().ODXDatabase.GetObject<TCommonUnitTypeFromTemplate>("/UTV/Spawner");
                unitType.InitGraphicDescriptor(new TGraphicDescriptorNothing());

                unitType = TODX.GetSingleton().ODXDatabase.GetObject<TCommonUnitTypeFromTemplate>("/UTV/FOW");
                unitType.InitGraphicDescriptor(new TGraphicDescriptorNothing());

                TUnitTypeOrderSender orderSenderUnitType = TODX.GetSingleton().ODXDatabase.GetObject<TUnitTypeOrderSender>("/UTV/OrderSender");
                orderSenderUnitType.InitGraphicDescriptor(new TGraphicDescriptorNothing());
                // The order sender unit type sends its formation moves through TOrderManager.
                orderSenderUnitType.m_SendMoveOrderWithFormation_WithoutLock = TOrderManager.SendMoveOrderWithFormation_WithoutLock;

                unitType = TODX.GetSingleton().ODXDatabase.GetObject<TCommonUnitTypeFromTemplate>("/UTV/Projectile");
                unitType.InitGraphicDescriptor(new TGraphicDescriptorProjectile());

                unitType = TODX.GetSingleton().ODXDatabase.GetObject<TCommonUnitTypeFromTemplate>("/UTV/Cadaver");
                unitType.InitGraphicDescriptor(new TGraphicDescriptorCadaver());

                unitType = TODX.GetSingleton().ODXDatabase.GetObject<TCommonUnitTypeFromTemplate>("/UTV/Artifact");
                TGraphicDescriptorArtifact graphicArtifact = new TGraphicDescriptorArtifact();
                unitType.InitGraphicDescriptor(graphicArtifact);

                graphicArtifact.Init(unitType);
            }

            TOrderTreeHackAndSlash orderTreeHackAndSlash = new TOrderTreeHackAndSlash();
            TODX.GetSingleton().ODXDatabase.AddObject("/OrderTreeHackAndSlash", orderTreeHackAndSlash);

            TOrderTreeDefault orderTreeDefault = new TOrderTreeDefault(orderTreeHackAndSlash);
            TODX.GetSingleton().ODXDatabase.AddObject("/OrderTreeDefault", orderTreeDefault);

            // The root node has null for both constructor arguments. Each child gets the root as
            // its second argument. The left-hand tree is created before its children and is added
            // last, so the root's children run move, attack, stop, heal, suicide, left hand.
            TOrderTreeNode orderTreeRoot = new TOrderTreeNode(null, null);
            TODX.GetSingleton().ODXDatabase.AddObject("/OrderTreeRoot", orderTreeRoot);

            TOrderTreeLeftHand orderTreeLeftHand = new TOrderTreeLeftHand(new TInterfaceBuilderTranslatedText("Use object"), orderTreeRoot);
            TODX.GetSingleton().ODXDatabase.AddObject("/OrderTreeLeftHand", orderTreeLeftHand);

            orderTreeRoot.AddSubTree(new TOrderTreeMove(new TInterfaceBuilderTranslatedText("Move"), orderTreeRoot));
            orderTreeRoot.AddSubTree(new TOrderTreeAttack(new TInterfaceBuilderTranslatedText("Attack or AttackMove"), orderTreeRoot, true));
            orderTreeRoot.AddSubTree(new TOrderTreeStop(new TInterfaceBuilderTranslatedText("Hold Position"), orderTreeRoot));
            orderTreeRoot.AddSubTree(new TOrderTreeHeal(new TInterfaceBuilderTranslatedText("Heal"), orderTreeRoot, true));
            orderTreeRoot.AddSubTree(new TOrderTreeSuicide(new TInterfaceBuilderTranslatedText("Suicide"), orderTreeRoot));
            orderTreeRoot.AddSubTree(orderTreeLeftHand);
        }
        //
        // ODX/TODX

        private string TransformStringForDisplay(string str)
        {
            if (str == null)
                return str;

            if (str == string.Empty)
                return string.Empty;

            TString result;
            if (!m_DicoStringToDisplayedString.TryGetValue(str, out result))
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for (int i = 0; i < str.Length; i++)
                {
                    char c = str[i];

                    if (c == '\r')
                    {
                        builder.Append("\n");
                        continue;
                    }

                    builder.Append(c);
                }

                result = builder.ToString();
                m_DicoStringToDisplayedString[str] = builder.ToString();
            }

            return result;
        }

        //
        // OnMessageReceived
        //
        public void OnMessageReceived(TMessage message)
        {
            // Handles only the version reply that CheckVersion asked for, and ignores other
            // messages, including any replies to the assert reports. When the server's minimal
            // client version is above 1, the new-version scene is pushed.
            if (message is TMessageGetVersion)
            {
                Logger.Log(-1,
                    () => "Minimal Client Version is " + (message as TMessageGetVersion).MinimalClientVersion);

                if ((message as TMessageGetVersion).MinimalClientVersion > 1)
                {
                    TScene.PushScene(new TSceneNewVersionNeeded());
                }
            }
        }

        #region Logging

        private string VersionInfo()
        { 
            // Prefixes every assert and exception report with a platform label and the device's
            // system memory size.
            return "UNITY_ANDROID 1.18 SysMem=" + SystemInfo.systemMemorySize;
        }

        #region Assertion

        /// <summary>
        /// Every assertion is kept as a log line. At most the first five, with orders 0 to 4, can
        /// be reported. The counter goes up even when nothing is sent, because user details are
        /// missing or SendAssertInfo is false, so assertions raised before login use up the quota.
        /// </summary>
        private void OnAssertionFailed(string message)
        {
            TLoggerUnity.AddLogLine(message);

            // Send to BO
            if (m_AssertOrder < 5)
            {
                if ((TStorageSingleton.GetSingleton().MsgStructUserDetail != null) && TStorageSingleton.GetSingleton().MsgStructUserDetail.SendAssertInfo)
                {
                    TMessageAssertAsync assertMessage = new TMessageAssertAsync();
                    assertMessage.Message = VersionInfo() + Environment.NewLine + message;

                    assertMessage.Order = m_AssertOrder;
                    assertMessage.IsException = false;
                    assertMessage.DateStart = m_DateStart;

                    TStorageSingleton.GetSingleton().SendDataAsync(this, assertMessage);
                }
                m_AssertOrder++;
            }
        }

        /// <summary>
        /// Uses its own counter, separate from assertions, and is also capped at five. Exceptions
        /// whose exact type is Exception are never sent, but subclasses such as
        /// InvalidOperationException are. Skipped ones still count toward the five.
        /// </summary>
        private void OnExceptionRaised(Exception e, System.Func<string> messageFunc)
        {
            // Send to BO
            if (m_ExceptionRaised < 5)
            {
                if ((e.GetType() != typeof(Exception)) && (TStorageSingleton.GetSingleton().MsgStructUserDetail != null) && TStorageSingleton.GetSingleton().MsgStructUserDetail.SendAssertInfo)
                {
                    TMessageAssertAsync assertMessage = new TMessageAssertAsync();
                    assertMessage.Message = VersionInfo() + Environment.NewLine + THelperException.TraceException(e, messageFunc);

                    assertMessage.Order = m_ExceptionRaised;
                    assertMessage.IsException = true;
                    assertMessage.DateStart = m_DateStart;

                    TStorageSingleton.GetSingleton().SendDataAsync(this, assertMessage);
                }
                m_ExceptionRaised++;
            }
        }

        #endregion
        #endregion
    }
}
