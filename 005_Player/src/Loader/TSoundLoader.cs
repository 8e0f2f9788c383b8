/*
 * Keeps sound data in memory by sound version id. Each id moves through three stages: waiting to
 * be requested, sent with its context object and pending cache element, and cached. Callers either
 * queue ids with Add_IFN and let SendRandomLoad_IFP request one at a time, or call
 * GetOrCreateSound to get an element at once, which runs the subclass's SendQueryAndCreateSound.
 * Subclasses send queries through RegisterQuery and handle replies with RegisterSound, or with
 * ReloadSound to requeue the id. AskReSend moves every sent id back to waiting after a
 * reconnection, and the protected helpers take no lock themselves.
 */
using System;
using System.Collections.Generic;
using Common.Generic;
using Client;
using Common.World;
using Common.Interface;
using Message.Sound;
using Client.Loader;
using Message.Directory;
using Message.DataPack;
using Common.Helper;

namespace Player.Loader
{
    /// <summary>
    /// T is the context object stored beside each sent query and searched by FindId. U is the cache
    /// element, which needs a parameterless constructor so LoadDataPack can build elements.
    /// </summary>
    public abstract class TSoundLoader<T,U> : TSuper
        where T : class
        where U : TSoundCacheElement, new()
    {
        private ILog m_Logger;
        protected ILog Logger { get { return m_Logger; } }
        /// <summary>
        /// Protected so subclasses can lock the same object as the public members.
        /// </summary>
        protected object m_CriticalSection;
        /// <summary>
        /// Ids waiting to be requested. Being a set, it never holds the same id twice.
        /// </summary>
        private TSet<int> m_SoundVerIdListToLoad;
        //object foundIn NotifyToken[] defines the context
        //set null if not linked to a UnitDescSource
        //necessary for 1) GUI 2) SoundSourcePool
        private TDictionary<int, TPair<T, U>> m_SoundVerIdListSent;

        //In general, there are few sounds, we can keep them all in memory.
        private TDictionary<int, U> m_CacheSound;

        /// <summary>
        /// Called with m_CriticalSection held. GetOrCreateSound hands the result to its caller,
        /// while SendRandomLoad_IFP discards it.
        /// </summary>
        protected abstract U SendQueryAndCreateSound(int idSoundVer);

        /// <summary>
        /// When true, most members do nothing and both counters report 0. GetOrCreateSound,
        /// GetAdvance, FillDataPack and the protected helpers other than ReloadSound ignore this
        /// flag.
        /// </summary>
        public virtual bool DoNotUse { get { return false; } }
        public TSoundLoader()
        {
            m_CriticalSection = new object();
            m_SoundVerIdListToLoad = new TSet<int>();
            m_SoundVerIdListSent = new TDictionary<int, TPair<T, U>>();
            m_CacheSound = new TDictionary<int, U>();
        }

        //The only way to initialize the instance
        public void Init(ILog logger)
        {
            m_Logger = logger;
        }

        //Called when connexion is restored
        public void AskReSend()
        {
            if (!DoNotUse)
                lock (m_CriticalSection)
                {
                    // Each id is queued again without duplicates, and the context paired with it
                    // is lost because the sent map is cleared.
                    m_SoundVerIdListToLoad.UnionWith(m_SoundVerIdListSent.Keys);
                    m_SoundVerIdListSent.Clear();
                }
        }

        public virtual bool IsDuringLoading()
        {
            return NbToLoad + NbSent > 0;
        }

        public int NbSent { get { if (DoNotUse) return 0; lock (m_CriticalSection) return m_SoundVerIdListSent.Count; } }
        public int NbToLoad { get { if (DoNotUse) return 0; lock (m_CriticalSection) return m_SoundVerIdListToLoad.Count; } }

        public void SendRandomLoad_IFP()
        {
            if (!DoNotUse)
                lock (m_CriticalSection)
                {
                    // Takes one arbitrary waiting id out of the set. If that id is already cached,
                    // no query is sent and the id is simply dropped.
                    int id = m_SoundVerIdListToLoad.PopRandom();
                    if (!m_CacheSound.ContainsKey(id))
                        SendQueryAndCreateSound(id);
                }
        }

        protected int FindId(T t)
        {
            int res = -1;
            // This is a linear scan using reference equality on T. It returns -1 when nothing
            // matches, and when several ids match, the last one enumerated wins.
            foreach (int id in m_SoundVerIdListSent.Keys)
                if (m_SoundVerIdListSent[id].First == t)
                    res = id;
            return res;
        }

        protected void ReloadSound(int foundId)
        {
            if (!DoNotUse)
            {
                // Moves the id from sent back to waiting, so a later SendRandomLoad_IFP can
                // request it again.
                m_SoundVerIdListSent.Remove(foundId);
                m_SoundVerIdListToLoad.Add(foundId);
            }
        }
        protected U RegisterSound(int foundId, TMsgSound msgSound)
        {
            U soundCacheElement = default(U);
            // On the first reply, the pending element becomes the cached one. If the id is already
            // cached, default(U) is returned and only the sent entry is dropped. When the id isn't
            // cached, it must be in the sent map.
            if (!m_CacheSound.ContainsKey(foundId))
            {
                soundCacheElement = m_SoundVerIdListSent[foundId].Second;
                m_CacheSound[foundId] = soundCacheElement;
            }
            m_SoundVerIdListSent.Remove(foundId);
            return soundCacheElement;
        }

        protected U RegisterQuery(T t, U soundCacheElement, int idSoundVer)
        {
            TMessageGetAssetDetail msgGetAssetDetail = new TMessageGetAssetDetail();
            msgGetAssetDetail.IdVer = idSoundVer;
            msgGetAssetDetail.Type = Message.Directory.TMsgStructDirectoryItem.SOUND;
            // The element itself is passed as the receiver of the asset-detail reply.
            TStorageSingleton.GetSingleton().SendDataAsync(soundCacheElement, msgGetAssetDetail);
            // Recording the pair lets GetOrCreateSound return this same element before the reply
            // arrives, and lets FindId locate it by context.
            m_SoundVerIdListSent[idSoundVer] = new TPair<T, U>(t, soundCacheElement);
            return soundCacheElement;
        }

        protected void UpdateRegisteredQuery(int foundId, T t)
        {
            m_SoundVerIdListSent[foundId].First = t;
        }

        private U AddSoundToLoad(int idSoundVer, bool returnASoundSourceNow)
        {
            // When true, the id leaves the waiting set and is queried now. When false, it is only
            // queued and default(U) is returned.
            if (returnASoundSourceNow)
            {
                m_SoundVerIdListToLoad.Remove(idSoundVer);
                U soundCacheElement = SendQueryAndCreateSound(idSoundVer);
                return soundCacheElement;
            }
            else
            {
                m_SoundVerIdListToLoad.Add(idSoundVer);
                return default(U);
            }
        }

        //Register id without knowing them
        public void Add_IFN(int idSoundVer)
        {
            if (!DoNotUse)
                lock (m_CriticalSection)
                    if (!m_CacheSound.ContainsKey(idSoundVer) && !m_SoundVerIdListSent.ContainsKey(idSoundVer))
                        AddSoundToLoad(idSoundVer, false);
        }

        public U GetOrCreateSound(int idSoundVer)
        {
            U u;
            lock (m_CriticalSection)
            {
                // Checks the cache first, then the pending element, and queries only as a last
                // resort. So two calls made before the reply arrives get the same element from a
                // single query.
                if (m_CacheSound.ContainsKey(idSoundVer))
                    u = m_CacheSound[idSoundVer];
                else
                    if (m_SoundVerIdListSent.ContainsKey(idSoundVer))
                    u = m_SoundVerIdListSent[idSoundVer].Second;
                else
                    u = AddSoundToLoad(idSoundVer, true);
            }
            return u;
        }

        public virtual TTriplet<string, int, int> GetAdvance()
        {
            TTriplet<string, int, int> res;

            lock (m_CriticalSection)
            {
                // Returns done and total counts. For example, 3 cached, 1 sent and 2 waiting gives
                // ("Sound", 3, 6).
                res = new TTriplet<string, int, int>(
                "Sound",
                m_CacheSound.Count
                , m_CacheSound.Count + m_SoundVerIdListSent.Count + m_SoundVerIdListToLoad.Count);
            }

            return res;
        }

        public string GetDebugString(bool oneLine)
        {
            int nbByteSend = 0;
            lock (m_CriticalSection)
            {
                // Only cached elements are counted, and any element whose BinarySound is null adds
                // nothing.
                foreach (U soundCacheElement in m_CacheSound.Values)
                    if (soundCacheElement.BinarySound != null)
                        nbByteSend += soundCacheElement.BinarySound.Length;

                if (oneLine)
                {
                    // With the numbers above and 1024 bytes, this gives "Sound3/6, 1024 bytes".
                    return "Sound" + m_CacheSound.Count + "/" + (m_CacheSound.Count + m_SoundVerIdListSent.Count + m_SoundVerIdListToLoad.Count) + ", " + nbByteSend + " bytes";
                }

                string res = "Sound: InCache=" + m_CacheSound.Count;
                if (m_SoundVerIdListSent.Count > 0) res += ", Sent=" + m_SoundVerIdListSent.Count;
                if (m_SoundVerIdListToLoad.Count > 0) res += ", NotSent=" + m_SoundVerIdListToLoad.Count;
                res += Environment.NewLine + "Sound bytes = " + nbByteSend;

                return res;
            }
        }

        public void FillDataPack(TDataPack dataPack)
        {
            // Replaces any existing list with one entry per cached sound.
            dataPack.SoundList = new TList<TDataPackSound>();
            foreach (int idVer in m_CacheSound.Keys)
            {
                TDataPackSound soundDataPack = new TDataPackSound();
                soundDataPack.IdVer = idVer;
                soundDataPack.IsMP3 = m_CacheSound[idVer].IsMP3;
                soundDataPack.BinaryData = m_CacheSound[idVer].BinarySound;
                soundDataPack.MsgStructDirectoryItem = m_CacheSound[idVer].MsgStructDirectoryItem;
                dataPack.SoundList.Add(soundDataPack);
            }
        }

        internal void LoadDataPack(TDataPack dataPack,Action<U,TDataPackSound> actionInit,int indiceToLoad, int nbIndiceToLoad)
        {
            if (!DoNotUse)
            {
                // Splits the list into nbIndiceToLoad slices and loads slice indiceToLoad. For
                // example, with 10 sounds in 3 slices, index 0 covers 0..2, index 1 covers 3..5
                // and index 2 covers 6..9. Calling every index once covers each item exactly once.
                int loBoundAll = indiceToLoad * dataPack.SoundList.Count / nbIndiceToLoad;
                int upBoundAll = (indiceToLoad + 1) * dataPack.SoundList.Count / nbIndiceToLoad - 1;
                for (int indexAll = loBoundAll; indexAll <= upBoundAll; indexAll++)
                {
                    TDataPackSound soundDataPack = dataPack.SoundList[indexAll];
                    {
                        // Existing cache entries are kept, and actionInit fills each new element
                        // from its pack entry.
                        if (!m_CacheSound.ContainsKey(soundDataPack.IdVer))
                        {
                            U soundCacheElement = new U();
                            actionInit(soundCacheElement, soundDataPack);
                            m_CacheSound[soundDataPack.IdVer] = soundCacheElement;
                        }
                    }
                }
            }
        }
    }
}
