/*
 * Loads image details by versioned id: name, keywords, owner, an ARGB colour, a pixel size and a
 * sub-rectangle. Requests go out as TMessageGetImageDetail through the storage singleton, and the
 * listener's OnImageLoaded is called when one completes. The cache can also be written into a
 * TDataPack and read back from one. On the way into the pack the rectangle is split into four
 * integers, and on the way back it is rebuilt.
 */
using Common.Generic;
using Common.World;
using Message.DataPack;
using Message.Image;
using System;

namespace Player.Loader
{
    public class TImageDetailLoader : TGenericLoader<Client.Loader.TImageCacheElement, Client.Loader.IOnImageDetailLoaded, int>
    {
        public TImageDetailLoader()
            : base()
        { }

        protected override string GetDebugTitle() { return "ImageDetail"; }
        /// <summary>
        /// Sends the request asynchronously; the reply is delivered to the given receiver, not
        /// returned.
        /// </summary>
        protected override void SendLoadMessage(int idVer, IOnMessageReceived onMessageReceived)
        {
            var msg = new TMessageGetImageDetail();
            msg.ImageVerId = idVer;
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceived, msg);
        }
        /// <summary>
        /// Unlike the FX loader, no cache lookup happens before the listener is notified.
        /// </summary>
        protected override void SendEvent(Client.Loader.IOnImageDetailLoaded onLoaded, int idVer)
        {
            onLoaded.OnImageLoaded(idVer);
        }
        protected override void AfterCacheInitialized(int idVer)
        { }

        public void FillDataPack(TDataPack dataPack)
        {
            // The pack's detail list is replaced, so any earlier list on the pack is discarded.
            dataPack.ImageDetailList = new TList<TDataPackImageDetail>();
            foreach (var item in m_Cache.Keys)
            {
                var dataPackImageDetail = new TDataPackImageDetail();
                dataPackImageDetail.IdVer = item;
                dataPackImageDetail.Id = m_Cache[item].Id;
                dataPackImageDetail.Version = m_Cache[item].Version;
                dataPackImageDetail.IdUser = m_Cache[item].IdUser;
                dataPackImageDetail.Name = m_Cache[item].Name;
                dataPackImageDetail.KeyWords = m_Cache[item].KeyWords;
                dataPackImageDetail.A = m_Cache[item].A;
                dataPackImageDetail.R = m_Cache[item].R;
                dataPackImageDetail.G = m_Cache[item].G;
                dataPackImageDetail.B = m_Cache[item].B;
                dataPackImageDetail.SizeX = m_Cache[item].SizeX;
                dataPackImageDetail.SizeY = m_Cache[item].SizeY;
                // TRectInt is flattened into four ints because the pack entry stores plain fields;
                // LoadDataPack puts them back together in the same X, Y, Width, Height order.
                dataPackImageDetail.RectX = m_Cache[item].RectInt.X;
                dataPackImageDetail.RectY = m_Cache[item].RectInt.Y;
                dataPackImageDetail.RectWidth = m_Cache[item].RectInt.Width;
                dataPackImageDetail.RectHeight = m_Cache[item].RectInt.Height;
                dataPack.ImageDetailList.Add(dataPackImageDetail);
            }
        }

        internal void LoadDataPack(TDataPack dataPack)
        {
            // A pack with no detail list leaves the cache untouched.
            if (dataPack.ImageDetailList != null)
            {
                foreach (TDataPackImageDetail imageD in dataPack.ImageDetailList)
                {
                    // Existing cache entries win, and only the first pack entry for a given IdVer
                    // is used.
                    if (!m_Cache.ContainsKey(imageD.IdVer))
                    {
                        // Rebuilds the rectangle from the four fields written by FillDataPack; for
                        // example X=10, Y=20, Width=64, Height=32 gives a 64 by 32 rectangle at
                        // (10,20).
                        var rect = new Common.Geom.TRectInt(imageD.RectX, imageD.RectY, imageD.RectWidth, imageD.RectHeight);
                        var o = new Client.Loader.TImageCacheElement(
                            imageD.IdVer
                            , imageD.Id
                            , imageD.Version
                            , imageD.Name
                            , imageD.KeyWords
                            , imageD.IdUser
                            , imageD.A
                            , imageD.R
                            , imageD.G
                            , imageD.B
                            , imageD.SizeX
                            , imageD.SizeY
                            , rect);
                        m_Cache[imageD.IdVer] = o;
                    }
                }
            }
        }
    }
}
