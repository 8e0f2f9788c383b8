/*
 * Obtains a base URL and stores it in TLoaderSingleton.BASE_URL_RECEIVED. In a web player the URL
 * comes from the page's own address, in a single call. Elsewhere the first call posts a message
 * describing the device, and later calls poll for the reply. Outside the editor, the reply's
 * version key must match the client's, and the reply also carries the URL to use.
 */
using System;
using System.Text;
using Common.Base;
using Common.Compress;
using Common.Generic;
using Common.Interface;
using Common.ODX;
using Common.Server;
using Message.User;
using Player;

namespace Loader
{
    public class TLoadStepLoadBaseUrl : TLoadStep
    {
        private UnityEngine.WWW m_WWW;


        protected override bool Load(bool isFirstCall, ILog logger, out string error)
        {
            error = null;
            if (isFirstCall)
            {
                if (UnityEngine.Application.isWebPlayer)
                {
                    Uri uri = new Uri(UnityEngine.Application.absoluteURL);
                    // GetLeftPart(Authority) keeps only the scheme, host and port, dropping the
                    // path and query of the page address.
                    TLoaderSingleton.BASE_URL_RECEIVED = uri.GetLeftPart(UriPartial.Authority);
                    return true;
                }
                else
                {
                    string webClientQueryURL = "http://game.host.example/QueryQueue.ashx";
                    // The editor talks to a local server instead.
                    if (UnityEngine.Application.isEditor)
                    {
                        webClientQueryURL = "http://localhost:3001/QueryQueue.ashx";
                    }

                    TMessageFreeData messageFreeData = new TMessageFreeData();
                    messageFreeData.UniqueKey = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                    messageFreeData.DeviceType = UnityEngine.SystemInfo.deviceModel;
                    messageFreeData.IdCampaign = 2;
                    messageFreeData.System = "Android";
                    messageFreeData.FreeData = new TList<TMsgStructKeyValue>();

                    messageFreeData.FreeData.Add(new TMsgStructKeyValue("OS", UnityEngine.SystemInfo.operatingSystem));
                    messageFreeData.FreeData.Add(new TMsgStructKeyValue("SysMem", UnityEngine.SystemInfo.systemMemorySize.ToString()));
                    messageFreeData.FreeData.Add(new TMsgStructKeyValue("GraphMem", UnityEngine.SystemInfo.graphicsMemorySize.ToString()));


                    // The message travels as a query list with cookie 0 and the stored user auth,
                    // serialized in the fast binary format and compressed. A WWW created with a
                    // body sends it as a POST.
                    TQueryMessage queryMessage = new TQueryMessage();
                    queryMessage.Message = messageFreeData;
                    TPaquetQueryList querylist = new TPaquetQueryList();
                    querylist.PaquetCookie = 0;
                    querylist.UserAuth = TStorageSingleton.GetSingleton().UserAuth;
                    querylist.List = new TList<TQuery>();
                    querylist.List.Add(queryMessage);

                    byte[] messageBinaryData = TODX.GetSingleton().SerializeFastBinary(querylist);
                    TCompressor compressor = new TCompressor();
                    byte[] compressedMessageData = compressor.Compress(messageBinaryData);

                    m_WWW = new UnityEngine.WWW(webClientQueryURL, compressedMessageData);

                    return false;
                }
            }
            else
            {
                // A transport error also finishes the step, with error left null and no URL stored
                // by this step.
                if (m_WWW.error != null)
                {
                    return true;
                }
                if (m_WWW.isDone)
                {
                    // The reply body is base64 text of the compressed fast-binary response, so it
                    // is decoded in the reverse order of the request's encoding.
                    string compressedBase64 = Encoding.UTF8.GetString(m_WWW.bytes, 0, m_WWW.bytes.Length);

                    TCompressor compressor = new TCompressor();
                    byte[] compressed = Convert.FromBase64String(compressedBase64);
                    byte[] paquetResponsebinary = compressor.DeCompress(compressed);

                    TList<TSuper> responseList = TODX.GetSingleton().DeserializeFastBinary(paquetResponsebinary);
                    // Exactly one TPaquetResponseList is expected; anything else ends the step
                    // with an error.
                    if ((responseList.Count != 1) || !(responseList[0] is TPaquetResponseList))
                    {
                        error = "Bad response from server";
                        return true;
                    }
                    var paquetResponseList = responseList[0] as TPaquetResponseList;
                    var messageFreeData = paquetResponseList.List[0].Message as TMessageFreeData;

                    // Outside the editor the server's version key must equal this client's;
                    // otherwise loading stops with a message asking for an update.
                    if ((!UnityEngine.Application.isEditor) && (messageFreeData.VersionKey != Message.RegisterMessage.VersionKey))
                    {
                        error = "Your version of the Game is no more compatible with Server version. Please install the latest version of the Game";
                        return true;
                    }

                    // The editor ignores the URL in the reply and keeps using the local server.
                    if (UnityEngine.Application.isEditor)
                    {
                        TLoaderSingleton.BASE_URL_RECEIVED = "http://localhost:3001";
                    }
                    else
                    {
                        TLoaderSingleton.BASE_URL_RECEIVED = messageFreeData.URL;
                    }

                    return true;
                }
            }

            // Reached while the request is still running, so the caller polls again.
            return false;
        }
    }
}
