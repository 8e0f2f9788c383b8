/*
 * Loads FX definitions by versioned id through the generic loader. A request goes out as a
 * TMessageGetFX through the storage singleton, and once the element is ready the listener's
 * OnFXLoaded is called. The loader can also copy every cached FX into a TDataPack and fill its
 * cache from one, so a pack can carry the FX data without separate requests.
 */
using Common.Generic;
using Common.World;
using Message.DataPack;
using Message.FX;
using System;

namespace Player.Loader
{
    public class TFXLoader : TGenericLoader<Client.Loader.TFXCacheElement, Client.Loader.IOnFXLoaded, int>
    {
        public TFXLoader()
            : base()
        { }

        protected override string GetDebugTitle() { return "FX"; }
        /// <summary>
        /// Builds the request for this versioned id and sends it asynchronously; the reply is
        /// handed to the given receiver rather than returned here.
        /// </summary>
        protected override void SendLoadMessage(int idVer, IOnMessageReceived onMessageReceived)
        {
            var msg = new TMessageGetFX();
            msg.IdFXVer = idVer;
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceived, msg);
        }
        protected override void SendEvent(Client.Loader.IOnFXLoaded onLoaded, int idVer)
        {
            // Asks the cache for this id with a null listener before the callback fires; the image
            // detail loader has no such step.
            GetCacheElement_IFP(idVer, null);
            onLoaded.OnFXLoaded(idVer);
        }
        protected override void AfterCacheInitialized(int idVer)
        { }

        internal void FillDataPack(TDataPack dataPack)
        {
            // The pack's FX list is replaced, not appended to, so whatever list the pack held
            // before is lost.
            dataPack.FXList = new TList<TDataPackFX>();
            foreach (var item in m_Cache.Keys)
            {
                var dataPackSFX = new TDataPackFX();
                dataPackSFX.IdVer = item;
                dataPackSFX.Id = m_Cache[item].Id;
                dataPackSFX.Version = m_Cache[item].Version;
                dataPackSFX.IdUser = m_Cache[item].IdUser;
                dataPackSFX.Name = m_Cache[item].Name;
                dataPackSFX.KeyWords = m_Cache[item].KeyWords;
                dataPackSFX.Command = m_Cache[item].Command;
                dataPackSFX.IdImageVer = m_Cache[item].IdImageVer;
                dataPack.FXList.Add(dataPackSFX);
            }
        }

        internal void LoadDataPack(TDataPack dataPack)
        {
            if (dataPack.FXList != null)
            {
                foreach (TDataPackFX fx in dataPack.FXList)
                {
                    // Entries already in the cache are kept, so loading a pack never overwrites
                    // them, and a repeated IdVer inside the pack only counts once.
                    if (!m_Cache.ContainsKey(fx.IdVer))
                    {
                        // Constructor order differs from the field order used in FillDataPack:
                        // Command comes before Name here.
                        var o = new Client.Loader.TFXCacheElement(
                             fx.IdVer
                            , fx.Id
                            , fx.Version
                            , fx.Command
                            , fx.Name
                            , fx.KeyWords
                            , fx.IdUser
                            , fx.IdImageVer);
                        m_Cache[o.IdVer] = o;
                    }
                }
            }
        }
    }
}
