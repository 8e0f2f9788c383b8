/*
 * Tracks image loading per key of versioned id and pixel size limit, for one image at a time or
 * for groups sent as one request. A single image moves from the to-load set to the sent
 * dictionary, which holds the placeholder returned when its query went out, and then into the
 * cache through RegisterImage. A group is a string key "open|limit|id_id_..." held both in the
 * to-load set and in the group map. Once sent, its key sits in the group-sent dictionary until
 * RegisterGroup unpacks the reply into the cache. Most members take m_CriticalSection, and some
 * call others that take it again, which the reentrant lock allows.
 */
using Client.Particle;
using Common.Generic;
using Common.Geom;
using Common.Interface;
using Message.DataPack;
using Message.Image;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Player.Loader
{
    /// <summary>
    /// A cached image as the loader sees it: the pixel size, the raw bytes, and a source of type T
    /// that can be returned as-is or colour-transformed.
    /// </summary>
    public abstract class TCacheImageElement<T> : TSuper
    {
        public abstract int PixelWidth { get; }
        public abstract int PixelHeight { get; }
        public abstract bool IsCompressed { get; }
        public abstract byte[] BinaryImage { get; }
        /// <summary>
        /// Used by the transforming overload of GetOrCreateBitmapSourceGetter, and only once the
        /// image is in the cache.
        /// </summary>
        public abstract T GetTransformedSource(TColorTransform colorTransform, TColor peopleColor);
        public abstract T Source { get; }
        /// <summary>
        /// GetDebugString counts an image as direct or not from isDirect, counts it as deployed
        /// from isCompressed, and sums the other four outputs across the cache.
        /// </summary>
        public abstract void GetDebugInfo(out bool isDirect, out bool isCompressed, out int nbColored, out int nbColoredCompressed, out int totalBytesCompressed, out int totalBytesUncompressed);
        public abstract void ManageCache();
    }

    public abstract class TImageLoader<T, U> : TSuper
        where U : class
    {
        #region Variables Privées

        /// <summary>
        /// Single-image keys waiting to be requested; SendRandomLoad_IFP pops from it at random.
        /// </summary>
        private TSet<TImageKey> m_ImageVerIdListToLoad = new TSet<TImageKey>();
        /// <summary>
        /// Single-image keys already requested, each mapped to the T the query returned, so
        /// repeated getter calls hand back that same object until the image is registered.
        /// </summary>
        private TDictionary<TImageKey, T> m_ImageVerIdListSent = new TDictionary<TImageKey, T>();
        /// <summary>
        /// Loaded images; reaching this dictionary is what counts as loaded for every getter and
        /// for GetAdvance.
        /// </summary>
        protected TDictionary<TImageKey, TCacheImageElement<T>> m_CacheImage = new TDictionary<TImageKey, TCacheImageElement<T>>();
        /// <summary>
        /// Every element put in the cache is also enqueued here, and ManageCache rotates through
        /// them.
        /// </summary>
        protected TQueue<TCacheImageElement<T>> m_ManageQueue = new TQueue<TCacheImageElement<T>>();

        /// <summary>
        /// Group keys built by AddList_IFN that have not been sent yet.
        /// </summary>
        private TSet<string> m_ImageGroupListToLoad = new TSet<string>();
        /// <summary>
        /// Group keys already sent, each mapped to the object SendQueryGroup returned; FindGroupKey
        /// searches this map by reference.
        /// </summary>
        private TDictionary<string, U> m_ImageGroupListSent = new TDictionary<string, U>();
        /// <summary>
        /// Group key to (open for more images, pixel limit, sorted id list). An entry stays here
        /// from creation until RegisterGroup or RemoveGroup, whether or not the group has been
        /// sent.
        /// </summary>
        private TDictionary<string, TTriplet<bool, int, TList<int>>> m_ImageGroupToIdList = new TDictionary<string, TTriplet<bool, int, TList<int>>>();

        private ILog m_Logger;
        protected object m_CriticalSection = new object();

        #endregion

        #region Protected Properties

        protected ILog Logger
        {
            get { return m_Logger; }
        }

        #endregion

        #region Ctor

        public TImageLoader()
            : base()
        {
        }

        #endregion

        #region Methods

        public void ManageCache()
        {
            // Handles one element per call. It takes the element at the head and puts it back at
            // the tail, so repeated calls visit the elements in turn.
            lock (m_CriticalSection)
            {
                if (m_ManageQueue.Count > 0)
                {
                    var o = m_ManageQueue.Dequeue();
                    o.ManageCache();
                    m_ManageQueue.Enqueue(o);
                }
            }
        }

        /// <summary>
        /// Hook called for each id when a single load or group load is asked for; it does nothing
        /// here.
        /// </summary>
        public virtual void NotifyImageLoadAsked(int idImageVer, int limitPixelSize)
        { }

        #endregion

        #region Abstract Methods

        public abstract T GetMinimap(int idMapVer);

        public abstract void FillDataPack(TDataPack dataPack, TImageDetailLoader imageDetailLoader);

        public abstract void LoadDataPack(TDataPack dataPack, TImageDetailLoader imageDetailLoader, int indiceToLoad, int nbIndiceToLoad);

        #endregion

        #region Virtual Methods

        public void Init(ILog logger)
        {
            m_Logger = logger;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This counter and the three below read one collection under the lock, so the value is a
        /// snapshot that may change as soon as the lock is released.
        /// </summary>
        public int NbToLoad
        {
            get
            {
                int nb;
                lock (m_CriticalSection)
                {
                    nb = m_ImageVerIdListToLoad.Count;
                }
                return nb;
            }
        }

        public int NbGroupToLoad
        {
            get
            {
                int nb;
                lock (m_CriticalSection)
                {
                    nb = m_ImageGroupListToLoad.Count;
                }
                return nb;
            }
        }

        public int NbSent
        {
            get
            {
                int nb;
                lock (m_CriticalSection)
                {
                    nb = m_ImageVerIdListSent.Count;
                }
                return nb;
            }
        }

        public int NbGroupSent
        {
            get
            {
                int nb;
                lock (m_CriticalSection)
                {
                    nb = m_ImageGroupListSent.Count;
                }
                return nb;
            }
        }

        /// <summary>
        /// Returns ("Image", loaded, total). The total adds cached, sent and waiting single images
        /// to every id still held in the group map. For example, 10 cached, 2 sent, 1 waiting and
        /// groups holding 3 and 4 ids give ("Image", 10, 20).
        /// </summary>
        public virtual TTriplet<string, int, int> GetAdvance()
        {
            lock (m_CriticalSection)
            {
                int nb = 0;
                foreach(string key in m_ImageGroupToIdList.Keys)
                {
                    nb += m_ImageGroupToIdList[key].Third.Count;
                }
            
                return new TTriplet<string, int, int>
                    ("Image"
                    , m_CacheImage.Count
                    , m_CacheImage.Count + m_ImageVerIdListSent.Count + m_ImageVerIdListToLoad.Count + nb);
            }
        }

        public string GetDebugString(bool group)
        {
            lock (m_CriticalSection)
            {
                if (group)
                {
                    // Only non-zero counts are appended, so with nothing pending the text is just
                    // "ImageGroup: ".
                    string chaine = "ImageGroup: ";
                    if (m_ImageGroupListSent.Count > 0)
                    {
                        chaine += ", GSent=" + m_ImageGroupListSent.Count;
                    }
                    if (m_ImageGroupListToLoad.Count > 0)
                    {
                        chaine += ", GNotSent=" + m_ImageGroupListToLoad.Count;
                    }

                    return chaine;
                }
                else
                {
                    int nbDirect = 0;
                    int nbDirectDeployed = 0;
                    int nbCompressed = 0;
                    int nbCompressedDeployed = 0;
                    int nbColored = 0;
                    int nbCompressedColored = 0;
                    int totalBytesCompressed = 0;
                    int totalBytesUncompressed = 0;

                    foreach (var image in m_CacheImage.Values)
                    {
                        bool isDirect;
                        bool isCompressed;
                        int nbColoredValue;
                        int nbColoredCompressed;
                        int totalBytesCompressedValue;
                        int totalBytesUncompressedValue;

                        image.GetDebugInfo(out isDirect, out isCompressed, out nbColoredValue, out nbColoredCompressed, out totalBytesCompressedValue, out totalBytesUncompressedValue);
                        // An image is counted as direct or PNG from isDirect, and within that
                        // bucket isCompressed counts it as not deployed. For example, 5 direct
                        // images with 2 compressed print "InCache=5 (3 deployed)".
                        if (isDirect)
                        {
                            nbDirect++;
                            if (isCompressed)
                            {
                                nbDirectDeployed++;
                            }
                        }
                        else
                        {
                            nbCompressed++;
                            if (isCompressed)
                            {
                                nbCompressedDeployed++;
                            }
                        }

                        nbColored += nbColoredValue;
                        nbCompressedColored += nbColoredCompressed;
                        totalBytesCompressed += totalBytesCompressedValue;
                        totalBytesUncompressed += totalBytesUncompressedValue;
                    }

                    {
                        string chaine = "Image Direct: InCache=" + nbDirect + " (" + (nbDirect - nbDirectDeployed) + " deployed)";
                        chaine += Environment.NewLine + "Image PNG: InCache=" + nbCompressed + " (" + (nbCompressed - nbCompressedDeployed) + " deployed)";
                        chaine += Environment.NewLine + "Image Colored: InCache=" + nbColored + " (" + (nbColored - nbCompressedColored) + " deployed)";
                        chaine += Environment.NewLine + "Image Compressed bytes: " + totalBytesCompressed;
                        chaine += Environment.NewLine + "Image UnCompressed bytes: " + totalBytesUncompressed;

                        if (m_ImageVerIdListSent.Count > 0)
                        {
                            chaine += Environment.NewLine + "Sent=" + m_ImageVerIdListSent.Count;
                        }
                        if (m_ImageVerIdListToLoad.Count > 0)
                        {
                            chaine += ", NotSent=" + m_ImageVerIdListToLoad.Count;
                        }

                        return chaine;
                    }
                }
            }
        }

        /// <summary>
        /// Puts every sent single image and sent group back into its to-load set and forgets the
        /// objects returned by the earlier queries, so later SendRandom calls request them again.
        /// </summary>
        public void AskReSend()
        {
            lock (m_CriticalSection)
            {
                m_ImageVerIdListToLoad.UnionWith(m_ImageVerIdListSent.Keys);
                m_ImageVerIdListSent.Clear();

                m_ImageGroupListToLoad.UnionWith(m_ImageGroupListSent.Keys);
                m_ImageGroupListSent.Clear();
            }
        }

        public void SendRandomGroupLoad_IFP()
        {
            lock (m_CriticalSection)
            {
                if (m_ImageGroupListToLoad.Count > 0)
                {
                    // Popping removes the key from the to-load set, and SendQueryGroup then
                    // records it as sent, so a group is in at most one of the two.
                    string key = m_ImageGroupListToLoad.PopRandom();

                    SendQueryGroup(key);
                }
            }
        }

        public void SendRandomLoad_IFP()
        {
            lock (m_CriticalSection)
            {
                if (m_ImageVerIdListToLoad.Count > 0)
                {
                    var key = m_ImageVerIdListToLoad.PopRandom();

                    SendQueryAndCreateBitmapImage(key);
                }
            }
        }

        /// <summary>
        /// Has three outcomes. A cached image comes back colour-transformed with isAlreadyLoaded
        /// true. An image already requested gives back the placeholder from the first query,
        /// untransformed. Anything else is requested right away rather than queued.
        /// </summary>
        public T GetOrCreateBitmapSourceGetter(int idImageVer, int limitPixelSize, TColorTransform colorTransform, TColor peopleColor, out bool isAlreadyLoaded)
        {
            var key = GetImageKey(idImageVer, limitPixelSize);

            lock (m_CriticalSection)
            {
                if (m_CacheImage.ContainsKey(key))
                {
                    isAlreadyLoaded = true;
                    return m_CacheImage[key].GetTransformedSource(colorTransform, peopleColor);
                }

                if (m_ImageVerIdListSent.ContainsKey(key))
                {
                    isAlreadyLoaded = false;
                    return m_ImageVerIdListSent[key];
                }

                isAlreadyLoaded = false;
                return AddImageToLoad(idImageVer, limitPixelSize);
            }
        }

        /// <summary>
        /// Same lookup as the transforming overload, but a cached image is returned as its plain
        /// Source.
        /// </summary>
        public T GetOrCreateBitmapSourceGetter(int idImageVer, int limitPixelSize, out bool isAlreadyLoaded)
        {
            var key = GetImageKey(idImageVer, limitPixelSize);

            lock (m_CriticalSection)
            {
                if (m_CacheImage.ContainsKey(key))
                {
                    isAlreadyLoaded = true;
                    return m_CacheImage[key].Source;
                }

                if (m_ImageVerIdListSent.ContainsKey(key))
                {
                    isAlreadyLoaded = false;
                    return m_ImageVerIdListSent[key];
                }

                isAlreadyLoaded = false;
                return AddImageToLoad(idImageVer, limitPixelSize);
            }
        }

        public void Add_IFN(int idVer, int limitSizePixel, bool canStartGameWithoutIt)
        {
            lock (m_CriticalSection)
            {
                var key = GetImageKey(idVer, limitSizePixel);

                // Si l'image n'est pas dans le cache
                if (!m_CacheImage.ContainsKey(key))
                {
                    // Only groups not yet sent are searched. If several open groups match, the
                    // last one found in the loop is used.
                    string groupKeyToStickTo = null;

                    // On recherche dans les groupes s'il existe un idVersion
                    foreach (string groupKey in m_ImageGroupListToLoad)
                    {
                        // On vérifie que le groupe existe bien (somme toute, en princpal, c'est sécurité)
                        if (m_ImageGroupToIdList.ContainsKey(groupKey))
                        {
                            TTriplet<bool, int, TList<int>> groupValue = m_ImageGroupToIdList[groupKey];

                            // Et que la taille de l'image correspond. Un idVersion peut avoir plusieurs images de taille différentes. On veut donc des images de la mêmes taille
                            if (groupValue.Second == limitSizePixel)
                            {
                                // Si l'idVersion est déjà dans la liste, on quit
                                if (groupValue.Third.Contains(idVer))
                                {
                                    return;
                                }
                                // On ne peut plus ajouter d'image à l'ancien groupe si il est stoppé ou deviendrait violation de la limite de taille d'un packet
                                if (groupValue.First && groupValue.Third.Count < 20)
                                {
                                    groupKeyToStickTo = groupKey;
                                }
                            }
                        }
                    }

                    // Si l'image n'est pas déjà dans un group de la bonne taille et non déjà envoyé
                    if (groupKeyToStickTo != null)
                    {
                        // The group is removed and re-added under a new key because the key
                        // encodes its id list. For example, pending "True|256|3_7" plus id 5
                        // becomes "True|256|3_5_7".
                        var group = m_ImageGroupToIdList[groupKeyToStickTo];
                        m_ImageGroupToIdList.Remove(groupKeyToStickTo);
                        m_ImageGroupListToLoad.Remove(groupKeyToStickTo);
                        group.Third.Add(idVer);
                        AddList_IFN(group.Third, group.Second, true);
                    }
                    else
                    {
                        // On crée une nouvelle liste et on l'ajoute
                        var newList = new TList<int>();
                        newList.Add(idVer);
                        // New groups made from single ids are marked open, so later single ids of
                        // the same size can join them.
                        AddList_IFN(newList, limitSizePixel, true);
                    }
                }
            }
        }

        /// <summary>
        /// Lists added through this public overload make closed groups, which Add_IFN never
        /// extends.
        /// </summary>
        public void AddList_IFN(TList<int> idList, int limitSizePixel)
        {
            AddList_IFN(idList, limitSizePixel, false);
        }

        private void AddList_IFN(TList<int> idList, int limitSizePixel, bool isListOpenForOtherImages)
        {
            // The loop calls Remove until it returns false, so every 0 is dropped, not just the
            // first. The caller's list is itself changed, and later it may be stored as the
            // group's list.
            do
            {
            }
            while ((idList.Count > 0) && idList.Remove(0)); // Sert à enlever les idVersion 0 de l'idList

            if (idList.Count > 0)
            {
                lock (m_CriticalSection)
                {
                    // Sert à enlever les doublons
                    TSet<int> idListWithoutDoubles = new TSet<int>();
                    idListWithoutDoubles.AddRange(idList);
                    // The caller's list is cleared and refilled with the distinct ids that are not
                    // cached yet, so it is reused, not copied.
                    idList.Clear();

                    foreach (var idVer in idListWithoutDoubles)
                    {
                        var key = GetImageKey(idVer, limitSizePixel);

                        if (!m_CacheImage.ContainsKey(key))
                        {
                            idList.Add(idVer);
                        }
                    }

                    if (idList.Count > 0)
                    {
                        // Sorting makes the key canonical, so the same set of ids at the same size
                        // and openness always gives the same key, and the Contains check below
                        // then stops it being queued twice.
                        idList.Sort();

                        StringBuilder sentIdsAsString = new StringBuilder();
                        for (int i = 0; i < idList.Count; i++)
                        {
                            var idVer = idList[i];

                            NotifyImageLoadAsked(idVer, limitSizePixel);

                            if (i > 0)
                            {
                                sentIdsAsString.Append("_");
                            }
                            sentIdsAsString.Append(idVer);
                        }
                        // For example, true, 256 and ids [7,3] give "True|256|3_7". SendQueryGroup
                        // and RegisterGroup split on '|' and rely on this layout.
                        string key = isListOpenForOtherImages + "|" + limitSizePixel + "|" + sentIdsAsString.ToString();

                        if (!m_ImageGroupListToLoad.Contains(key))
                        {
                            m_ImageGroupListToLoad.Add(key);
                            m_ImageGroupToIdList[key] = new TTriplet<bool, int, TList<int>>(isListOpenForOtherImages, limitSizePixel, idList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a miss both sizes are set to -1 and false is returned.
        /// </summary>
        public bool GetBitmapSizeIfAlreadyLoaded(int idImageVer, int limitPixelSize, out int pixelWidth, out int pixelHeight)
        {
            var key = GetImageKey(idImageVer, limitPixelSize);

            lock (m_CriticalSection)
            {
                if (m_CacheImage.ContainsKey(key))
                {
                    pixelWidth = m_CacheImage[key].PixelWidth;
                    pixelHeight = m_CacheImage[key].PixelHeight;
                    return true;
                }
            }
            pixelWidth = -1;
            pixelHeight = -1;
            return false;
        }

        #endregion

        #region Protected Methods

        protected static void ReadImageKey(TImageKey key, out int idVer, out int limitSizePixel)
        {
            idVer = key.IdVer;
            limitSizePixel = key.LimitPixel;
        }

        protected static TImageKey GetImageKey(int idVer, int limitSizePixel)
        {
            return new TImageKey(idVer, limitSizePixel);
        }

        #endregion

        #region Abstract Methods
        protected abstract U SendQueryGroup(string idsAsString, string limitSizePixelAsString);
        protected abstract T SendQueryAndCreateBitmapImage(TImageKey key, int idImageVer, int limitSizePixel);
        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the pixel limit from part 1 and the ids from part 2 of a key built by AddList_IFN;
        /// the openness flag in part 0 is not sent.
        /// </summary>
        protected void SendQueryGroup(string key)
        {
            string[] keyParts = key.Split(new char[] { '|' });
            string idsAsString = keyParts[2];
            string limitSizePixelAsString = keyParts[1];

            m_ImageGroupListSent[key] = SendQueryGroup(idsAsString, limitSizePixelAsString);
        }

        protected T SendQueryAndCreateBitmapImage(TImageKey key)
        {
            int idImageVer;
            int limitSizePixel;
            ReadImageKey(key, out idImageVer, out limitSizePixel);

            var response = SendQueryAndCreateBitmapImage(key, idImageVer, limitSizePixel);

            // Records the returned object as the placeholder for this key, so later getter calls
            // return it until the image is registered or requested again.
            m_ImageVerIdListSent[key] = response;
            return response;
        }

        protected T AddImageToLoad(int idImageVer, int limitSizePixel)
        {
            NotifyImageLoadAsked(idImageVer, limitSizePixel);

            var key = GetImageKey(idImageVer, limitSizePixel);
            // The key is sent at once, so it is taken out of the to-load set; otherwise
            // SendRandomLoad_IFP could request it a second time.
            m_ImageVerIdListToLoad.Remove(key);

            var response = SendQueryAndCreateBitmapImage(key);

            return response;
        }

        /// <summary>
        /// Searches linearly by reference, since U is a class and == compares references here.
        /// Returns null when no sent group holds that object.
        /// </summary>
        protected string FindGroupKey(U u)
        {
            foreach (var key in m_ImageGroupListSent.Keys)
            {
                if (m_ImageGroupListSent[key] == u)
                {
                    return key;
                }
            }
            return null;
        }

        protected void RemoveGroup(string key)
        {
            // Only the group map entry is removed; the key stays in the sent dictionary if it is
            // there.
            m_ImageGroupToIdList.Remove(key);
        }
        /// <summary>
        /// Moves the key from sent back to to-load so a later SendRandomLoad_IFP requests it again.
        /// </summary>
        protected void ReloadImage(TImageKey key)
        {
            m_ImageVerIdListSent.Remove(key);
            m_ImageVerIdListToLoad.Add(key);
        }

        /// <summary>
        /// The key leaves the sent dictionary even if the image is already cached, and the first
        /// element registered for a key is the one kept.
        /// </summary>
        protected void RegisterImage(TImageKey key, TCacheImageElement<T> cacheImageElement)
        {
            m_ImageVerIdListSent.Remove(key);

            if (!m_CacheImage.ContainsKey(key))
            {
                m_CacheImage[key] = cacheImageElement;
                m_ManageQueue.Enqueue(cacheImageElement);
            }
        }

        protected bool RegisterGroup(
            string key
            , byte[] binaryMessage
            , Func<byte[], int, int, TCacheImageElement<T>> funcCreateCacheImageElement
            )
        {
            string[] keyParts = key.Split(new char[] { '|' });

            // The key leaves the sent dictionary before the reply is read. If deserialization
            // fails, the group is not put back to be resent, and its id list stays in the group
            // map.
            m_ImageGroupListSent.Remove(key);
            try
            {
                TMessageImageGroup response = Common.Helper.THelperSerialize.DeserializeVerboseBinary<TMessageImageGroup>(binaryMessage);
                foreach (TMsgStructImageGroupItem item in response.List)
                {
                    // The pixel limit comes from the group key, not from the reply items, so every
                    // item is cached at the size the group asked for.
                    int limitSizePixel = Convert.ToInt32(keyParts[1]);
                    TImageKey imageKey = GetImageKey(item.IdVer, limitSizePixel);

                    // Unlike RegisterImage, this overwrites any element already cached under the
                    // same key.
                    m_CacheImage[imageKey] = funcCreateCacheImageElement(item.BinaryData, item.IdVer, limitSizePixel);
                    m_ManageQueue.Enqueue(m_CacheImage[imageKey]);

                    m_ImageVerIdListSent.Remove(imageKey);
                    // Each id received here is dropped from both single-image lists, so a separate
                    // request for it will not be repeated.
                    m_ImageVerIdListToLoad.Remove(imageKey);
                }
                m_ImageGroupToIdList.Remove(key);
            }
            catch (Exception ex)
            {
                // Items handled before the exception stay cached; the log notes the message
                // length, or that the message was null, together with the group key.
                if (binaryMessage != null)
                {
                    Logger.LogException(ex, () => "Binary message length=" + binaryMessage.Length + " and key=" + key);
                }
                else
                {
                    Logger.LogException(ex, () => "Binary message=NULL and key=" + key);
                }

                return false;
            }

            return true;
        }

        #endregion
    }
}
