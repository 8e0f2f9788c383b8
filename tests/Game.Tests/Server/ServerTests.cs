/*
 * Sends requests to an in-process game server through the client's query code, then checks the
 * replies. Ask starts one server on a free loopback port the first time it is called, along with a
 * TQueryQueue subclass that posts over HTTP synchronously. Each later Ask enqueues one message,
 * sends it, and returns the reply captured by a callback. m_Server, m_Queue and m_Errors are
 * static, so every test in the class shares them. The load-step test instead starts its own server
 * on port 3001 in editor mode, then a bare listener that answers with the wrong packet type.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Client.Protocol;
using Common.Compress;
using Common.Generic;
using Common.ODX;
using Common.Protocol;
using Common.Server;
using Common.World;
using GameServer;
using Message.Avatar;
using Message.Base;
using Message.User;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Runs alone: the server and the client code share TODX.GetSingleton() and port 3001.
    /// </summary>
    [CollectionDefinition("Server", DisableParallelization = true)]
    public class TServerCollection
    {
    }

    /// <summary>
    /// The game-server stand-in started in process and spoken to by the client's own code:
    /// TQueryQueue on a free port, TLoadStepLoadBaseUrl on its editor address localhost:3001.
    /// </summary>
    [Collection("Server")]
    public class ServerTests
    {
        /// <summary>
        /// Runs each action immediately on the calling thread and ignores forceAsyncIfMainThread;
        /// Ask relies on this when it reads callback.Received right after sending.
        /// </summary>
        private class TImmediateDispatcher : IUIThreadDispatcher
        {
            public void Dispatch(bool forceAsyncIfMainThread, Action action)
            {
                action();
            }
        }

        /// <summary>
        /// Keeps only the most recent message it was handed.
        /// </summary>
        private class TCallback : IOnMessageReceived
        {
            public TMessage Received;

            public void OnMessageReceived(TMessage message)
            {
                Received = message;
            }
        }

        /// <summary>
        /// The web layer: posts the packet's bytes at once and hands the body to ReceiveResponse.
        /// </summary>
        private class TQueryQueueHttp : TQueryQueue
        {
            /// <summary>
            /// One HttpClient is shared by every instance of this queue.
            /// </summary>
            private static readonly HttpClient m_Client = new HttpClient();

            /// <summary>
            /// Blocks on each .Result, so the response reaches ReceiveResponse before this method
            /// returns. Only the first length bytes of the packet buffer are posted, and the body
            /// is decoded as UTF-8 text because ReceiveResponse takes a string.
            /// </summary>
            protected override TQuerySent CreateWebQuery(int paquetCookie, int nbAttempt, Uri uri)
            {
                int length;
                byte[] bytes = GetPaquetToSend(paquetCookie, out length);
                TQuerySent querySent = new TQuerySent(uri, paquetCookie);
                HttpResponseMessage response = m_Client.PostAsync(uri, new ByteArrayContent(bytes, 0, length)).Result;
                byte[] body = response.Content.ReadAsByteArrayAsync().Result;
                ReceiveResponse(Encoding.UTF8.GetString(body, 0, body.Length), querySent);
                return querySent;
            }
        }

        private static TODX m_ODX;
        private static TGameServer m_Server;
        private static TQueryQueueHttp m_Queue;
        /// <summary>
        /// Collects each TMessageError that the queue passes to its error action; it is shared
        /// across tests and cleared only where a test does so.
        /// </summary>
        private static TList<TMessageError> m_Errors = new TList<TMessageError>();

        /// <summary>
        /// One TODX for the server and the client code, registered as SPageStart does.
        /// </summary>
        private static TODX ODX()
        {
            m_ODX = TGameODX.Get();
            return m_ODX;
        }

        private static TMessage Ask(TMessage message, TMsgStructUserAuth userAuth)
        {
            if (m_Server == null)
            {
                // Binding to port 0 lets the OS choose a free port, which is read and then
                // released for the server to bind.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                m_Server = new TGameServer(ODX(), TServerData.Load(ODX(), Path.Combine(AppContext.BaseDirectory, "Data")), port, new TServerLog(-2));
                m_Server.Start();
                m_Queue = new TQueryQueueHttp();
                m_Queue.SetServerUri(new Uri(m_Server.BaseUrl));
                // The third argument sends errors to m_Errors; the queue dispatches through the
                // immediate dispatcher.
                m_Queue.Init(null, new TImmediateDispatcher(), error => m_Errors.Add(error), null, "", null);
            }
            TQueryMessage queryMessage = new TQueryMessage();
            queryMessage.Message = message;
            TCallback callback = new TCallback();
            // The message waits in the queue until Send_IFP. Because the HTTP layer is
            // synchronous, nothing remains pending afterwards, as the next assertion checks.
            m_Queue.Enqueue(queryMessage, callback, userAuth);
            m_Queue.Send_IFP();
            Assert.Equal(0, m_Queue.NbPendingQueries);
            return callback.Received;
        }

        [Fact]
        public void LoadBaseUrlPaquetGetsFreeDataWithVersionKeyAndUrl()
        {
            // Built as TLoadStepLoadBaseUrl builds it, with the anonymous user.
            TMessageFreeData messageFreeData = new TMessageFreeData();
            messageFreeData.UniqueKey = "device-1";
            messageFreeData.DeviceType = "Phone";
            messageFreeData.IdCampaign = 2;
            messageFreeData.System = "Android";
            messageFreeData.FreeData = new TList<TMsgStructKeyValue>();
            messageFreeData.FreeData.Add(new TMsgStructKeyValue("OS", "Android"));

            TMessageFreeData reply = Ask(messageFreeData, new TMsgStructUserAuth(23, null)) as TMessageFreeData;

            // The reply carries the registered messages' version key and the server's own base
            // URL.
            Assert.Equal(Message.RegisterMessage.VersionKey, reply.VersionKey);
            Assert.Equal(m_Server.BaseUrl, reply.URL);
        }

        private static string LoadBaseUrl(out string error)
        {
            // Resetting to empty prevents a value left by an earlier call from passing as this
            // call's result; the refused case expects it to stay empty.
            Loader.TLoaderSingleton.BASE_URL_RECEIVED = "";
            Loader.TLoadStepLoadBaseUrl step = new Loader.TLoadStepLoadBaseUrl();
            DateTime end = DateTime.Now.AddSeconds(10);
            // Polls Load every 5 ms until it returns true or 10 seconds pass; error keeps the
            // value from the last call.
            while (!step.Load(null, out error) && DateTime.Now < end)
            {
                Thread.Sleep(5);
            }
            return Loader.TLoaderSingleton.BASE_URL_RECEIVED;
        }

        /// <summary>
        /// TLoadStepLoadBaseUrl itself, in editor mode (its fixed address localhost:3001): the
        /// server's reply gives the base address; a reply that is not one TPaquetResponseList (here
        /// a TPaquetQueryList) is refused.
        /// </summary>
        [Fact]
        public void LoadBaseUrlStepTakesTheServerReplyAndRefusesAnother()
        {
            // Saves the editor flag and forces it on so the step uses its fixed address
            // localhost:3001; the finally block restores it.
            bool isEditor = UnityEngine.Application.isEditor;
            UnityEngine.Application.isEditor = true;
            try
            {
                TODX odx = ODX();
                TGameServer server = new TGameServer(odx, TServerData.Load(odx, Path.Combine(AppContext.BaseDirectory, "Data")), 3001, new TServerLog(-2));
                server.Start();
                string error;
                string baseUrl = LoadBaseUrl(out error);
                // The server is stopped before the listener binds the same port.
                server.Stop();
                Assert.Null(error);
                Assert.Equal("http://localhost:3001", baseUrl);

                // Answers one request with a well-formed but wrong packet: a TPaquetQueryList,
                // serialized, compressed, base64-encoded and sent as UTF-8 text.
                HttpListener wrongServer = new HttpListener();
                wrongServer.Prefixes.Add("http://localhost:3001/");
                wrongServer.Start();
                // Runs on another task because GetContext blocks until the step's request arrives.
                Task.Run(() =>
                {
                    HttpListenerContext context = wrongServer.GetContext();
                    byte[] reply = Encoding.UTF8.GetBytes(Convert.ToBase64String(new TCompressor().Compress(odx.SerializeFastBinary(new TPaquetQueryList()))));
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });
                baseUrl = LoadBaseUrl(out error);
                wrongServer.Close();
                Assert.Equal("Bad response from server", error);
                Assert.Equal("", baseUrl);
            }
            finally
            {
                UnityEngine.Application.isEditor = isEditor;
            }
        }

        [Fact]
        public void NewUserGetsTheAvatarItCreatedAndAnErrorForWhatIsNotServed()
        {
            TMessageCheckUnity checkUnity = new TMessageCheckUnity();
            checkUnity.UnityId = "device-2";
            checkUnity.IdCampaign = 2;
            // Logging in with a new device id reports a first login; its user id and
            // authentication data become the auth used for the later calls.
            TMsgStructUserDetail detail = (Ask(checkUnity, new TMsgStructUserAuth(23, null)) as TMessageCheckUnity).MsgStructUserDetail;
            Assert.True(detail.IsFirstLogin);
            TMsgStructUserAuth userAuth = new TMsgStructUserAuth(detail.UserId, detail.AuthenticationData);

            TMessageCreateAvatar createAvatar = new TMessageCreateAvatar();
            createAvatar.IdAvatarUnitType = 1;
            createAvatar.Name = "Knight";
            createAvatar.IdCampaign = 2;
            // The reply is ignored here; the avatar list fetched next shows whether the avatar was
            // created.
            Ask(createAvatar, userAuth);
            TMessageGetAvatarList getAvatarList = new TMessageGetAvatarList();
            getAvatarList.IdCampaign = 2;
            TList<TMsgStructAvatar> avatarList = (Ask(getAvatarList, userAuth) as TMessageGetAvatarList).AvatarList;

            Assert.Single(avatarList);
            Assert.Equal(1, avatarList[0].AvatarStaticInfo.IdAvatarUnitType);
            Assert.False(avatarList[0].IsDefault);

            // Anonymous: refused. Unknown: refused. Both reach the queue's error action.
            m_Errors.Clear();
            // The anonymous user (23 with null auth data) and an unserved chat message each return
            // a TMessageError, and each reaches the error action once, giving a count of 2.
            Assert.IsType<TMessageError>(Ask(getAvatarList, new TMsgStructUserAuth(23, null)));
            Assert.IsType<TMessageError>(Ask(new TMessageChat(), userAuth));
            Assert.Equal(2, m_Errors.Count);
        }
    }
}
