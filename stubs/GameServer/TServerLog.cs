// Stands in for the game's server: writes its log to the console.
using System;

using Common.Interface;

namespace GameServer
{
    /// <summary>
    /// Logs messages up to Level (-1 always shows) and every exception.
    /// </summary>
    public class TServerLog : ILog
    {
        private int m_Level;

        public TServerLog(int level)
        {
            m_Level = level;
        }

        public int Level
        {
            get { return m_Level; }
        }

        public void Log(int logLevel, Func<string> messageFunc)
        {
            if (logLevel <= m_Level)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + messageFunc());
            }
        }

        public void LogException(Exception e, Func<string> messageFunc)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + messageFunc() + ": " + e);
        }

        public void AddOnExceptionLogged(OnExceptionLogged onExceptionLogged)
        {
        }
    }
}
