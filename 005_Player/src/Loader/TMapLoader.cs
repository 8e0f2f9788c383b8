/*
 * Loads maps by versioned id through the generic loader, with no data pack support and no extra
 * work after the cache is initialized.
 */
using Common.World;
using Message.DataPack;
using Message.Map;

namespace Player.Loader
{
    public class TMapLoader : TGenericLoader<Client.Loader.TMapCacheElement, Client.Loader.IOnMapLoaded, int>
    {
        public TMapLoader()
            : base()
        { }

        protected override string GetDebugTitle() { return "Map"; }
        /// <summary>
        /// The request goes out asynchronously as a TMessageGetMap, and the reply is passed to the
        /// receiver.
        /// </summary>
        protected override void SendLoadMessage(int idVer, IOnMessageReceived onMessageReceived)
        {
            var msg = new TMessageGetMap();
            msg.IdMapVer = idVer;
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceived, msg);
        }
        protected override void SendEvent(Client.Loader.IOnMapLoaded onLoaded, int idVer)
        {
            onLoaded.OnMapLoaded(idVer);
        }
        protected override void AfterCacheInitialized(int idVer)
        { }
    }
}
