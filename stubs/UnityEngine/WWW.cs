// Stands in for the Unity engine: WWW, an HTTP request sent in the background with System.Net.Http.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A GET (url only) or a POST (url and body) sent at once in the background. Until the reply is
    /// in, isDone is false and error null; then bytes holds the reply's body, or error tells why
    /// there is none.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient m_Client = new HttpClient();

        private readonly Task m_Task;
        private byte[] m_Bytes;
        private string m_Error;
        private volatile bool m_IsDone;

        public readonly string url;

        public WWW(string url)
            : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, null)
        {
        }

        private WWW(string url, byte[] postData, Action<byte[]> onSuccess)
        {
            this.url = url;
            m_Task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = postData == null
                        ? await m_Client.GetAsync(url)
                        : await m_Client.PostAsync(url, new ByteArrayContent(postData));
                    using (response)
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        if (response.IsSuccessStatusCode)
                        {
                            m_Bytes = body;
                            onSuccess?.Invoke(body);
                        }
                        else
                        {
                            m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    m_Error = e.Message;
                }
                m_IsDone = true;
            });
        }

        /// <summary>Downloads an asset bundle and marks it kept for Caching.IsVersionCached.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, null, delegate
            {
                lock (Caching.m_Cached)
                {
                    Caching.m_Cached.Add(version + " " + url);
                }
            });
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public string error
        {
            get { return m_IsDone ? m_Error : null; }
        }

        public byte[] bytes
        {
            get { return m_IsDone && m_Bytes != null ? m_Bytes : new byte[0]; }
        }

        /// <summary>The engine's bundle format is not read here: a download gives no bundle.</summary>
        public AssetBundle assetBundle
        {
            get { return null; }
        }

        /// <summary>A clip named after the url (nothing is played here).</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            AudioClip clip = new AudioClip();
            clip.name = url;
            return clip;
        }

        public void Dispose()
        {
        }
    }
}
