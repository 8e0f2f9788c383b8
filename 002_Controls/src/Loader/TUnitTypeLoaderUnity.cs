/*
 * Resolves unit type definitions on a Unity client from three sources: text assets registered in a
 * static dictionary, per-version asset bundles downloaded from the loader's base URL, and
 * datapacks handed in by the resource loader. LocalLoad picks the source and queues downloads.
 * OnUpdate, called repeatedly, starts and polls those downloads, unpacks finished bundles through
 * LoadUnitTypeFromDatapack, and sends loaded events once the resource loader is idle. Alongside
 * this it preloads bundles ahead of need and drains a queue of avatar image ids filled from
 * animation keys. IsDuringLoading and GetAdvance report all these pending queues as loading state
 * and progress.
 */
using System;
using System.Collections.Generic;
using Client.Loader;
using Common.CommandBase;
using Message.DataPack;
using Message.Image;
using Message.Unit;
using Common.Avatar;
using Common.Compress;
using Common.Generic;
using Common.Helper;
using Common.ODX;
using Message.FX;
using Message.Ressource;
using Player.Loader;
using UnityEngine;
using System.Diagnostics;
using System.Globalization;
using Message.Animation;
using UnitTemplate.UnitType;

namespace Loader
{
    public class TUnitTypeLoaderUnity : TUnitTypeLoader, IOnAnimationLoaded, IOnArtifactLoaded, IComparer<TDataPackUnitType>
    {
        #region Instance Variables (20)
        /// <summary>
        /// Bundled unit type text assets keyed by id-version; LocalLoad checks these before any
        /// known failure or download.
        /// </summary>
        public static TDictionary<int, TextAsset> TextAssetUnitTypeDico = new TDictionary<int, TextAsset>();
        /// <summary>
        /// Pending downloads by id-version: the bundle URL and its request, which stays null until
        /// OnUpdate starts it. An entry is removed only when its request fails or finishes.
        /// </summary>
        private TDictionary<int, TPair<Uri, WWW>> m_DicoIdToWWW;
        /// <summary>
        /// Ids whose bundle failed, held no asset bundle or threw while unpacking; LocalLoad
        /// answers tryStandardLoad = true for them.
        /// </summary>
        private TSet<int> m_SetNotFoundUnitDataPack;
        /// <summary>
        /// Ids unpacked from a datapack whose loaded events OnUpdate still has to send.
        /// </summary>
        private TSet<int> m_SetUnitTypeLoadedAsDatapackToSendEvent;
        /// <summary>
        /// Preloads ever queued by PreloadAssetBundle_IFN; it is never decreased and GetAdvance
        /// uses it for both done and total.
        /// </summary>
        private int m_NbPreloadAsked;
        private TQueue<int> m_BundleToPreloadList;
        /// <summary>
        /// Preloads in flight; OnUpdate keeps this at two or fewer.
        /// </summary>
        private TDictionary<int, WWW> m_BundlePreloadingDico;
        /// <summary>
        /// Finished or failed preloads waiting for LocalLoad to take them over.
        /// </summary>
        private TDictionary<int, WWW> m_BundlePreloadedDico;
        /// <summary>
        /// Image id-versions from animation keys, drained a limited number per call in OnUpdate.
        /// </summary>
        private TQueue<int> m_AvatarImageListToPreload;

        #endregion Instance Variables

        #region Constructors (1)

        public TUnitTypeLoaderUnity()
        {
            m_BundlePreloadingDico = new TDictionary<int, WWW>();
            m_BundleToPreloadList = new TQueue<int>();
            m_BundlePreloadedDico = new TDictionary<int, WWW>();
            m_DicoIdToWWW = new TDictionary<int, TPair<Uri, WWW>>();
            m_SetNotFoundUnitDataPack = new TSet<int>();
            m_SetUnitTypeLoadedAsDatapackToSendEvent = new TSet<int>();
            m_AvatarImageListToPreload = new TQueue<int>();
        }

        #endregion Constructors

        #region Methods (31)

        // Public Methods (8) 

        public override TUnitTypeCacheElement CreateUnitTypeCacheElement(TMsgStructUnitTemplate msgStructUnitTemplate, TMessageGetUnitType messageGetUnitType, IRessourceLoaderClient ressourceLoaderClient)
        {
            // Maps each FX id-version to its time interval; a repeated IdFXVer keeps the last
            // entry.
            TDictionary<int, TTimeInterval> dico = new TDictionary<int, TTimeInterval>();
            foreach (TMsgStructFXTimeInterval x in messageGetUnitType.FXTimeIntervalList)
            {
                dico[x.IdFXVer] = TTimeInterval.Load(x.TimeInterval);
            }

            return new TUnitTypeCacheElementUnity(ressourceLoaderClient, msgStructUnitTemplate,  dico, messageGetUnitType);
        }

