/*
 * Loads animations keyed by an integer version id through the generic loader. A load request sends
 * TMessageGetAnimation through the storage singleton, and each waiting listener is told through
 * OnAnimationLoaded. No extra work is done after caching. FillDataPack copies every cached
 * animation into a data pack, and LoadDataPack fills the cache from one.
 */
using Client;
using Client.Loader;
using Common.Generic;
using Common.World;
using Message.Animation;
using Message.DataPack;
using Common.Helper;

namespace Player.Loader
{
    public class TAnimationLoader : TGenericLoader<TAnimationCacheElement, IOnAnimationLoaded, int>
    {
        protected override string GetDebugTitle() { return "Animation"; }

        protected override void SendLoadMessage(int idVer, IOnMessageReceived onMessageReceived)
        {
            TMessageGetAnimation message = new TMessageGetAnimation();
            message.IdAnimationVer = idVer;
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceived, message);
        }
        protected override void SendEvent(IOnAnimationLoaded onLoaded, int idVer)
        {
            onLoaded.OnAnimationLoaded(idVer);
        }
        protected override void AfterCacheInitialized(int idVer) { }
        internal void FillDataPack(TDataPack dataPack)
        {
            // Replaces any list already on the data pack, so the pack ends up holding exactly the
            // current cache contents.
            dataPack.AnimationList = new TList<TDataPackAnimation>();
            foreach (int idVer in m_Cache.Keys)
            {
                TDataPackAnimation pack = new TDataPackAnimation();
                pack.IdVer = idVer;
                pack.Id = m_Cache[idVer].Id;
                pack.Version = m_Cache[idVer].Version;
                pack.IdUser = m_Cache[idVer].IdUser;
                pack.Name = m_Cache[idVer].Name;
                pack.KeyWords = m_Cache[idVer].KeyWords;
                pack.SortedKeys = m_Cache[idVer].SortedKeys;
                pack.IsPingPong = m_Cache[idVer].IsPingPong;

                dataPack.AnimationList.Add(pack);
            }
        }

        internal void LoadDataPack(TDataPack dataPack)
        {
            if (dataPack.AnimationList != null)
            {
                foreach (TDataPackAnimation pack in dataPack.AnimationList)
                {
                    // Entries already cached are kept as they are, so a pack cannot overwrite a
                    // loaded animation.
                    if (!m_Cache.ContainsKey(pack.IdVer))
                    {
                        TAnimationCacheElement cache = new TAnimationCacheElement(pack.IdVer, pack.Id, pack.Version, pack.SortedKeys, pack.Name, pack.KeyWords, pack.IdUser, pack.IsPingPong);
                        // The element is written straight into the cache instead of through
                        // OnCacheLoaded, so the id is not removed from the sent set and listeners
                        // waiting on it are not called.
                        m_Cache[cache.IdVer] = cache;
                        AfterCacheInitialized(cache.IdVer);
                    }
                }
            }
        }
    }
}
