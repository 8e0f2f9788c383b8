// Stands in for the game's server: answers the client's query packets and file downloads over HTTP.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using Common.Compress;
using Common.Generic;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Protocol;
using Common.Server;
using Message.Image;
using Message.I18N;

namespace GameServer
{
    /// <summary>
    /// Listens on http://localhost:port/ for POST /QueryQueue.ashx and GET /FileDownloader.ashx.
    /// One request is served at a time. Packets are read and written with TODX.GetSingleton(), as
    /// the project's own serializers do (TODXFastSerializer's pool always uses it), so a client
    /// started in the same process after the server shares its type ids.
    /// </summary>
    public partial class TGameServer
    {
        private TServerData m_Data;
        private TServerState m_State;
        private ILog m_Logger;
        private HttpListener m_Listener;
        private Thread m_Thread;
        private string m_BaseUrl;

        /// <summary>
        /// odx is the TODX the data was read with (Program.CreateODX).
        /// </summary>
        public TGameServer(TODX odx, TServerData data, int port, ILog logger)
        {
            m_Data = data;
            m_State = new TServerState();
            m_Logger = logger;
            m_BaseUrl = "http://localhost:" + port;
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add(m_BaseUrl + "/");
        }

        public string BaseUrl
        {
            get { return m_BaseUrl; }
        }

        public void Start()
        {
            m_Listener.Start();
            m_Thread = new Thread(Listen);
            m_Thread.IsBackground = true;
            m_Thread.Start();
            m_Logger.Log(-1, () => "Game server listening on " + m_BaseUrl);
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        private void Listen()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Serve(context);
                }
                catch (Exception ex)
                {
                    m_Logger.LogException(ex, () => "Request " + context.Request.Url);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            byte[] body = null;
            if (path == "/QueryQueue.ashx" && context.Request.HttpMethod == "POST")
            {
                MemoryStream input = new MemoryStream();
                context.Request.InputStream.CopyTo(input);
                string answer = AnswerQueryQueue(input.ToArray());
                if (answer == null)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                body = Encoding.UTF8.GetBytes(answer);
            }
            else if (path == "/FileDownloader.ashx")
            {
                body = AnswerFileDownload(context.Request.QueryString);
            }
            if (body == null)
            {
                m_Logger.Log(1, () => "404 " + context.Request.Url);
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// Body: Compress(SerializeFastBinary(TPaquetQueryList)). Reply: Base64 text of
        /// Compress(SerializeFastBinary(TPaquetResponseList)), one response per query; null for a
        /// body that is not exactly one packet.
        /// </summary>
        public string AnswerQueryQueue(byte[] body)
        {
            TList<TSuper> objectList = TODX.GetSingleton().DeserializeFastBinary(new TCompressor().DeCompress(body));
            TPaquetQueryList paquet = objectList.Count == 1 ? objectList[0] as TPaquetQueryList : null;
            if (paquet == null)
            {
                m_Logger.Log(-1, () => "Bad packet: " + body.Length + " bytes, " + objectList.Count + " objects");
                return null;
            }
            TPaquetResponseList responseList = new TPaquetResponseList();
            responseList.PaquetCookie = paquet.PaquetCookie;
            responseList.List = new TList<TResponse>();
            lock (m_State.Lock)
            {
                TServerUser user = m_State.Authenticate(paquet.UserAuth);
                foreach (TQuery query in paquet.List)
                {
                    TResponse response = new TResponse();
                    response.Cookie = query.Cookie;
                    TQueryMessage queryMessage = query as TQueryMessage;
                    if (queryMessage != null && queryMessage.Message != null)
                    {
                        response.Message = Answer(queryMessage.Message, ref user);
                    }
                    else
                    {
                        response.Message = Error("Query " + query.GetType().Name + " is not served");
                    }
                    responseList.List.Add(response);
                }
            }
            return Convert.ToBase64String(new TCompressor().Compress(TODX.GetSingleton().SerializeFastBinary(responseList)));
        }

        private Message.Base.TMessageError Error(string error)
        {
            m_Logger.Log(-1, () => "Error: " + error);
            return new Message.Base.TMessageError(error);
        }

        /// <summary>
        /// type=i18n: Compress(VerboseBinary TMessageI18NDico); img and minimap: the placeholder
        /// PNG; imgs: VerboseBinary TMessageImageGroup with the placeholder for each "_"-joined id.
        /// </summary>
        public byte[] AnswerFileDownload(NameValueCollection query)
        {
            string type = query["type"];
            if (type == "i18n")
            {
                TMessageI18NDico dico = new TMessageI18NDico();
                dico.ListOfAllLanguages = new TList<TI18NDico>();
                lock (m_State.Lock)
                {
                    TI18NDico language = new TI18NDico();
                    language.IdLangage = m_Data.Texts.IdLangage;
                    language.List = m_Data.Texts.List;
                    dico.ListOfAllLanguages.Add(language);
                    dico.ListOfAllLanguages.AddRange(m_Data.Texts.OtherLanguages);
                    return new TCompressor().Compress(TODX.GetSingleton().SerializeVerboseBinary(dico));
                }
            }
            if (type == "img" || type == "minimap")
            {
                return m_Data.PlaceholderPng;
            }
            if (type == "imgs")
            {
                TMessageImageGroup group = new TMessageImageGroup();
                group.List = new TList<TMsgStructImageGroupItem>();
                foreach (string id in query["id"].Split('_'))
                {
                    TMsgStructImageGroupItem item = new TMsgStructImageGroupItem();
                    item.IdVer = Convert.ToInt32(id);
                    item.BinaryData = m_Data.PlaceholderPng;
                    group.List.Add(item);
                }
                return TODX.GetSingleton().SerializeVerboseBinary(group);
            }
            return null;
        }
    }
}
