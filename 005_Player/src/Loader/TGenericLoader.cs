/*
 * Base class for asset loaders that cache server data by key and call listeners when an asset
 * arrives. Requested keys go into a to-load set through Add_IFN or GetCacheElement_IFP.
 * SendLoadMessages sends requests for keys not yet cached and moves them into a sent set.
 * OnCacheLoaded stores the answer, drops the key from the sent set, runs AfterCacheInitialized and
 * then calls every listener waiting on that key. Subclasses supply the request message, the
 * listener event, the post-cache step and a debug title. Init supplies the logger.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Generic;
using Common.Interface;
using Common.World;
using Common.Helper;

namespace Player.Loader
{
    /// <summary>
    /// The class constraint lets GetCacheElement_IFP return null through default(T) when an element
    /// is not yet loaded.
    /// </summary>
    public abstract class TGenericLoader<T, U, K> : TSuper where T : class
    {
        private ILog m_Logger;

        /// <summary>
        /// Keys asked for but not yet sent to the server.
        /// </summary>
        protected readonly TSet<K> m_VerIdListToLoad;

        /// <summary>
        /// Keys whose request has gone out and whose answer has not reached OnCacheLoaded yet.
        /// </summary>
        protected readonly TSet<K> m_VerIdListSent;

        /// <summary>
        /// Listeners waiting per key; they are called once and then dropped in SendLoadedEvents.
        /// </summary>
        protected readonly TDictionary<K, TList<U>> m_DicoOnAssetLoaded;

        protected readonly TDictionary<K, T> m_Cache;

        protected ILog Logger
        {
            get { return m_Logger; }
        }

        public int NbToLoad
        {
            get
            {
                return m_VerIdListToLoad.Count;
            }
        }

        public int NbSent
        {
            get
            {
                return m_VerIdListSent.Count;
            }
        }

        public TGenericLoader()
        {
            m_VerIdListToLoad = new TSet<K>();
            m_VerIdListSent = new TSet<K>();
            m_DicoOnAssetLoaded = new TDictionary<K, TList<U>>();
            m_Cache = new TDictionary<K, T>();
        }

        public void Init(ILog logger)
        {
            m_Logger = logger;
        }

        /// <summary>
        /// Moves every sent but unanswered key back to the to-load set, so the next
        /// SendLoadMessages sends its request again.
        /// </summary>
        public void AskReSend()
        {
            m_VerIdListToLoad.UnionWith(m_VerIdListSent);
            m_VerIdListSent.Clear();
        }

        /// <summary>
        /// Hook called just before a key enters the to-load set; the base does nothing.
        /// </summary>
        public virtual void NotifyLoadingAsked(K id)
        {
        }

        // On envoi les messages LoadXXX
        public void SendLoadMessages(IOnMessageReceived onMessageReceived)
        {
            // Already-cached keys are noted and removed after the loop, because the set being
            // enumerated cannot be changed inside it.
            TList<K> listDejaCachee = null;
            if (m_VerIdListToLoad.Count > 0)
            {
                foreach (K idVer in m_VerIdListToLoad)
                {
                    if (!m_Cache.ContainsKey(idVer))
                    {
                        SendLoadMessage(idVer, onMessageReceived);
                    }
                    else
                    {
                        // Si l'asset est en cache on le note pour supprimer de la liste APRES
                        if (listDejaCachee == null)
                        {
                            listDejaCachee = new TList<K>();
                        }
                        listDejaCachee.Add(idVer);
                    }
                }
                // On supprime les asset deja en cache de vo
                if (listDejaCachee != null)
                {
                    foreach (K idVer in listDejaCachee)
                    {
                        m_VerIdListToLoad.Remove(idVer);
                    }
                }
                // On met le contenu de VO dans VenteAEnvoyer
                m_VerIdListSent.UnionWith(m_VerIdListToLoad);

                //On vide VO
                m_VerIdListToLoad.Clear();
            }
        }

        /// <summary>
        /// Returns the title, the loaded count and the total tracked. For example, 3 cached, 1 sent
        /// and 2 queued give (title, 3, 6).
        /// </summary>
        public virtual TTriplet<string, int, int> GetAdvance()
        {
            return new TTriplet<string, int, int>(GetDebugTitle(), (int)m_Cache.Count, (int)(m_Cache.Count + m_VerIdListSent.Count + m_VerIdListToLoad.Count));
        }

        public string GetDebugString(bool oneLine)
        {
            if (oneLine)
            {
                return GetDebugTitle() + ": " + m_Cache.Count + "/" + (m_Cache.Count + m_VerIdListSent.Count + m_VerIdListToLoad.Count);
            }
            else
            {
                string sOutPut = GetDebugTitle() + ": InCache=" + m_Cache.Count;

                if (m_VerIdListSent.Count > 0)
                {
                    sOutPut += ", Sent=" + m_VerIdListSent.Count;
                }
                if (m_VerIdListToLoad.Count > 0)
                {
                    sOutPut += ", NotSent=" + m_VerIdListToLoad.Count;
                }
                return sOutPut;
            }
        }

        /// <summary>
        /// True while any key is queued or awaiting an answer; waiting listeners alone do not
        /// count.
        /// </summary>
        public virtual bool IsDuringLoading()
        {
            return NbToLoad + NbSent > 0;
        }

        protected abstract void SendEvent(U onLoaded, K idVer);

        protected abstract void AfterCacheInitialized(K idVer);

        protected abstract string GetDebugTitle();

        protected abstract void SendLoadMessage(K idVer, IOnMessageReceived onMessageReceived);

        /// <summary>
        /// An override that returns true must have put the element into m_Cache, because
        /// GetCacheElement_IFP reads it right away. Returning false with tryStandardLoad false
        /// stops the key from being queued.
        /// </summary>
        protected virtual bool LocalLoad(K idVer, out bool tryStandardLoad)
        {
            tryStandardLoad = true;
            return false;
        }

        /// <summary>
        /// Does nothing for a key that is cached, sent or queued, and registers no listener.
        /// </summary>
        public void Add_IFN(K idVer)
        {
            bool tryStandardLoad;

            if (!m_Cache.ContainsKey(idVer) && !m_VerIdListSent.Contains(idVer) && !m_VerIdListToLoad.Contains(idVer))
            {
                if (!LocalLoad(idVer, out tryStandardLoad))
                {
                    if (tryStandardLoad)
                    {
                        NotifyLoadingAsked(idVer);
                        m_VerIdListToLoad.Add(idVer);
                    }
                }
            }
        }

        protected void SendLoadedEvents(K idVer)
        {
            // On prend le IOnAssetLoaded en attente
            if (m_DicoOnAssetLoaded.ContainsKey(idVer))
            {
                // The list is detached from the dictionary before the listeners run, so the loop
                // iterates only the listeners registered up to this point.
                ICollection<U> col = m_DicoOnAssetLoaded[idVer];

                // On vide la liste
                m_DicoOnAssetLoaded.Remove(idVer);

                foreach (U onLoaded in col)
                {
                    SendEvent(onLoaded, idVer);
                }
            }
            // On supprime
            m_DicoOnAssetLoaded.Remove(idVer);
        }

        public void OnCacheLoaded(T cacheElement, K idVer)
        {
            // The key leaves the sent set even when it is already cached. A second answer for a
            // cached key keeps the first element and calls no listener again.
            m_VerIdListSent.Remove(idVer);
            if (!m_Cache.ContainsKey(idVer))
            {
                m_Cache[idVer] = cacheElement;
                AfterCacheInitialized(idVer);
                // On envoi les evenement en attente
                SendLoadedEvents(idVer);
            }
        }

        /// <summary>
        /// Returns a copy, so later changes to the cache do not affect a caller iterating the
        /// result.
        /// </summary>
        public ICollection<T> GetAllLoadedElements()
        {
            TList<T> list = new TList<T>();
            list.AddRange(m_Cache.Values);
            return list;
        }

        /// <summary>
        /// Returns the element at once if cached or loaded locally. Otherwise it queues the key
        /// unless a request was already sent, registers the listener, and returns null; the
        /// listener is called later from OnCacheLoaded.
        /// </summary>
        public T GetCacheElement_IFP(K idVer, U onLoaded)
        {
            if (m_Cache.ContainsKey(idVer))
            {
                return m_Cache[idVer];
            }

            bool tryStandardLoad;

            if (LocalLoad(idVer, out tryStandardLoad))
            {
                return m_Cache[idVer];
            }

            // Une chance de chargement safe ?
            if (tryStandardLoad)
            {
                // Est t elle deja ventée a envouer (SENT) ?
                if (!m_VerIdListSent.Contains(idVer))
                {
                    NotifyLoadingAsked(idVer);
                    // The to-load set ignores duplicates, so asking again for a queued key adds
                    // nothing.
                    m_VerIdListToLoad.Add(idVer);
                }
            }
            // On ajoute la demande car le résultat sera asynchrone et il faudra la transmettre
            // On a besoin dle la lier a l'assetVersionId
            if (onLoaded != null)
            {
                if (!m_DicoOnAssetLoaded.ContainsKey(idVer))
                {
                    m_DicoOnAssetLoaded[idVer] = new TList<U>();
                }
                m_DicoOnAssetLoaded[idVer].Add(onLoaded);
            }
            return default(T);
        }

        public bool CacheContains(K id)
        {
            return m_Cache.ContainsKey(id);
        }

        /// <summary>
        /// Removes only the cached element; waiting listeners and queue state stay as they are, and
        /// a later request loads the key again.
        /// </summary>
        public void ClearCache_IFN(K id)
        {
            if (m_Cache.ContainsKey(id))
            {
                m_Cache.Remove(id);
            }
        }
    }
}
