using Common.Lib;

namespace Client.Protocol
{
    /// <summary>
    /// Stores information from querys sent to server, which hadn't been answered yet.
    /// </summary>
    public class TQuerySent : TSuper
    {
        public readonly object HttpWebRequest;
        public readonly int Cookie;
        /// <summary>
        /// Count of tries made for this query, starting at 0.
        /// </summary>
        public int NbAttempt;

        public TQuerySent(object httpWebRequest, int cookie)
        {
            HttpWebRequest = httpWebRequest;
            Cookie = cookie;
            NbAttempt = 0;
        }
    }
}
