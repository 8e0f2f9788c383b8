using System;
using System.Text;
using Common.Generic;
using Common.Helper;
using Common.Interface;

namespace Common.Lib
{
    /// <summary>
    /// Thread-Safe implementation of an in-memory string logger.
    /// </summary>
    public class TSynchronizedStringLogger : TSuper, ILog
    {
        /// <summary>
        /// Also the lock object for every read and write.
        /// </summary>
        private TLimitedFIFOSet<string> m_LogSet;

        /// <summary>
        /// Construct an in-memory logger keeping the last messages.
        /// </summary>
        /// <param name="maxNb"></param>
        public TSynchronizedStringLogger(int maxNb)
        {
            m_LogSet = new TLimitedFIFOSet<string>(maxNb);
        }

        public void Log(int logLevel, Func<string> messageFunc)
        {
            lock (m_LogSet)
            {
                // messageFunc runs under the lock; if it throws, nothing is added and the lock is
                // released. logLevel is ignored, so every message is kept.
                m_LogSet.Add(DateTime.Now.ToString() + " (threadId=" + System.Threading.Thread.CurrentThread.ManagedThreadId + "): " + messageFunc());
            }
        }

        public void LogException(Exception e, Func<string> messageFunc)
        {
            Log(-1, () => THelperException.TraceException(e, messageFunc));
        }

        /// <summary>
        /// Get the log as a string.
        /// </summary>
        /// <returns></returns>
        public string GetLog()
        {
            StringBuilder b = new StringBuilder();
            // Copies under the lock so that concurrent Log calls cannot change the set during
            // enumeration.
            lock (m_LogSet)
            {
                foreach (var s in m_LogSet.GetAll())
                {
                    b.AppendLine(s);
                }
            }
            return b.ToString();
        }

        public void AddOnExceptionLogged(OnExceptionLogged onExceptionLogged)
        {
            // Not implemented
        }

        public int Level
        {
            get
            {
                return 10;
            }
        }
    }
}
