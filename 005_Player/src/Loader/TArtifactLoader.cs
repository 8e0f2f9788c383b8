/*
 * Loads artifacts keyed by an integer id: it sends TMessageGetArtifact, notifies listeners through
 * OnArtifactLoaded, and initializes each artifact as soon as it is cached.
 */
using Client;
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.World;
using Message.Avatar;
using Common.Helper;

namespace Player.Loader
{
    public class TArtifactLoader : TGenericLoader<TArtifact, IOnArtifactLoaded, int>
    {
        protected override string GetDebugTitle() { return "Artifact"; }

        protected override void SendLoadMessage(int idVer, IOnMessageReceived onMessageReceived)
        {
            TMessageGetArtifact messageGetArtifact = new TMessageGetArtifact();
            messageGetArtifact.Id = idVer;
            TStorageSingleton.GetSingleton().SendDataAsync(onMessageReceived, messageGetArtifact);
        }

        protected override void SendEvent(IOnArtifactLoaded onLoaded, int idVer)
        {
            onLoaded.OnArtifactLoaded(idVer);
        }

        /// <summary>
        /// Called from OnCacheLoaded right after the artifact is stored and before waiting
        /// listeners are notified, so listeners get an initialized artifact.
        /// </summary>
        protected override void AfterCacheInitialized(int idVer)
        {
            m_Cache[idVer].Init();
        }

        public override void NotifyLoadingAsked(int id)
        {
            base.NotifyLoadingAsked(id);
        }
    }
}