        /// <summary>
        /// Each call advances, in order, avatar image preloading, bundle preloading, pending bundle
        /// downloads and the sending of loaded events, doing a bounded amount of each.
        /// </summary>
        public void OnUpdate()
        {
            #region preload avatar
            {
                int x = 0;
                int i = 0;
                // Ten images per call, or a fiftieth of the queue when more than 500 wait: 1000
                // queued gives 20 per call, while 501 gives 10.
                int preloadPerFrame = 10;
                if (m_AvatarImageListToPreload.Count > 500)
                {
                    preloadPerFrame = m_AvatarImageListToPreload.Count / 50;
                }
                // i counts only images whose getter existed; x counts consecutive misses and is
                // reset by each hit.
                while (m_AvatarImageListToPreload.Count > 0 && i < preloadPerFrame)
                {
                    int bitmapId = m_AvatarImageListToPreload.Dequeue();
                    bool ok;
                    IApplyTexture2D y = TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader.GetOrCreateBitmapSourceGetter(bitmapId, TMsgStructImage.LIMIT_PIXEL, out ok);
                    if (y != null)
                    {
                        i++;
                        x = 0;
                        y.GetTexture2D();
                    }
                    else
                    {
                        // A missing getter sends the id to the back of the queue; once consecutive
                        // misses reach the number of ids left, the loop ends instead of cycling
                        // through ids that are all unavailable.
                        x++;
                        if (x >= m_AvatarImageListToPreload.Count)
                        {
                            break;
                        }
                        m_AvatarImageListToPreload.Enqueue(bitmapId);
                    }
                }
            }
            #endregion
            #region first preload unity bundle
            // Starts at most one preload per call and keeps at most two running. The URL and cache
            // version 2 must match IsUnitTypeBundleCached and the downloads below, or the cache
            // check and the load refer to different cache entries.
            if (m_BundlePreloadingDico.Count < 2 && m_BundleToPreloadList.Count > 0)
            {

                int idVer = m_BundleToPreloadList.Dequeue();
                string baseUrlPath = TLoaderSingleton.BASE_URL + "/UnitTypeVer" + idVer.ToString(CultureInfo.InvariantCulture) + "_android.unity3d";
                Logger.Log(-1, () => "Preloading " + baseUrlPath);
                WWW www = WWW.LoadFromCacheOrDownload(new Uri(baseUrlPath).AbsoluteUri, 2);
                m_BundlePreloadingDico[idVer] = www;
            }


            if (m_BundlePreloadingDico.Count > 0)
            {
                // Moves at most one finished or failed preload per call, breaking right after
                // Remove. A failed request is moved too: once LocalLoad hands it over, the error
                // branch below marks the id as not found.
                foreach (int idVer in m_BundlePreloadingDico.Keys)
                {
                    WWW www = m_BundlePreloadingDico[idVer];
                    if (www.error != null || www.isDone)
                    {
                        m_BundlePreloadingDico.Remove(idVer);
                        m_BundlePreloadedDico[idVer] = www;
                        break;
                    }
                }
            }

            #endregion


            // loadingCount counts started requests and nullCount queued ones; goodTime stays true
            // only if no request was handled in this call.
            int loadingCount = 0;
            int nullCount = 0;
            bool goodTime = true;
            if (m_DicoIdToWWW.Count > 0)
            {
                int idVer;
                foreach (int xx in m_DicoIdToWWW.Keys)
                {
                    idVer = xx; TPair<Uri, WWW> pair = m_DicoIdToWWW[idVer];

                    WWW www = pair.Second;
                    if (www != null)
                    {
                        loadingCount++;
                        // A failed request puts the id in the not-found set before it is requested
                        // again through the resource loader, so a later LocalLoad for it returns
                        // tryStandardLoad = true instead of queuing another download.
                        if (www.error != null)
                        {
                            m_SetNotFoundUnitDataPack.Add(idVer);
                            m_DicoIdToWWW.Remove(idVer);
                            var me = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idVer);
                            goodTime = false;
                            // Breaking right after Remove means at most one request is handled per
                            // call.
                            break;
                        }
                        if (www.isDone)
                        {
                            try
                            {
                                // The bundle's main asset is read as a TextAsset holding the
                                // compressed datapack. After unpacking, the bundle is unloaded
                                // with its assets and the request disposed. A null bundle or any
                                // exception, such as a main asset of another type, takes the same
                                // not-found path as a failed request.
                                AssetBundle assetBundle = www.assetBundle;
                                if (assetBundle != null)
                                {
                                    Logger.Log(-1, () => "FOUND UnitType on Server " + idVer);
                                    TextAsset textAsset = assetBundle.mainAsset as TextAsset;
                                    LoadUnitTypeFromDatapack(idVer, textAsset.bytes);
                                    assetBundle.Unload(true);
                                    m_DicoIdToWWW.Remove(idVer);
                                    www.Dispose();
                                    goodTime = false;
                                    break;
                                }
                                else
                                {
                                    Logger.Log(-1, () => "NOT FOUND UnitType on Server " + idVer);
                                    m_SetNotFoundUnitDataPack.Add(idVer);
                                    m_DicoIdToWWW.Remove(idVer);
                                    www.Dispose();
                                    var me2 = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idVer);
                                    goodTime = false;
                                    break;
                                }
                            }
                            catch (Exception exc)
                            {
                                Logger.LogException(exc, () => "NOT FOUND UnitType on Server " + idVer);
                                m_SetNotFoundUnitDataPack.Add(idVer);
                                m_DicoIdToWWW.Remove(idVer);
                                www.Dispose();
                                var me3 = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idVer);
                                goodTime = false;
                                break;
                            }

                        }
                    }
                    else
                    {
                        nullCount++;
                    }
                }
            }
            // New downloads start only in a call that handled none. With no break, loadingCount
            // covers every started request; below two, every queued entry starts at once, e.g. one
            // running and three queued leads to four running.
            if (nullCount > 0 && goodTime)
            {
                if (loadingCount < 2)
                {
                    foreach (int idVer in m_DicoIdToWWW.Keys)
                    {
                        TPair<Uri, WWW> pair = m_DicoIdToWWW[idVer];
                        if (pair.Second == null)
                        {
                            Logger.Log(-1, () => "download " + pair.First.AbsoluteUri);
                            WWW w = WWW.LoadFromCacheOrDownload(pair.First.AbsoluteUri, 2);
                            pair.Second = w;
                        }
                    }
                }
            }



            // Events wait until the resource loader reports no loading and the TConst singleton
            // exists; each id's unit type is built through its cache element before its loaded
            // events are sent.
            if (!TLoaderSingleton.GetSingleton().RessourceLoader.IsDuringLoading(true, true) && TConst.GetSingleton() != null)
            {
                while (m_SetUnitTypeLoadedAsDatapackToSendEvent.Count > 0)
                {
                    int idVer = m_SetUnitTypeLoadedAsDatapackToSendEvent.PopRandom();
                    TUnitTypeCacheElement cache = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idVer);
                    cache.GetOrCreateUnitType();
                    SendLoadedEvents(idVer);
                    m_SetUnitTypeLoadedAsDatapackToSendEvent.Remove(idVer);
                }
            }
        }

        /// <summary>
        /// Builds the same URL and uses cache version 2 like the downloads in OnUpdate; a mismatch
        /// would make PreloadAssetBundle_IFN queue cached bundles or skip missing ones.
        /// </summary>
        public static bool IsUnitTypeBundleCached(int idVer)
        {
            string baseUrlPath = TLoaderSingleton.BASE_URL + "/UnitTypeVer" + idVer.ToString(CultureInfo.InvariantCulture) + "_android.unity3d";
            Uri assetUri = new Uri(baseUrlPath, UriKind.Absolute);
            return Caching.IsVersionCached(assetUri.AbsoluteUri, 2);
        }

        /// <summary>
        /// Busy while a download is pending, a preload is queued or running, or avatar images wait;
        /// finished preloads not yet claimed by LocalLoad don't count.
        /// </summary>
        public override bool IsDuringLoading()
        {
            return
                base.IsDuringLoading()
                || m_DicoIdToWWW.Count != 0

                || m_BundlePreloadingDico.Count != 0
                || m_BundleToPreloadList.Count != 0

                || m_AvatarImageListToPreload.Count != 0
            ;
        }

        #region OnAnimationLoaded Members

        /// <summary>
        /// Requests through the resource loader every resource the unit type's template depends on:
        /// artifacts for looping FX ids, unit types for ids in the image list, sounds, and for each
        /// FX command the sounds found by its ODX type data. Only avatar templates also request the
        /// animations of those commands.
        /// </summary>
        void AskForLoadDependencies(int idVer)
        {
            var uTCE = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idVer);

            //preload all ressources
            {
                TList<int> soundIdList, fxIdList, fxIdListLoop;
                TList<int> imageVerList;
                TList<int> animationIdList;
                uTCE.UnitTemplateData.GetDependencies(out imageVerList, out fxIdList, out animationIdList, out soundIdList, out fxIdListLoop);

                {
                    foreach (int artifactId in fxIdListLoop)
                    {
                        TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(artifactId);
                    }
                }

                {
                    foreach (int unitTypeId in imageVerList)
                    {
                        TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(unitTypeId);
                    }
                }

                {
                    foreach (int soundId in soundIdList)
                    {
                        TLoaderSingleton.GetSingleton().RessourceLoader.GetOrCreateSound(soundId);
                    }
                }

                {
                    foreach (int fxId in fxIdList)
                    {
                        TCommand command = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(fxId);
                        TODXTypeData dataWrap = TODX.GetSingleton().GetTypeData(command.GetType());
                        {
                            TList<int> imageVersionList, dicoIdI18NListOfCommand, textureIdListOfCommand, animationVersionIdList, dependentUnitTypeIdListOfCommand, soundIdListOfCommand, artifactIdListOfCommand;
                            dataWrap.GetDependencies(command, out imageVersionList, out dicoIdI18NListOfCommand, out textureIdListOfCommand, out animationVersionIdList, out dependentUnitTypeIdListOfCommand, out soundIdListOfCommand, out artifactIdListOfCommand);

                            foreach (int soundId in soundIdListOfCommand)
                            {
                                TLoaderSingleton.GetSingleton().RessourceLoader.GetOrCreateSound(soundId);
                            }

                            if (uTCE.UnitTemplateData is TUnitTemplateDataAvatar)
                            {
                                foreach (int animationVersionId in animationVersionIdList)
                                {
                                    // This object is passed as listener; when the animation comes
                                    // back non-null, OnAnimationLoaded is called here directly to
                                    // queue its images.
                                    TAnimationCacheElement value = TLoaderSingleton.GetSingleton().RessourceLoader.GetAnimationKeyList_IFP(animationVersionId, this);
                                    if (value != null)
                                    {
                                        this.OnAnimationLoaded(animationVersionId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues the image id-version of every key of the animation for OnUpdate's avatar preload.
        /// </summary>
        public void OnAnimationLoaded(int idAnimationVer)
        {
            TAnimationCacheElement animationCacheElement = TLoaderSingleton.GetSingleton().RessourceLoader.GetAnimationKeyList_IFP(idAnimationVer, null);
            foreach (TStructAnimationKey animationKey in animationCacheElement.SortedArray)
            {
                m_AvatarImageListToPreload.Enqueue(animationKey.IdVer);
            }
        }

        #endregion

        #region GetReadableRessourceStatusInfo Members

        /// <summary>
        /// Adds bundle work to the base progress: Second gains the preloads done, Third the pending
        /// downloads plus all preloads asked. Example: 5 asked with 1 running and 2 queued, and 3
        /// downloads pending, adds 2 to Second and 8 to Third.
        /// </summary>
        public override TTriplet<string, int, int> GetAdvance()
        {
            TTriplet<string, int, int> x = base.GetAdvance();
            x.Second += m_NbPreloadAsked - (m_BundlePreloadingDico.Count + m_BundleToPreloadList.Count);
            x.Third += m_DicoIdToWWW.Count + m_NbPreloadAsked;
            return x;
        }

        #endregion
        /// <summary>
        /// Turns a compressed binary datapack into cached unit types: decompress, deserialize as
        /// verbose binary, hand to the resource loader, then read the cache for idVer. Loaded
        /// events are deferred to OnUpdate through the event set, while dependencies are requested
        /// at once.
        /// </summary>
        void LoadUnitTypeFromDatapack(int idVer, byte[] binary)
        {
            #region server
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            TCompressor decompressor = new TCompressor();
            byte[] decompressedBinary = decompressor.DeCompress(binary);
            // Compressor buffers and the serializer cache are cleared right after their step, and
            // a full garbage collection is forced once the pack is loaded.
            TCompressor.ClearCompressorBuffers();
            TDataPack datapack = THelperSerialize.DeserializeVerboseBinary<TDataPack>(decompressedBinary);
            TODXVerboseSerializer.ClearCache();
            TLoaderSingleton.GetSingleton().RessourceLoader.LoadDataPack(datapack, null, TLoaderSingleton.GetSingleton().RessourceLoader,0,100);
            GC.Collect();
            TUnitTypeCacheElement cache = TLoaderSingleton.GetSingleton().RessourceLoader.GetUnitType_IFP(idVer);

            stopwatch.Stop();
            Logger.Log(-1, () => "LOADED UnitType " + idVer + " " + cache.Name + " " + stopwatch.ElapsedMilliseconds + "ms");

            m_SetUnitTypeLoadedAsDatapackToSendEvent.Add(idVer);

            AskForLoadDependencies(idVer);
            #endregion server
        }

        #endregion Methods

        /// <summary>
        /// After the base class sets up the cache element, requests the template's sounds and the
        /// sounds of each of its FX commands; unlike AskForLoadDependencies it requests no
        /// artifacts, unit types or animations.
        /// </summary>
        protected override void AfterCacheInitialized(int idVer)
        {
            base.AfterCacheInitialized(idVer);
            TUnitTypeCacheElement cache = m_Cache[idVer];
            TList<int> soundIdList, fxIdList, fxIdListLoop;
            TList<int> imageVerList;
            TList<int> animationIdList;
            cache.UnitTemplateData.GetDependencies(out imageVerList, out fxIdList, out animationIdList, out soundIdList, out fxIdListLoop);


            foreach (int soundId in soundIdList)
            {
                TLoaderSingleton.GetSingleton().RessourceLoader.GetOrCreateSound(soundId);
            }

            foreach (int fxId in fxIdList)
            {
                TCommand command = TLoaderSingleton.GetSingleton().RessourceLoader.GetFX(fxId);
                TODXTypeData dataWrap = TODX.GetSingleton().GetTypeData(command.GetType());
                {
                    TList<int> imageVersionList, dicoIdI18NListOfCommand, textureIdListOfCommand, animationVersionIdList, dependentUnitTypeIdListOfCommand, soundIdListOfCommand, artifactIdListOfCommand;
                    dataWrap.GetDependencies(command, out imageVersionList, out dicoIdI18NListOfCommand, out textureIdListOfCommand, out animationVersionIdList, out dependentUnitTypeIdListOfCommand, out soundIdListOfCommand, out artifactIdListOfCommand);

                    foreach (int soundId in soundIdListOfCommand)
                    {
                        TLoaderSingleton.GetSingleton().RessourceLoader.GetOrCreateSound(soundId);
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in order: bundled text asset, known failure, download already queued, then a
        /// new queue entry. Only the text asset path returns true; all others return false, and
        /// only the known failure asks for the standard load.
        /// </summary>
        protected override bool LocalLoad(int idVer, out bool tryStandardLoad)
        {
            if (TextAssetUnitTypeDico.ContainsKey(idVer))
            {
                TextAsset textAsset = TextAssetUnitTypeDico[idVer];
                LoadUnitTypeFromDatapack(idVer, textAsset.bytes);
                // Unloaded once its bytes have been unpacked.
                Resources.UnloadAsset(textAsset);
                tryStandardLoad = false;
                return true;
            }

            if (m_SetNotFoundUnitDataPack.Contains(idVer))
            {
                tryStandardLoad = true;
                return false;
            }

            if (m_DicoIdToWWW.ContainsKey(idVer))
            {
                tryStandardLoad = false;
                return false;
            }

            {
                string baseUrlPath = TLoaderSingleton.BASE_URL + "/UnitTypeVer" + idVer.ToString(CultureInfo.InvariantCulture) + "_android.unity3d";
                Logger.Log(-1, () => "queue " + baseUrlPath);

                // A preload, finished or failed, is handed over with its request so OnUpdate
                // processes it without downloading again; otherwise a null request waits for
                // OnUpdate to start it.
                if (m_BundlePreloadedDico.ContainsKey(idVer))
                {
                    m_DicoIdToWWW[idVer] = new TPair<Uri, WWW>(new Uri(baseUrlPath, UriKind.Absolute), m_BundlePreloadedDico[idVer]);
                    m_BundlePreloadedDico.Remove(idVer);
                    tryStandardLoad = false;
                    return false;
                }
                else
                {
                    m_DicoIdToWWW[idVer] = new TPair<Uri, WWW>(new Uri(baseUrlPath, UriKind.Absolute), null);
                }
            }
            {
                tryStandardLoad = false;
                return false;
            }
        }

        /// <summary>
        /// Adds the datapack's unit types not yet cached, sorted by ascending IdVer through
        /// Compare. Each one gets FX schedule intervals, a cache element, its artifacts from the
        /// ODX dependencies, then AskForLoadDependencies.
        /// </summary>
        public override void LoadDataPack(TDataPack dataPack, TFXLoader fxLoader, IRessourceLoaderClient ressourceLoaderClient)
        {
            if (dataPack.UnitTypeList != null)
            {
                dataPack.UnitTypeList.Sort(this);
                foreach (TDataPackUnitType val in dataPack.UnitTypeList)
                {
                    if (!m_Cache.ContainsKey(val.IdVer))
                    {
                        TDictionary<int, TTimeInterval> dico = new TDictionary<int, TTimeInterval>();
                        // FX ids arrive as a binary int list; a null list leaves the interval map
                        // empty. Here the map is keyed by FX id, resolved through fxLoader.
                        TList<int> listFXID = (TList<int>)THelperIntList.GetIntListFromBinary(val.FXIdListAsBinary);
                        if (listFXID != null)
                        {
                            foreach (int idFX in listFXID)
                            {
                                TFXCacheElement fx = fxLoader.GetCacheElement_IFP(idFX, null);

                                dico[idFX] = fx.Command.GetScheduleData();

                            }
                        }

                        TUnitTypeCacheElement uTCE = new TUnitTypeCacheElementUnity( ressourceLoaderClient, false, true, val.UnitTemplateData, val.UnitTemplate, dico, val.IdVer, val.Id, val.Version, val.Name, val.KeyWords, val.IdUser, val.I18NKey);
                        m_Cache[uTCE.IdVer] = uTCE;
                        TODXTypeData dataWrap = TODX.GetSingleton().GetTypeData(val.UnitTemplateData.GetType());
                        {
                            TList<int> imageVersionList, dicoIdI18NList, textureIdList, animationListId, dependentUnitTypeIdList, soundIdList, artifactIdList;
                            dataWrap.GetDependencies(val.UnitTemplateData, out imageVersionList, out dicoIdI18NList, out textureIdList, out animationListId, out dependentUnitTypeIdList, out soundIdList, out artifactIdList);

                            foreach (int artifactId in artifactIdList)
                            {
                                // Artifact ids 0 and 1 are skipped; ids from 2 to 19 are logged as
                                // an error but still requested.
                                if (artifactId > 1)
                                {
                                    if (artifactId < 20)
                                    {
                                        Logger.Log(-1, () => "ERROR UnitType " + uTCE.IdVer + " " + uTCE.Name + " from Datapack");
                                    }

                                    TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(artifactId, this);
                                    // A non-null artifact is already available, so the callback
                                    // runs at once.
                                    if (artifact != null)
                                    {
                                        this.OnArtifactLoaded(artifact.Id);
                                    }
                                }
                            }
                        }

                        Logger.Log(-1, () => "LOADED UnitType " + uTCE.IdVer + " " + uTCE.Name + " from Datapack");
                        AskForLoadDependencies(uTCE.IdVer);
                    }
                }
            }
        }

        /// <summary>
        /// Logs an error for any artifact whose IdCampaignOrZero is neither 0 nor 2; nothing else
        /// happens.
        /// </summary>
        public void OnArtifactLoaded(int idArtifact)
        {
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(idArtifact);

            if (artifact.IdCampaignOrZero != 0 && artifact.IdCampaignOrZero != 2)
            {
                Logger.Log(-1, () => "ERROR Artifact " + artifact.Id + " loaded");
            }
        }

        /// <summary>
        /// Queues a preload only for bundles missing from the Unity cache and counts it for
        /// GetAdvance; asking twice for the same uncached id queues it twice.
        /// </summary>
        public void PreloadAssetBundle_IFN(int idVer)
        {
            if (!IsUnitTypeBundleCached(idVer))
            {
                m_NbPreloadAsked++;
                m_BundleToPreloadList.Enqueue(idVer);
            }
        }

        #region IComparer<TDataPackUnitType> Members

        /// <summary>
        /// Orders by IdVer ascending; equal IdVer gives 0.
        /// </summary>
        public int Compare(TDataPackUnitType x, TDataPackUnitType y)
        {
            if (x.IdVer > y.IdVer)
            {
                return 1;
            }
            else if (x.IdVer < y.IdVer)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion

    }
}
